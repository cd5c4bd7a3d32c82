/*
 * Shows a borderless 720x600 form that offers a return to the program, an exit from the
 * application, and a shutdown, reboot or logoff of Windows. The three power buttons all go through
 * DoExitWin with a different ExitWindowsEx flag. That method first enables the shutdown privilege
 * on the process's own token and only then asks Windows to end the session. The layout is fixed: a
 * top table holds the header and the exit and back buttons, and the power buttons are stacked at
 * the bottom.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows.Forms;

namespace ZendeRio
{
    /// <summary>
    /// Ugasi, restartaj i lockaj uređaj sa pozavoljavajućom 
    /// opcijom za povrtak u program (pozadina)
    /// </summary>
    public class PWR : Form
    {
        //--ugasi - restartaj --logoff
        //from http://www.pinvoke.net/default.aspx/user32.exitwindowsex
        internal const int SE_PRIVILEGE_ENABLED = 0x00000002;
        internal const int TOKEN_QUERY = 0x00000008;
        internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
        internal const int EWX_LOGOFF = 0x00000000;
        internal const int EWX_SHUTDOWN = 0x00000001;
        internal const int EWX_REBOOT = 0x00000002;
        internal const int EWX_FORCE = 0x00000004;
        internal const int EWX_POWEROFF = 0x00000008;
        internal const int EWX_FORCEIFHUNG = 0x00000010;
        private IContainer components;

        /// <summary>
        /// Mirrors a native token-privileges block holding exactly one privilege. Pack = 1 places
        /// the 8-byte Luid directly after the 4-byte Count, 16 bytes in all, which is the layout
        /// the native call reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }

        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(
            IntPtr htok, bool disall, ref TokPriv1Luid newst, int len,
            IntPtr prev, IntPtr relen);

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool OpenProcessToken(
            IntPtr h, int acc, ref IntPtr phtok);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool LookupPrivilegeValue(
            string host, string name, ref long pluid);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool ExitWindowsEx(int flg,
            int rea);

        private Panel pBar;
        private Label lblNaslov;
        private Button btnIzlaz;
        private Button btnLogoff;
        private Button btnRestart;
        private Button btnUgasi;
        private Button btnNazad;
        private TableLayoutPanel tableLayoutPanel1;

        public PWR()
        {
            InitializeComponent();
        }

        //--ovaj dio je potreban zbog dllimporta
        void DoExitWin(int flg)
        {
            bool ok;
            TokPriv1Luid tp;
            IntPtr hproc = GetCurrentProcess();
            IntPtr htok = IntPtr.Zero;
            ok = OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES |
                TOKEN_QUERY, ref htok);
            // Count = 1 tells AdjustTokenPrivileges to read a single LUID/attribute pair. Luid is
            // zeroed here and filled in by the lookup that follows.
            tp.Count = 1; tp.Luid = 0; tp.Attr = SE_PRIVILEGE_ENABLED;
            ok = LookupPrivilegeValue(null, SE_SHUTDOWN_NAME,
                ref tp.Luid);
            // Passing false for disall changes only the listed privilege instead of disabling all
            // of them. The zero length and null pointers mean the previous state is not returned.
            ok = AdjustTokenPrivileges(htok, false, ref tp, 0,
                IntPtr.Zero, IntPtr.Zero);
            // The second argument is the shutdown reason code, passed as 0.
            ok = ExitWindowsEx(flg, 0);
        }

        private void btnNazad_Click(object sender, EventArgs e)
        {
            // Closes only this form, so the rest of the application keeps running.
            this.Close();
        }

        private void btnIzlaz_Click(object sender, EventArgs e)
        {
            // Unlike the back button, this ends the whole application by closing all of its open
            // forms.
            Application.Exit();
        }

        private void btnUgasi_Click(object sender, EventArgs e)
        {
            DoExitWin(EWX_SHUTDOWN);
        }

        private void btnRestart_Click(object sender, EventArgs e)
        {
            DoExitWin(EWX_REBOOT);
        }

        private void btnLogoff_Click(object sender, EventArgs e)
        {
            DoExitWin(EWX_LOGOFF);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The table docks to the top with three fixed rows of 55, 91 and 91 pixels. The three
        /// power buttons dock to the bottom, and the last-added docked control takes the edge
        /// first, so Logoff sits lowest, then Restart, then Shutdown (y 509, 418, 327).
        /// </summary>
        private void InitializeComponent()
        {
            this.pBar = new System.Windows.Forms.Panel();
            this.lblNaslov = new System.Windows.Forms.Label();
            this.btnNazad = new System.Windows.Forms.Button();
            this.btnUgasi = new System.Windows.Forms.Button();
            this.btnRestart = new System.Windows.Forms.Button();
            this.btnIzlaz = new System.Windows.Forms.Button();
            this.btnLogoff = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pBar.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pBar
            // 
            this.pBar.BackColor = System.Drawing.Color.Blue;
            this.pBar.Controls.Add(this.lblNaslov);
            this.pBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBar.ForeColor = System.Drawing.Color.White;
            this.pBar.Location = new System.Drawing.Point(3, 3);
            this.pBar.Name = "pBar";
            this.pBar.Size = new System.Drawing.Size(714, 49);
            this.pBar.TabIndex = 102;
            // 
            // lblNaslov
            // 
            this.lblNaslov.AutoSize = true;
            this.lblNaslov.Font = new System.Drawing.Font("Microsoft Sans Serif", 25F, System.Drawing.FontStyle.Bold);
            this.lblNaslov.Location = new System.Drawing.Point(9, 6);
            this.lblNaslov.Name = "lblNaslov";
            this.lblNaslov.Size = new System.Drawing.Size(149, 39);
            this.lblNaslov.TabIndex = 0;
            this.lblNaslov.Text = "Pitanje?";
            // 
            // btnNazad
            // 
            this.btnNazad.BackColor = System.Drawing.Color.MediumSeaGreen;
            this.btnNazad.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnNazad.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F, System.Drawing.FontStyle.Bold);
            this.btnNazad.Image = global::ZendeRio.Properties.Resources.Login64;
            this.btnNazad.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnNazad.Location = new System.Drawing.Point(3, 149);
            this.btnNazad.Name = "btnNazad";
            this.btnNazad.Size = new System.Drawing.Size(714, 85);
            this.btnNazad.TabIndex = 1;
            this.btnNazad.Text = "Vrati se u program";
            this.btnNazad.UseVisualStyleBackColor = false;
            this.btnNazad.Click += new System.EventHandler(this.btnNazad_Click);
            // 
            // btnUgasi
            // 
            this.btnUgasi.BackColor = System.Drawing.Color.Salmon;
            this.btnUgasi.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnUgasi.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F, System.Drawing.FontStyle.Bold);
            this.btnUgasi.Image = global::ZendeRio.Properties.Resources.PowerOff64;
            this.btnUgasi.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUgasi.Location = new System.Drawing.Point(0, 327);
            this.btnUgasi.Name = "btnUgasi";
            this.btnUgasi.Size = new System.Drawing.Size(720, 91);
            this.btnUgasi.TabIndex = 2;
            this.btnUgasi.Text = "Ugasi uređaj";
            this.btnUgasi.UseVisualStyleBackColor = false;
            this.btnUgasi.Click += new System.EventHandler(this.btnUgasi_Click);
            // 
            // btnRestart
            // 
            this.btnRestart.BackColor = System.Drawing.Color.Khaki;
            this.btnRestart.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnRestart.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F, System.Drawing.FontStyle.Bold);
            this.btnRestart.Image = global::ZendeRio.Properties.Resources.Reboot64;
            this.btnRestart.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRestart.Location = new System.Drawing.Point(0, 418);
            this.btnRestart.Name = "btnRestart";
            this.btnRestart.Size = new System.Drawing.Size(720, 91);
            this.btnRestart.TabIndex = 3;
            this.btnRestart.Text = "Restartaj uređaj";
            this.btnRestart.UseVisualStyleBackColor = false;
            this.btnRestart.Click += new System.EventHandler(this.btnRestart_Click);
            // 
            // btnIzlaz
            // 
            this.btnIzlaz.BackColor = System.Drawing.Color.Gainsboro;
            this.btnIzlaz.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnIzlaz.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F, System.Drawing.FontStyle.Bold);
            this.btnIzlaz.Image = global::ZendeRio.Properties.Resources.Logout64;
            this.btnIzlaz.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnIzlaz.Location = new System.Drawing.Point(3, 58);
            this.btnIzlaz.Name = "btnIzlaz";
            this.btnIzlaz.Size = new System.Drawing.Size(714, 85);
            this.btnIzlaz.TabIndex = 0;
            this.btnIzlaz.Text = "Iziđi iz programa";
            this.btnIzlaz.UseVisualStyleBackColor = false;
            this.btnIzlaz.Click += new System.EventHandler(this.btnIzlaz_Click);
            // 
            // btnLogoff
            // 
            this.btnLogoff.BackColor = System.Drawing.Color.SkyBlue;
            this.btnLogoff.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnLogoff.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F, System.Drawing.FontStyle.Bold);
            this.btnLogoff.Image = global::ZendeRio.Properties.Resources.Logoff64;
            this.btnLogoff.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnLogoff.Location = new System.Drawing.Point(0, 509);
            this.btnLogoff.Name = "btnLogoff";
            this.btnLogoff.Size = new System.Drawing.Size(720, 91);
            this.btnLogoff.TabIndex = 4;
            this.btnLogoff.Text = "Zaključaj uređaj";
            this.btnLogoff.UseVisualStyleBackColor = false;
            this.btnLogoff.Click += new System.EventHandler(this.btnLogoff_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.pBar, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnIzlaz, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnNazad, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 91F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 91F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(720, 237);
            this.tableLayoutPanel1.TabIndex = 109;
            // 
            // PWR
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(720, 600);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.btnUgasi);
            this.Controls.Add(this.btnRestart);
            this.Controls.Add(this.btnLogoff);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximumSize = new System.Drawing.Size(720, 600);
            this.MinimumSize = new System.Drawing.Size(720, 600);
            this.Name = "PWR";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PWR";
            this.pBar.ResumeLayout(false);
            this.pBar.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
