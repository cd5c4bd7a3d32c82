using System.IO;
using System.Drawing;
using System.Threading;

using System.Windows.Forms;


namespace ZendeRio
{
    /// <summary>
    /// Predefiniana kombinacija Windows.Forms.Form za slanje poruka na ekran tipa i boje pozvane od osobe i
    /// sa pozadinskom melodijom, slikom specifičnom za tip poruke
    /// </summary>
    public static class MSG
    {

        /// <summary>
        /// Predefiniana Windows.Forms.Form za slanje poruka 
        /// </summary>
        /// <param name="message">
        /// Slano ispod linije zaglavlja poruke
        /// </param>
        /// <param name="audio">
        /// Melodija koja se svira dok je prozor otvoren. 
        /// Specifična za tip poruke, uzeta iz Visual Studio Resources klase;
        /// </param>
        /// <param name="boja">
        /// Boja linije u zaglavlju poruke, specifična za tip poruke
        /// </param>
        /// <param name="slika">
        /// Slika pored teksta zaglavlja poruke, specifična za tip poruke
        /// </param>
        /// <param name="opis">
        /// Napisano u zaglavlju poruke, specifično za tip poruke
        /// </param>
        public static void ShowDialog(string message, System.IO.Stream audio, Color boja, Image slika, string opis)
        {
            // Prije svega melodija u svom threadu.
            if (audio != null)
            {

                try
                {
               
                    // The melody plays on its own thread so the modal dialog is not blocked. The
                    // catch covers only creating and starting the thread, not exceptions thrown
                    // later inside it.
                    Thread song = new Thread(() =>
                    {
                        Svirac.startaj(audio);

                    });
                    song.Start();
                }
                catch { };
            }
            // Oformljujemo poruku
            Form prompt = new Form();
            // Equal minimum and maximum sizes fix the window at 720x500.
            prompt.MinimumSize = new Size(720, 500);
                prompt.MinimumSize = new Size(720, 500);
                prompt.MaximumSize = new Size(720, 500);
            // Without a border there is no title bar or close box, so the button is the way to
            // close the dialog.
            prompt.FormBorderStyle = FormBorderStyle.None;
            prompt.StartPosition = FormStartPosition.CenterParent;

            // Boja zaglavlja
            Panel zag = new Panel();
            zag.Size = new Size(710, 55);
            zag.BackColor = boja;
            zag.ForeColor = Color.White;
            zag.Dock = DockStyle.Top;

            // Tekst zaglavlja
            Label naslov = new Label() { Text = opis };
            naslov.Font = new Font("Microsoft Sans Serif", 25.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            naslov.Location = new Point(5, 5);
            naslov.Size = new Size(500, 45);
            zag.Controls.Add(naslov);
            naslov.TextAlign = ContentAlignment.MiddleLeft;

            // Tekst poruke
            TextBox txtPoruka = new TextBox() { Text = message };

            txtPoruka.Font = new Font("Microsoft Sans Serif", 35.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            txtPoruka.Location = new System.Drawing.Point(5, 60);

            txtPoruka.ReadOnly = true;
            // The text box is not docked. It spans 60 to 420, between the 55-high header and the
            // 75-high bottom button (500 - 75 = 425).
            txtPoruka.Size = new System.Drawing.Size(710, 360);

            txtPoruka.Multiline = true;
            txtPoruka.TextAlign = HorizontalAlignment.Center;
            txtPoruka.Dock = DockStyle.None;
            txtPoruka.TabIndex = 2;
            // With TabStop off and TabIndex 0 on the button, focus lands on the button.
            txtPoruka.TabStop = false;

            txtPoruka.ScrollBars = ScrollBars.Vertical;


            Button confirmation = new Button() { Text = "Zatvori poruku" };
            confirmation.Location = new Point(171, 161);
            confirmation.Size = new Size(107, 75);
            confirmation.TabIndex = 0;

            confirmation.Font = new Font("Microsoft Sans Serif", 35.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            // Bottom docking overrides the Location and stretches the button to the form's width.
            confirmation.Dock = DockStyle.Bottom;
            confirmation.Image = slika;
            confirmation.ImageAlign = ContentAlignment.MiddleLeft;
            confirmation.TextImageRelation = TextImageRelation.Overlay;
            confirmation.TextAlign = ContentAlignment.MiddleCenter;
            confirmation.Click += (sender, e) =>
            {
                prompt.Close();
            };

            //Dodajemo elemente poruke na ekran. 
            prompt.Controls.Add(zag);
            prompt.Controls.Add(confirmation);
            prompt.Controls.Add(txtPoruka);

            // Close on a modal form only hides it and returns here, so Dispose is needed to
            // release the form and the controls and fonts it holds.
            prompt.ShowDialog();
            prompt.Dispose();
        }

    }
}
