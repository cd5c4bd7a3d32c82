using System.Drawing;
using System.Windows.Forms;

namespace ZendeRio
{
    /// <summary>
    /// Modal search prompt. It returns odluka 1 with the trimmed text only when the search button
    /// accepts non-empty input. Otherwise it returns 0.
    /// </summary>
    class fltPretraga
    {
        public static (int odluka, string bcd) ShowDialog(string LBLText, string DAText, string NEText)
        {
            Form fltpretraga = new Form();
            // Equal minimum and maximum sizes fix the borderless dialog at 720x300.
            fltpretraga.MinimumSize = new Size(720, 300);
            fltpretraga.MinimumSize = new Size(720, 300);
            fltpretraga.MaximumSize = new Size(720, 300);
            fltpretraga.FormBorderStyle = FormBorderStyle.None;
            fltpretraga.StartPosition = FormStartPosition.CenterParent;

            Panel pnlhed = new Panel();
            pnlhed.Size = new Size(710, 55);
            pnlhed.BackColor = Color.Blue;
            pnlhed.ForeColor = Color.White;
            pnlhed.Dock = DockStyle.Top;

            var hedlbl = new Label() { Text = LBLText };
            hedlbl.Font = new Font("Microsoft Sans Serif", 25.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            hedlbl.Location = new Point(5, 5);
            hedlbl.Size = new Size(500, 45);
            pnlhed.Controls.Add(hedlbl);
            hedlbl.TextAlign = ContentAlignment.MiddleLeft;

            TextBox tbBarCode = new TextBox() { Text = "" };
            tbBarCode.Font = new Font("Microsoft Sans Serif", 35.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            tbBarCode.Location = new Point(5, 75);
            tbBarCode.ReadOnly = false;
            tbBarCode.Size = new Size(710, 75);
            tbBarCode.Multiline = false;
            tbBarCode.TextAlign = HorizontalAlignment.Left;
            tbBarCode.Dock = DockStyle.None;
            tbBarCode.TabIndex = 0;
            tbBarCode.TabStop = true;
            tbBarCode.ScrollBars = ScrollBars.None;

            Button btnTrazi = new Button() { Text = DAText };

            Button btnNE = new Button() { Text = NEText };
            btnTrazi.Location = new Point(171, 161);
            btnTrazi.Size = new Size(107, 75);
            btnTrazi.TabIndex = 1;
            btnTrazi.Font = new Font("Microsoft Sans Serif", 35.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            // Dock overrides Location, so both buttons stack at the bottom edge. The order of
            // Controls.Add decides which of them sits lowest.
            btnTrazi.Dock = DockStyle.Bottom;
            btnTrazi.Image = Properties.Resources.Search64;
            btnTrazi.ImageAlign = ContentAlignment.MiddleLeft;
            btnTrazi.TextImageRelation = TextImageRelation.Overlay;
            btnTrazi.TextAlign = ContentAlignment.MiddleCenter;

            btnNE.Location = new Point(171, 268);
            btnNE.Size = new Size(107, 75);
            btnNE.TabIndex = 2;
            btnNE.Font = new Font("Microsoft Sans Serif", 35.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnNE.Dock = DockStyle.Bottom;
            btnNE.Image = Properties.Resources.Cancel64;
            btnNE.ImageAlign = ContentAlignment.MiddleLeft;
            btnNE.TextImageRelation = TextImageRelation.Overlay;
            btnNE.TextAlign = ContentAlignment.MiddleCenter;

            // Enter reuses the search button's click, so both paths share the non-empty check and
            // closing logic.
            tbBarCode.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
                {
                    if (tbBarCode.Text.Trim() != "")
                    {
                        btnTrazi.PerformClick();
                        return;
                    }
                    else
                    {
                        MSG.ShowDialog("Ako mislite naći neki pojam polje za pretragu ne smije biti prazno!", Properties.Resources.nobc, Color.DarkRed, Properties.Resources.Stop64, "Stop!");
                        tbBarCode.Focus();
                    }
                }
            };
            tbBarCode.MouseUp += delegate (object sender, MouseEventArgs e)
            {
                // The keyboard is opened only when it isn't already open, so repeated clicks don't
                // launch it again.
                if (!OnScreenKeyboard.IsOpen())
                {
                    OnScreenKeyboard.Show();
                }
            };

            // The click handlers capture and set these locals, and they are read only after
            // ShowDialog returns.
            string bcd = "";
            int odluka = 0;
            btnTrazi.Click += delegate (object sender, System.EventArgs e)
            {
                if (tbBarCode.Text.Trim() != "")
                {
                    odluka = 1;
                    bcd = tbBarCode.Text.Trim();
                    fltpretraga.Close();
                }
                else
                {
                    MSG.ShowDialog("Ako mislite naći neki pojam polje za pretragu ne smije biti prazno!", Properties.Resources.nobc, Color.DarkRed, Properties.Resources.Stop64, "Stop!");
                    tbBarCode.Focus();
                }
            };
            btnNE.Click += delegate (object sender, System.EventArgs e)
            {
                odluka = 0;
                // Cancel still returns the trimmed text, but odluka 0 tells the caller to ignore
                // it.
                bcd = tbBarCode.Text.Trim();
                fltpretraga.Close();
            };

            fltpretraga.Controls.Add(pnlhed);
            fltpretraga.Controls.Add(btnTrazi);
            fltpretraga.Controls.Add(btnNE);
            fltpretraga.Controls.Add(tbBarCode);

            // This blocks until a handler calls Close. A modal form isn't disposed on Close, hence
            // the explicit Dispose.
            fltpretraga.ShowDialog();
            fltpretraga.Dispose();

            return (odluka, bcd);
        }


    }
}
