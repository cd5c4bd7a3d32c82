/*
 * A full-screen settings form that stays locked behind an admin password. Until the right password
 * is entered in tbPass, the settings group is disabled. After that, the stored values from Prijava
 * are loaded into the fields, Enter moves focus from field to field down to the save button, and
 * Escape closes the form. Saving writes seven "KEY/value" lines to Prijava.ConfigFile, with the
 * database password re-encrypted, and then restarts the application. A second button deletes
 * warehouse documents older than 14 days through the shared connection konl, which is opened and
 * closed inside that one handler.
 */
namespace ZendeRio
{
    using System;
    using System.Drawing;

    using System.Windows.Forms;

    public class Konfiguracija : System.Windows.Forms.Form
    {
        /// <summary>
        /// Built once from Prijava.konlText when the form is constructed; only btnObrisi_Click
        /// opens and closes it.
        /// </summary>
        System.Data.SqlClient.SqlConnection konl = new System.Data.SqlClient.SqlConnection(Prijava.konlText);

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox gbKonfiguracija;
        private System.Windows.Forms.TextBox tbBaza;
        private System.Windows.Forms.Label lblBaza;
        private System.Windows.Forms.Button btnSpremiKonfiguraciju;
        private System.Windows.Forms.TextBox tbSQLPass;
        private System.Windows.Forms.Label lblSQLPass;
        private System.Windows.Forms.TextBox tbLocalServer;
        private System.Windows.Forms.Label lblLokalniSRV;
        private System.Windows.Forms.TextBox tbSQLUser;
        private System.Windows.Forms.Label lblSU;
        private System.Windows.Forms.TextBox tbRemoteServer;
        private System.Windows.Forms.Label lblRemoteSrv;
        private TextBox tbPass;
        private Button btnIzlaz;
        private Label lblLozinka;
        private Button btnObrisi;
        private CheckBox chbTablet;
        private Label lblRedova;
        private NumericUpDown nudRedova;


        public Konfiguracija()
        {
            InitializeComponent();
            // Stays disabled until tbPass_KeyDown accepts the admin password.
            gbKonfiguracija.Enabled = false;
            // Uses reflection to set NumericUpDown's non-public defaultButtonsWidth field on
            // nudRedova to 80; the null-conditional skips SetValue if that field does not exist in
            // the running framework.
            typeof(NumericUpDown).GetField("defaultButtonsWidth",
               System.Reflection.BindingFlags.NonPublic |
               System.Reflection.BindingFlags.Instance)?.
                SetValue(nudRedova, 80);

            // Borderless, and maximized by the designer settings, so the form fills the screen.
            FormBorderStyle = FormBorderStyle.None;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Konfiguracija));
            this.gbKonfiguracija = new System.Windows.Forms.GroupBox();
            this.chbTablet = new System.Windows.Forms.CheckBox();
            this.btnObrisi = new System.Windows.Forms.Button();
            this.tbBaza = new System.Windows.Forms.TextBox();
            this.lblBaza = new System.Windows.Forms.Label();
            this.btnSpremiKonfiguraciju = new System.Windows.Forms.Button();
            this.tbSQLPass = new System.Windows.Forms.TextBox();
            this.lblSQLPass = new System.Windows.Forms.Label();
            this.tbLocalServer = new System.Windows.Forms.TextBox();
            this.lblLokalniSRV = new System.Windows.Forms.Label();
            this.tbSQLUser = new System.Windows.Forms.TextBox();
            this.lblSU = new System.Windows.Forms.Label();
            this.tbRemoteServer = new System.Windows.Forms.TextBox();
            this.lblRemoteSrv = new System.Windows.Forms.Label();
            this.tbPass = new System.Windows.Forms.TextBox();
            this.lblLozinka = new System.Windows.Forms.Label();
            this.btnIzlaz = new System.Windows.Forms.Button();
            this.nudRedova = new System.Windows.Forms.NumericUpDown();
            this.lblRedova = new System.Windows.Forms.Label();
            this.gbKonfiguracija.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRedova)).BeginInit();
            this.SuspendLayout();
            // 
            // gbKonfiguracija
            // 
            this.gbKonfiguracija.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbKonfiguracija.Controls.Add(this.lblRedova);
            this.gbKonfiguracija.Controls.Add(this.nudRedova);
            this.gbKonfiguracija.Controls.Add(this.chbTablet);
            this.gbKonfiguracija.Controls.Add(this.btnObrisi);
            this.gbKonfiguracija.Controls.Add(this.tbBaza);
            this.gbKonfiguracija.Controls.Add(this.lblBaza);
            this.gbKonfiguracija.Controls.Add(this.btnSpremiKonfiguraciju);
            this.gbKonfiguracija.Controls.Add(this.tbSQLPass);
            this.gbKonfiguracija.Controls.Add(this.lblSQLPass);
            this.gbKonfiguracija.Controls.Add(this.tbLocalServer);
            this.gbKonfiguracija.Controls.Add(this.lblLokalniSRV);
            this.gbKonfiguracija.Controls.Add(this.tbSQLUser);
            this.gbKonfiguracija.Controls.Add(this.lblSU);
            this.gbKonfiguracija.Controls.Add(this.tbRemoteServer);
            this.gbKonfiguracija.Controls.Add(this.lblRemoteSrv);
            this.gbKonfiguracija.Location = new System.Drawing.Point(12, 100);
            this.gbKonfiguracija.Name = "gbKonfiguracija";
            this.gbKonfiguracija.Size = new System.Drawing.Size(680, 640);
            this.gbKonfiguracija.TabIndex = 12;
            this.gbKonfiguracija.TabStop = false;
            // 
            // chbTablet
            // 
            this.chbTablet.Appearance = System.Windows.Forms.Appearance.Button;
            this.chbTablet.AutoSize = true;
            this.chbTablet.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chbTablet.Checked = true;
            this.chbTablet.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbTablet.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.chbTablet.Location = new System.Drawing.Point(15, 345);
            this.chbTablet.Name = "chbTablet";
            this.chbTablet.Size = new System.Drawing.Size(46, 64);
            this.chbTablet.TabIndex = 6;
            this.chbTablet.Text = ".";
            this.chbTablet.UseVisualStyleBackColor = true;
            this.chbTablet.CheckedChanged += new System.EventHandler(chbTablet_CheckedChanged);
            // 
            // btnObrisi
            // 
            this.btnObrisi.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnObrisi.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.btnObrisi.Image = global::ZendeRio.Properties.Resources.Delete64;
            this.btnObrisi.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnObrisi.Location = new System.Drawing.Point(6, 548);
            this.btnObrisi.Name = "btnObrisi";
            this.btnObrisi.Size = new System.Drawing.Size(668, 86);
            this.btnObrisi.TabIndex = 9;
            this.btnObrisi.Text = "Obriši stare dokumente";
            this.btnObrisi.UseVisualStyleBackColor = true;
            this.btnObrisi.Click += new System.EventHandler(this.btnObrisi_Click);
            // 
            // tbBaza
            // 
            this.tbBaza.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbBaza.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.tbBaza.Location = new System.Drawing.Point(205, 145);
            this.tbBaza.Name = "tbBaza";
            this.tbBaza.Size = new System.Drawing.Size(469, 60);
            this.tbBaza.TabIndex = 3;
            this.tbBaza.Click += new System.EventHandler(this.tbBaza_Click);
            this.tbBaza.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbBaza_KeyDown);
            // 
            // lblBaza
            // 
            this.lblBaza.AutoSize = true;
            this.lblBaza.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.lblBaza.Location = new System.Drawing.Point(6, 148);
            this.lblBaza.Name = "lblBaza";
            this.lblBaza.Size = new System.Drawing.Size(143, 54);
            this.lblBaza.TabIndex = 9;
            this.lblBaza.Text = "Baza:";
            // 
            // btnSpremiKonfiguraciju
            // 
            this.btnSpremiKonfiguraciju.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSpremiKonfiguraciju.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.btnSpremiKonfiguraciju.Image = global::ZendeRio.Properties.Resources.Save64;
            this.btnSpremiKonfiguraciju.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSpremiKonfiguraciju.Location = new System.Drawing.Point(6, 456);
            this.btnSpremiKonfiguraciju.Name = "btnSpremiKonfiguraciju";
            this.btnSpremiKonfiguraciju.Size = new System.Drawing.Size(668, 86);
            this.btnSpremiKonfiguraciju.TabIndex = 8;
            this.btnSpremiKonfiguraciju.Text = "Spremi konfiguraciju";
            this.btnSpremiKonfiguraciju.UseVisualStyleBackColor = true;
            this.btnSpremiKonfiguraciju.Click += new System.EventHandler(this.btnSpremiKonfiguraciju_Click);
            this.btnSpremiKonfiguraciju.KeyDown += new System.Windows.Forms.KeyEventHandler(this.btnSpremiKonfiguraciju_KeyDown);
            // 
            // tbSQLPass
            // 
            this.tbSQLPass.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSQLPass.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.tbSQLPass.Location = new System.Drawing.Point(205, 277);
            this.tbSQLPass.Name = "tbSQLPass";
            this.tbSQLPass.PasswordChar = '*';
            this.tbSQLPass.Size = new System.Drawing.Size(469, 60);
            this.tbSQLPass.TabIndex = 5;
            this.tbSQLPass.Click += new System.EventHandler(this.tbSQLPass_Click);
            this.tbSQLPass.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbSQLPass_KeyDown);
            // 
            // lblSQLPass
            // 
            this.lblSQLPass.AutoSize = true;
            this.lblSQLPass.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.lblSQLPass.Location = new System.Drawing.Point(6, 280);
            this.lblSQLPass.Name = "lblSQLPass";
            this.lblSQLPass.Size = new System.Drawing.Size(193, 54);
            this.lblSQLPass.TabIndex = 11;
            this.lblSQLPass.Text = "dbPass:";
            // 
            // tbLocalServer
            // 
            this.tbLocalServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbLocalServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.tbLocalServer.Location = new System.Drawing.Point(205, 79);
            this.tbLocalServer.Name = "tbLocalServer";
            this.tbLocalServer.Size = new System.Drawing.Size(469, 60);
            this.tbLocalServer.TabIndex = 2;
            this.tbLocalServer.Click += new System.EventHandler(this.tbLocalServer_Click);
            this.tbLocalServer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbLocalServer_KeyDown);
            // 
            // lblLokalniSRV
            // 
            this.lblLokalniSRV.AutoSize = true;
            this.lblLokalniSRV.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.lblLokalniSRV.Location = new System.Drawing.Point(6, 82);
            this.lblLokalniSRV.Name = "lblLokalniSRV";
            this.lblLokalniSRV.Size = new System.Drawing.Size(184, 54);
            this.lblLokalniSRV.TabIndex = 8;
            this.lblLokalniSRV.Text = "Lokalni:";
            // 
            // tbSQLUser
            // 
            this.tbSQLUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSQLUser.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.tbSQLUser.Location = new System.Drawing.Point(205, 211);
            this.tbSQLUser.Name = "tbSQLUser";
            this.tbSQLUser.Size = new System.Drawing.Size(469, 60);
            this.tbSQLUser.TabIndex = 4;
            this.tbSQLUser.Click += new System.EventHandler(this.tbSQLUser_Click);
            this.tbSQLUser.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbSQLUser_KeyDown);
            // 
            // lblSU
            // 
            this.lblSU.AutoSize = true;
            this.lblSU.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.lblSU.Location = new System.Drawing.Point(6, 214);
            this.lblSU.Name = "lblSU";
            this.lblSU.Size = new System.Drawing.Size(101, 54);
            this.lblSU.TabIndex = 10;
            this.lblSU.Text = "SU:";
            // 
            // tbRemoteServer
            // 
            this.tbRemoteServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbRemoteServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.tbRemoteServer.Location = new System.Drawing.Point(205, 13);
            this.tbRemoteServer.Name = "tbRemoteServer";
            this.tbRemoteServer.Size = new System.Drawing.Size(469, 60);
            this.tbRemoteServer.TabIndex = 1;
            this.tbRemoteServer.Click += new System.EventHandler(this.tbRemoteServer_Click);
            this.tbRemoteServer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbRemoteServer_KeyDown);
            // 
            // lblRemoteSrv
            // 
            this.lblRemoteSrv.AutoSize = true;
            this.lblRemoteSrv.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.lblRemoteSrv.Location = new System.Drawing.Point(6, 16);
            this.lblRemoteSrv.Name = "lblRemoteSrv";
            this.lblRemoteSrv.Size = new System.Drawing.Size(175, 54);
            this.lblRemoteSrv.TabIndex = 7;
            this.lblRemoteSrv.Text = "Server:";
            // 
            // tbPass
            // 
            this.tbPass.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbPass.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F);
            this.tbPass.Location = new System.Drawing.Point(217, 10);
            this.tbPass.Name = "tbPass";
            this.tbPass.PasswordChar = '*';
            this.tbPass.Size = new System.Drawing.Size(389, 80);
            this.tbPass.TabIndex = 0;
            this.tbPass.Click += new System.EventHandler(this.tbPass_Click);
            this.tbPass.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbPass_KeyDown);
            // 
            // lblLozinka
            // 
            this.lblLozinka.AutoSize = true;
            this.lblLozinka.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F);
            this.lblLozinka.Location = new System.Drawing.Point(12, 11);
            this.lblLozinka.Name = "lblLozinka";
            this.lblLozinka.Size = new System.Drawing.Size(193, 73);
            this.lblLozinka.TabIndex = 8;
            this.lblLozinka.Text = "Pass:";
            // 
            // btnIzlaz
            // 
            this.btnIzlaz.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnIzlaz.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.btnIzlaz.ForeColor = System.Drawing.Color.Green;
            this.btnIzlaz.Image = global::ZendeRio.Properties.Resources.Exit64;
            this.btnIzlaz.Location = new System.Drawing.Point(612, 10);
            this.btnIzlaz.Name = "btnIzlaz";
            this.btnIzlaz.Size = new System.Drawing.Size(80, 80);
            this.btnIzlaz.TabIndex = 10;
            this.btnIzlaz.TabStop = false;
            this.btnIzlaz.UseVisualStyleBackColor = true;
            this.btnIzlaz.Click += new System.EventHandler(this.btnIzlaz_Click);
            // 
            // nudRedova
            // 
            this.nudRedova.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.nudRedova.Font = new System.Drawing.Font("Microsoft Sans Serif", 40F, System.Drawing.FontStyle.Bold);
            this.nudRedova.Location = new System.Drawing.Point(465, 343);
            this.nudRedova.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.nudRedova.Name = "nudRedova";
            this.nudRedova.ReadOnly = true;
            this.nudRedova.Size = new System.Drawing.Size(209, 68);
            this.nudRedova.TabIndex = 7;
            this.nudRedova.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblRedova
            // 
            this.lblRedova.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRedova.AutoSize = true;
            this.lblRedova.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F);
            this.lblRedova.Location = new System.Drawing.Point(261, 350);
            this.lblRedova.Name = "lblRedova";
            this.lblRedova.Size = new System.Drawing.Size(198, 54);
            this.lblRedova.TabIndex = 13;
            this.lblRedova.Text = "Redova:";
            // 
            // Konfiguracija
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(704, 752);
            this.Controls.Add(this.btnIzlaz);
            this.Controls.Add(this.gbKonfiguracija);
            this.Controls.Add(this.tbPass);
            this.Controls.Add(this.lblLozinka);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 275);
            this.Name = "Konfiguracija";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Konfiguracija";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.gbKonfiguracija.ResumeLayout(false);
            this.gbKonfiguracija.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRedova)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        /// <summary>
        /// Enter checks the admin password and, on success, loads the current settings into the
        /// fields; Escape closes the form in either state.
        /// </summary>
        private void tbPass_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                // Compares against the decrypted admin password; a wrong entry closes the whole
                // form, so a retry means reopening it.
                if (tbPass.Text != StringCipher.Decrypt(Prijava.ADM, Prijava.CryptPass))
                {
                    MSG.ShowDialog("Lozinka nije ispravna!", Properties.Resources.nobc, Color.DarkRed, Properties.Resources.Stop64, "Stop!");
                    Close();
                }
                else
                {
                    gbKonfiguracija.Enabled = true;

                    tbRemoteServer.Text = Prijava.RServer;
                    tbLocalServer.Text = Prijava.LServer;
                    tbBaza.Text = Prijava.RBaza;
                    tbSQLUser.Text = Prijava.DBUSR;
                    // DBP is stored encrypted with the same CryptPass key that
                    // btnSpremiKonfiguraciju_Click uses when saving.
                    tbSQLPass.Text = StringCipher.Decrypt(Prijava.DBP, Prijava.CryptPass);

                    // The text is set explicitly because the assignment below raises
                    // CheckedChanged only when the value changes; the designer starts Checked at
                    // true, so with TabMode true no event fires and the text would stay ".".
                    if (!Prijava.TabMode)
                    {
                        chbTablet.Text = "Laptop";
                    }
                    else
                    {
                        chbTablet.Text = "Tablet";
                    }

                    chbTablet.Checked = Prijava.TabMode;

                    // The designer range is 0 to 20, so a BrojRedova outside it makes this
                    // assignment throw ArgumentOutOfRangeException.
                    nudRedova.Value = Prijava.BrojRedova;

                    tbRemoteServer.Focus();
                    // Disabling the password box keeps a second Enter from reloading the stored
                    // values over the user's edits.
                    tbPass.Enabled = false;

                }
            }
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        private void btnSpremiKonfiguraciju_Click(object sender, EventArgs e)
        {
            // Prompt returns 1 for the first, confirming button; any other result leaves the form
            // open with nothing written.
            if (Prompt.ShowDialog("Da li stvarno želite snimiti izmjene u datoteku " + Prijava.ConfigFile + "?", "Da, želim.", "Ne, ne želim.") == 1)
            {
                try
                {
                    // Line order is SERVER, LOKALNI, BAZA, KORISNIK, PASS, TAB, RED; for example,
                    // a checked tablet box and 12 rows give "TAB/1" and "RED/12", because
                    // Convert.ToInt16 maps true to 1.
                    string[] lines = { "SERVER/" + tbRemoteServer.Text, "LOKALNI/" + tbLocalServer.Text, "BAZA/" + tbBaza.Text, "KORISNIK/" + tbSQLUser.Text, "PASS/" + StringCipher.Encrypt(tbSQLPass.Text, Prijava.CryptPass), "TAB/" + Convert.ToInt16(chbTablet.Checked).ToString(), "RED/" + nudRedova.Value.ToString() };


                    // WriteAllLines replaces the whole file, so any line not in the array is lost.
                    System.IO.File.WriteAllLines(Prijava.ConfigFile, lines);
                    MSG.ShowDialog("Podaci su uspješno snimljeni u datoteku ''" + Prijava.ConfigFile + "''.", Properties.Resources.beep, Color.Blue, Properties.Resources.Information64, "Informacija");
                }

                catch (Exception ex)
                {
                    MSG.ShowDialog("Greška u proceduri snimanja konfiguracije: " + Environment.NewLine + ex.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");

                }

                // Close and Restart run even after a failed write, so the restarted application
                // reads whatever the file now holds.
                Close();
                Application.Restart();

            }
        }

        /// <summary>
        /// Enter moves focus through the fields in this chain: server, local, database, user,
        /// password, save button.
        /// </summary>
        private void tbRemoteServer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                tbLocalServer.Focus();

            }
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }

        }

        private void tbLocalServer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                tbBaza.Focus();
            }
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }

        }

        private void tbBaza_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                tbSQLUser.Focus();
            }
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }

        }

        private void tbSQLUser_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                tbSQLPass.Focus();
            }
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }

        }

        private void tbSQLPass_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                // The last field hands focus to the save button rather than saving directly.
                btnSpremiKonfiguraciju.Focus();
            }
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }

        }

        /// <summary>
        /// Only Escape is handled here; other keys reach the button unchanged.
        /// </summary>
        private void btnSpremiKonfiguraciju_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }

        }

        private void btnIzlaz_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tbPass_Click(object sender, EventArgs e)
        {
            // The on-screen keyboard opens only in tablet mode; each text box's Click handler
            // repeats this check.
            if (Prijava.TabMode) OnScreenKeyboard.Show();
        }

        private void tbRemoteServer_Click(object sender, EventArgs e)
        {
            if (Prijava.TabMode) OnScreenKeyboard.Show();
        }

        private void tbLocalServer_Click(object sender, EventArgs e)
        {
            if (Prijava.TabMode) OnScreenKeyboard.Show();
        }

        private void tbBaza_Click(object sender, EventArgs e)
        {
            if (Prijava.TabMode) OnScreenKeyboard.Show();
        }

        private void tbSQLUser_Click(object sender, EventArgs e)
        {
            if (Prijava.TabMode) OnScreenKeyboard.Show();

        }

        private void tbSQLPass_Click(object sender, EventArgs e)
        {
            if (Prijava.TabMode) OnScreenKeyboard.Show();
        }

        private void btnObrisi_Click(object sender, EventArgs e)
        {
            // Confirming runs the delete; declining just closes the form.
            if (Prompt.ShowDialog("Želite li obrisati dokumente starije od 14 dana?", "Da, želim.", "Ne, ne želim.") == 1)
            {

                System.Data.SqlClient.SqlCommand q;
                try
                {
                    // If the connection cannot open, the form reports the error and closes without
                    // running the delete.
                    konl.Open();
                }
                catch (Exception ee)
                {
                    MSG.ShowDialog("Greška spajanja: " + Environment.NewLine + ee.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");
                    Close();
                    return;
                }


                // Line items in BOSkladisteS are deleted first, matched to their header on five
                // key columns, and then the headers themselves; both use the server's GetDate
                // minus 14 days. SET NOCOUNT ON hides the first delete's count, so ExecuteNonQuery
                // reports only header rows: 3 old documents with 40 lines in total return 3.
                q = new System.Data.SqlClient.SqlCommand("SET NOCOUNT ON " +
                    System.Environment.NewLine + "DELETE FROM BOSkladisteS " +
                    System.Environment.NewLine + "FROM            BOSkladisteS INNER JOIN " +
                    System.Environment.NewLine + "BOSkladiste ON BOSkladisteS.BrojPoduzeca = BOSkladiste.BrojPoduzeca AND BOSkladisteS.Broj = BOSkladiste.Broj AND BOSkladisteS.GodinaKnj = BOSkladiste.GodinaKnj AND BOSkladisteS.OdSkl = BOSkladiste.OdSkl AND " +
                    System.Environment.NewLine + "BOSkladisteS.ZaSkl = BOSkladiste.ZaSkl " +
                    System.Environment.NewLine + "WHERE BOSkladiste.Datum < DATEADD(DAY, -14, GetDate()) " +
                    System.Environment.NewLine + "SET NOCOUNT OFF " +
                    System.Environment.NewLine + "DELETE FROM BOSkladiste " +
                    System.Environment.NewLine + "WHERE BOSkladiste.Datum < DATEADD(DAY, -14, GetDate())",
                        konl);
                try
                {
                    // The count is compared as a string, so "0" selects the nothing-found message.
                    string myres = q.ExecuteNonQuery().ToString();
                    if (myres != "0")
                    {
                        MSG.ShowDialog("Uspješno pobrisano " + myres + " dokumenata.", ZendeRio.Properties.Resources.beep, Color.Blue, Properties.Resources.Information64, "Informacija");
                    }
                    else
                    {
                        MSG.ShowDialog("Nije pronađen niti jedan dokument koji je stariji od 14 dana.", ZendeRio.Properties.Resources.beep, Color.Blue, Properties.Resources.Information64, "Informacija");
                    }
                }
                catch (Exception ex)
                {
                    MSG.ShowDialog("Greška u proceduri brisanja dokumenata: " + Environment.NewLine + ex.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");

                }
                // Close is in its own try so that it runs whether the delete succeeded or failed.
                try
                {
                    konl.Close();
                }
                catch (Exception xe)
                {
                    MSG.ShowDialog("Greška prekida: " + Environment.NewLine + xe.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");


                }


                // The form closes after every confirmed attempt, whatever the result.
                Close();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Keeps the toggle's caption in step with its state: Tablet when checked, Laptop when not.
        /// </summary>
        private void chbTablet_CheckedChanged(object sender, EventArgs e)
        {
            if (chbTablet.Checked == true)
            {
                chbTablet.Text = "Tablet";
            }
            else
            {
                chbTablet.Text = "Laptop";
            }
        }
    }
}
