/*
 * Lets an administrator manage the local Operateri table. When Enter is pressed, the password
 * typed in tbPass is checked against Prijava.ADM decrypted with Prijava.CryptPass, and only then
 * is the operator group enabled and filled. Adding and deleting both go through Izvrsi, which
 * binds the name to @ime and then reloads the list through PopuniOperatere. Both methods share the
 * konl connection and open and close it themselves.
 */
using System;
using System.Drawing;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace ZendeRio
{
    /// <summary>
    /// Popis operatera lokalne baze: dodavanje (bez lozinke, spremi se kod prve prijave) i brisanje.
    /// </summary>
    public class Operateri : Form
    {
        /// <summary>
        /// Each method opens this connection and closes it in finally, so Izvrsi calls
        /// PopuniOperatere only after its own finally has run; opening the connection again while
        /// it is open would throw.
        /// </summary>
        SqlConnection konl = new SqlConnection(Prijava.konlText);

        private Label lblLozinka;
        private TextBox tbPass;
        private Button btnIzlaz;
        private GroupBox gbOperateri;
        private ListBox lbOperateri;
        private TextBox tbIme;
        private Button btnDodaj;
        private Button btnObrisi;

        public Operateri()
        {
            InitializeComponent();
            gbOperateri.Enabled = false;
        }

        private void tbPass_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                // The comparison is ordinal, so case counts. A wrong password shows the dialog and
                // closes the whole form instead of allowing another try.
                if (tbPass.Text != StringCipher.Decrypt(Prijava.ADM, Prijava.CryptPass))
                {
                    MSG.ShowDialog("Lozinka nije ispravna!", Properties.Resources.nobc, Color.DarkRed, Properties.Resources.Stop64, "Stop!");
                    Close();
                }
                else
                {
                    gbOperateri.Enabled = true;
                    tbPass.Enabled = false;
                    PopuniOperatere();
                    tbIme.Focus();
                }
            }
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        private void Izvrsi(string tekst, string ime)
        {
            try
            {
                konl.Open();
                SqlCommand sql = new SqlCommand(tekst, konl);
                sql.Parameters.AddWithValue("@ime", ime);
                sql.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MSG.ShowDialog("SQL greška: " + ex.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");
            }
            finally
            {
                konl.Close();
            }
            // This runs even after a failed command, so the list is reloaded from the table in
            // either case.
            PopuniOperatere();
        }

        private void PopuniOperatere()
        {
            lbOperateri.Items.Clear();
            try
            {
                konl.Open();
                SqlDataReader sdrd = new SqlCommand("select Ime from Operateri order by Ime", konl).ExecuteReader();
                while (sdrd.Read())
                {
                    lbOperateri.Items.Add(sdrd["Ime"].ToString());
                }
            }
            catch (Exception ex)
            {
                MSG.ShowDialog("SQL greška: " + ex.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");
            }
            finally
            {
                konl.Close();
            }
        }

        private void btnDodaj_Click(object sender, EventArgs e)
        {
            // The designer makes tbIme upper-case with at most 10 characters, so the stored name
            // is the trimmed upper-case text. A name made only of spaces counts as empty.
            if (tbIme.Text.Trim() == "")
            {
                MSG.ShowDialog("Ime operatera ne smije biti prazno!", Properties.Resources.nobc, Color.Orange, Properties.Resources.Warning64, "Upozorenje!");
            }
            else
            {
                // A duplicate name is not checked here; if the database rejects it, the error only
                // appears in Izvrsi's dialog.
                Izvrsi("INSERT INTO Operateri(Ime) VALUES(@ime)", tbIme.Text.Trim());
                tbIme.Clear();
            }
            tbIme.Focus();
        }

        private void btnObrisi_Click(object sender, EventArgs e)
        {
            if (lbOperateri.SelectedItem == null)
            {
                MSG.ShowDialog("Niste odabrali operatera za brisanje!", Properties.Resources.nobc, Color.Orange, Properties.Resources.Warning64, "Upozorenje!");
            }
            else if (Prompt.ShowDialog("Želite li obrisati operatera " + lbOperateri.SelectedItem + "?", "Da, želim.", "Ne, ne želim.") == 1)
            {
                Izvrsi("DELETE FROM Operateri WHERE Ime = @ime", lbOperateri.SelectedItem.ToString());
            }
        }

        private void tbIme_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                btnDodaj.PerformClick();
            }
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        private void tb_Click(object sender, EventArgs e)
        {
            // In tablet mode a tap on either text box opens the keyboard; OnScreenKeyboard.Show
            // starts nothing if the keyboard is already running.
            if (Prijava.TabMode) OnScreenKeyboard.Show();
        }

        private void btnIzlaz_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.lblLozinka = new Label();
            this.tbPass = new TextBox();
            this.btnIzlaz = new Button();
            this.gbOperateri = new GroupBox();
            this.lbOperateri = new ListBox();
            this.tbIme = new TextBox();
            this.btnDodaj = new Button();
            this.btnObrisi = new Button();
            this.gbOperateri.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblLozinka
            // 
            this.lblLozinka.AutoSize = true;
            this.lblLozinka.Font = new Font("Microsoft Sans Serif", 48F);
            this.lblLozinka.Location = new Point(12, 11);
            this.lblLozinka.Text = "Pass:";
            // 
            // tbPass
            // 
            this.tbPass.Font = new Font("Microsoft Sans Serif", 48F);
            this.tbPass.Location = new Point(217, 10);
            this.tbPass.PasswordChar = '*';
            this.tbPass.Size = new Size(389, 80);
            this.tbPass.TabIndex = 0;
            this.tbPass.Click += new EventHandler(this.tb_Click);
            this.tbPass.KeyDown += new KeyEventHandler(this.tbPass_KeyDown);
            // 
            // btnIzlaz
            // 
            this.btnIzlaz.Image = global::ZendeRio.Properties.Resources.Exit64;
            this.btnIzlaz.Location = new Point(612, 10);
            this.btnIzlaz.Size = new Size(80, 80);
            this.btnIzlaz.TabStop = false;
            this.btnIzlaz.Click += new EventHandler(this.btnIzlaz_Click);
            // 
            // gbOperateri
            // 
            this.gbOperateri.Controls.Add(this.tbIme);
            this.gbOperateri.Controls.Add(this.btnDodaj);
            this.gbOperateri.Controls.Add(this.lbOperateri);
            this.gbOperateri.Controls.Add(this.btnObrisi);
            this.gbOperateri.Location = new Point(12, 100);
            this.gbOperateri.Size = new Size(680, 640);
            this.gbOperateri.Text = "Operateri";
            // 
            // tbIme
            // 
            this.tbIme.CharacterCasing = CharacterCasing.Upper;
            this.tbIme.Font = new Font("Microsoft Sans Serif", 35F);
            this.tbIme.Location = new Point(6, 25);
            this.tbIme.MaxLength = 10;
            this.tbIme.Size = new Size(520, 60);
            this.tbIme.TabIndex = 1;
            this.tbIme.Click += new EventHandler(this.tb_Click);
            this.tbIme.KeyDown += new KeyEventHandler(this.tbIme_KeyDown);
            // 
            // btnDodaj
            // 
            this.btnDodaj.Image = global::ZendeRio.Properties.Resources.Add64;
            this.btnDodaj.Location = new Point(532, 20);
            this.btnDodaj.Size = new Size(142, 80);
            this.btnDodaj.TabIndex = 2;
            this.btnDodaj.Click += new EventHandler(this.btnDodaj_Click);
            // 
            // lbOperateri
            // 
            this.lbOperateri.Font = new Font("Microsoft Sans Serif", 35F);
            this.lbOperateri.Location = new Point(6, 110);
            this.lbOperateri.Size = new Size(668, 420);
            this.lbOperateri.TabIndex = 3;
            // 
            // btnObrisi
            // 
            this.btnObrisi.Font = new Font("Microsoft Sans Serif", 35F, FontStyle.Bold);
            this.btnObrisi.Image = global::ZendeRio.Properties.Resources.Delete64;
            this.btnObrisi.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnObrisi.Location = new Point(6, 545);
            this.btnObrisi.Size = new Size(668, 85);
            this.btnObrisi.TabIndex = 4;
            this.btnObrisi.Text = "Obriši operatera";
            this.btnObrisi.Click += new EventHandler(this.btnObrisi_Click);
            // 
            // Operateri
            // 
            this.ClientSize = new Size(704, 752);
            this.Controls.Add(this.btnIzlaz);
            this.Controls.Add(this.gbOperateri);
            this.Controls.Add(this.tbPass);
            this.Controls.Add(this.lblLozinka);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "Operateri";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Operateri";
            this.gbOperateri.ResumeLayout(false);
            this.gbOperateri.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
