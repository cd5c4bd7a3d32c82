/*
 * Fills the three labels once, in the constructor, with the first active wireless interface, a
 * ping result for Prijava.RServer and the battery state. Nothing refreshes them while the form
 * stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WlanCheck;

namespace ZendeRio
{
    /// <summary>
    /// Stanje WiFi veze, glavnog servera i baterije uređaja.
    /// </summary>
    public class Status : Form
    {
        private Panel pBar;
        private Label lblNaslov;
        private Label lblWiFi;
        private Label lblServer;
        private Label lblBaterija;
        private Button btnZatvori;

        public Status()
        {
            InitializeComponent();
            string sucelje = Wlan.Sucelje();
            lblWiFi.Text = sucelje != null ? "WiFi: spojen (" + sucelje + ")" : "WiFi: nije spojen";
            // The ping waits up to 2000 ms, so opening the form can stall that long when the
            // server does not answer.
            lblServer.Text = "Server " + Prijava.RServer + (Wlan.ServerDostupan(Prijava.RServer) ? ": dostupan" : ": nedostupan");
            try
            {
                PowerStatus baterija = SystemInformation.PowerStatus;
                if (baterija.BatteryChargeStatus.HasFlag(BatteryChargeStatus.NoSystemBattery) || baterija.BatteryChargeStatus == BatteryChargeStatus.Unknown)
                {
                    lblBaterija.Text = "Baterija: nema baterije";
                }
                else
                {
                    // BatteryLifePercent is a fraction, so 0.57 shows as 57 %. The text ", puni
                    // se" follows the power-line status, so it also appears on mains power with a
                    // full battery.
                    lblBaterija.Text = "Baterija: " + (int)(baterija.BatteryLifePercent * 100) + " %" + (baterija.PowerLineStatus == PowerLineStatus.Online ? ", puni se" : "");
                }
            }
            catch (NotImplementedException)
            {
                // mono na Linuxu ne zna stanje baterije
                lblBaterija.Text = "Baterija: nepoznato";
            }
        }

        private void btnZatvori_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.pBar = new Panel();
            this.lblNaslov = new Label();
            this.lblWiFi = new Label();
            this.lblServer = new Label();
            this.lblBaterija = new Label();
            this.btnZatvori = new Button();
            // 
            // pBar
            // 
            this.pBar.BackColor = Color.Blue;
            this.pBar.ForeColor = Color.White;
            this.pBar.Dock = DockStyle.Top;
            this.pBar.Size = new Size(720, 55);
            this.pBar.Controls.Add(this.lblNaslov);
            this.lblNaslov.AutoSize = true;
            this.lblNaslov.Font = new Font("Microsoft Sans Serif", 25F, FontStyle.Bold);
            this.lblNaslov.Location = new Point(9, 6);
            this.lblNaslov.Text = "Status";
            // 
            // lblWiFi, lblServer, lblBaterija
            // 
            this.lblWiFi.Font = new Font("Microsoft Sans Serif", 30F, FontStyle.Bold);
            this.lblWiFi.Image = global::ZendeRio.Properties.Resources.WiFi48;
            this.lblWiFi.ImageAlign = ContentAlignment.MiddleLeft;
            this.lblWiFi.TextAlign = ContentAlignment.MiddleCenter;
            this.lblWiFi.Location = new Point(0, 70);
            this.lblWiFi.Size = new Size(720, 80);
            this.lblServer.Font = new Font("Microsoft Sans Serif", 30F, FontStyle.Bold);
            this.lblServer.TextAlign = ContentAlignment.MiddleCenter;
            this.lblServer.Location = new Point(0, 160);
            this.lblServer.Size = new Size(720, 80);
            this.lblBaterija.Font = new Font("Microsoft Sans Serif", 30F, FontStyle.Bold);
            this.lblBaterija.TextAlign = ContentAlignment.MiddleCenter;
            this.lblBaterija.Location = new Point(0, 250);
            this.lblBaterija.Size = new Size(720, 80);
            // 
            // btnZatvori
            // 
            this.btnZatvori.BackColor = Color.MediumSeaGreen;
            this.btnZatvori.Dock = DockStyle.Bottom;
            this.btnZatvori.Font = new Font("Microsoft Sans Serif", 35F, FontStyle.Bold);
            this.btnZatvori.Image = global::ZendeRio.Properties.Resources.Exit64;
            this.btnZatvori.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnZatvori.Size = new Size(720, 91);
            this.btnZatvori.Text = "Zatvori";
            this.btnZatvori.UseVisualStyleBackColor = false;
            this.btnZatvori.Click += new EventHandler(this.btnZatvori_Click);
            // 
            // Status
            // 
            this.ClientSize = new Size(720, 440);
            this.Controls.Add(this.lblWiFi);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.lblBaterija);
            this.Controls.Add(this.btnZatvori);
            this.Controls.Add(this.pBar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximumSize = new Size(720, 440);
            this.MinimumSize = new Size(720, 440);
            this.Name = "Status";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Status";
        }
    }
}
