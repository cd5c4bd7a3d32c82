/*
 * A two-step login window. The operator name is checked first against the Operateri table, and
 * only then are the password box and login button enabled. The typed password is compared with the
 * value stored for that operator, and a match opens Dokumenti for that operator. Static fields
 * read the settings file once, when the type is first used, and build the connection strings that
 * the form and any other code using them share. Load makes sure the remote server is registered as
 * a linked server on the local instance. Escape handlers on most controls either go back to the
 * name step or close the application.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Drawing;

namespace ZendeRio
{
    public partial class Prijava : Form
    {
        /// <summary>
        /// The password box and login button start disabled, so only the operator name can be
        /// entered. The name lookup enables them once the name is found. The border is removed
        /// here, after InitializeComponent, so this setting wins over the designer's.
        /// </summary>
        public Prijava()
        {
            InitializeComponent();
            txtLozinka.Enabled = false;
            btnPrijava.Enabled = false;
            this.FormBorderStyle = FormBorderStyle.None;
        }

        //Svojstva aplikacije

        public static string ConfigFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\configOvSkl.ini";
        public static string CryptPass = "CRYPT_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Each setting is the text after the first "/" on a fixed line of the file: 0 remote
        /// server, 1 local server, 2 remote database, 3 database user, 4 encrypted database
        /// password, 5 tab mode, 6 row count. For example, "x/SRV01" gives "SRV01". With no "/",
        /// IndexOf returns -1, so the whole line is taken. A missing file, or one with fewer than
        /// seven lines, throws during type initialization.
        /// </summary>
        public static string RServer = File.ReadAllLines(ConfigFile)[0].Substring(File.ReadAllLines(ConfigFile)[0].IndexOf("/") + 1);
        public static string LServer = File.ReadAllLines(ConfigFile)[1].Substring(File.ReadAllLines(ConfigFile)[1].IndexOf("/") + 1);
        public static string RBaza = File.ReadAllLines(ConfigFile)[2].Substring(File.ReadAllLines(ConfigFile)[2].IndexOf("/") + 1);
        public static string DBUSR = File.ReadAllLines(ConfigFile)[3].Substring(File.ReadAllLines(ConfigFile)[3].IndexOf("/") + 1);
        public static string DBP = File.ReadAllLines(ConfigFile)[4].Substring(File.ReadAllLines(ConfigFile)[4].IndexOf("/") + 1);
        public static string ADM = "ENCRYPTED_ACCOUNT_PLACEHOLDER";
        public static string ADS = "ENCRYPTED_PASSWORD_PLACEHOLDER";
        public static bool TabMode = Convert.ToBoolean(Int32.Parse(File.ReadAllLines(ConfigFile)[5].Substring(File.ReadAllLines(ConfigFile)[5].IndexOf("/") + 1)));
        public static int BrojRedova = Int32.Parse(File.ReadAllLines(ConfigFile)[6].Substring(File.ReadAllLines(ConfigFile)[6].IndexOf("/") + 1));
        /// <summary>
        /// Static initializers run in text order, so these must stay below DBUSR, DBP, LServer,
        /// RServer and RBaza. Placed above them, they would be built from nulls. The local and
        /// remote strings differ in server and database. kondText is the local string with a 100
        /// second timeout instead of 10.
        /// </summary>
        public static string konlText = "user id=" + DBUSR + ";password=" + StringCipher.Decrypt(DBP, CryptPass) + ";server=" + LServer + ";Trusted_Connection=no;database=BAZA; connection timeout=10;";
        public static string konrText = "user id=" + DBUSR + ";password=" + StringCipher.Decrypt(DBP, CryptPass) + ";server=" + RServer + "; Trusted_Connection=no;database=" + RBaza + "; connection timeout=10;";
        public static string kondText = "user id=" + DBUSR + ";password=" + StringCipher.Decrypt(DBP, CryptPass) + ";server=" + LServer + ";Trusted_Connection=no;database=BAZA; connection timeout=100;";

        //Objekt (lokalno)

        private SqlConnection konl = new SqlConnection(konlText);

        /// <summary>
        /// Counts linked servers whose data source equals RServer. If there are none,
        /// sp_addlinkedserver registers RServer with the product "SQL Server", so queries on the
        /// local instance can reach it by that name.
        /// </summary>
        private void Prijava_Load(object sender, EventArgs e)
        {
            //Postojanje linked servera
            try
            {
                konl.Open();
                try
                {
                    using (var ck = new SqlCommand(
                       @"SELECT COUNT(*) 
                      FROM sys.servers s 
                      WHERE s.data_source = @ds AND s.is_linked = 1", konl))
                    {
                        ck.Parameters.AddWithValue("@ds", RServer);
                        int count = Convert.ToInt32(ck.ExecuteScalar());

                        if (count == 0)
                        {
                            // linked server ne postoji – dodaj ga
                            using (var add = new SqlCommand("sp_addlinkedserver", konl))
                            {
                                add.CommandType = System.Data.CommandType.StoredProcedure;
                                add.Parameters.AddWithValue("@server", RServer);
                                add.Parameters.AddWithValue("@srvproduct", "SQL Server");
                                add.ExecuteNonQuery();
                            }

                        }
                    }
                }
                finally
                {
                    // Closing in finally releases the connection even when the count or the add
                    // fails. The outer catch only writes to the console, so the form still opens
                    // if this check fails.
                    konl.Close();
                }
            }
            catch (Exception er)
            {
                Console.WriteLine("Provjera linked servera: " + er.Message);
            }
        }

        /// <summary>
        /// Escape with a name typed resets the form to the name step. Escape with an empty name
        /// exits the application.
        /// </summary>
        private void txtOperater_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (txtOperater.Text != "")
                {
                    btnPrijava.Enabled = false;
                    txtLozinka.Clear();
                    txtLozinka.Enabled = false;
                    txtOperater.Enabled = true;
                    txtOperater.Clear();
                    txtOperater.Focus();
                }
                else
                {
                    Application.Exit();
                }
            }
        }

        /// <summary>
        /// Enter starts the name lookup. If the connection cannot be opened, the method returns
        /// before the query and the close are attempted.
        /// </summary>
        private void txtOperater_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Enter)
            {
                try
                {
                    konl.Open();
                }
                catch (Exception ex)
                {
                    MSG.ShowDialog("Greška spajanja: " + ex.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");
                    return;
                }
                try
                {
                    // The match uses LIKE, so it follows SQL pattern rules rather than plain
                    // equality. The name in the box is then replaced by the stored Ime. When
                    // several rows match, the loop leaves the last row's name in the box.
                    SqlCommand sql = new SqlCommand("select Ime from Operateri where Ime like @ime", konl);
                    sql.Parameters.AddWithValue("@ime", txtOperater.Text);
                    SqlDataReader sdrd = sql.ExecuteReader();
                    if (sdrd.HasRows)
                    {
                        while (sdrd.Read())
                        {
                            btnPrijava.Enabled = true;
                            lbLozinka.Enabled = true;
                            txtLozinka.Enabled = true;
                            // Disabling the name box here locks the chosen operator. Escape is the
                            // way back to change it.
                            txtOperater.Text = sdrd["Ime"].ToString();
                            txtOperater.Enabled = false;
                            txtLozinka.Focus();
                        }
                    }
                    else
                    {
                        // No matching row: warn and clear the name, staying on the name step.
                        MSG.ShowDialog("Operater " + txtOperater.Text + " ne postoji!", Properties.Resources.nobc, Color.Orange, Properties.Resources.Warning64, "Upozorenje!");
                        txtOperater.Clear();
                    }
                }
                catch (Exception ex)
                {
                    MSG.ShowDialog("SQL greška: " + ex.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");

                }
                try
                {
                    konl.Close();
                }
                catch (Exception ez)
                {
                    MSG.ShowDialog("Greška prekida: " + ez.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");
                }
            }
        }

        /// <summary>
        /// Opens PWR as a modal dialog; this form waits until it closes.
        /// </summary>
        private void btnOtkaziPrijavu_Click(object sender, EventArgs e)
        {
            PWR PWR = new PWR();
            PWR.ShowDialog();               
        }

        /// <summary>
        /// Enter with a password only moves focus to the login button and does not log in. Escape
        /// resets to the name step but never exits the application, unlike the other Escape
        /// handlers.
        /// </summary>
        private void txtLozinka_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Enter)
            {
                if (txtLozinka.Text != "")
                {
                    btnPrijava.Select();
                }
                else
                {
                    MSG.ShowDialog("Lozinka ne smije biti prazna!", Properties.Resources.nobc, Color.Orange, Properties.Resources.Warning64, "Upozorenje!");
                    txtLozinka.Focus();
                }
            }
            if (e.KeyCode == Keys.Escape)
            {

                btnPrijava.Enabled = false;
                txtLozinka.Clear();
                txtLozinka.Enabled = false;
                txtOperater.Enabled = true;
                txtOperater.Clear();
                txtOperater.Focus();
            }
        }

        /// <summary>
        /// A second empty-password check here covers clicks on the button, which skip the Enter
        /// check in the password box.
        /// </summary>
        private void btnPrijava_Click(object sender, EventArgs e)
        {
            if (txtLozinka.Text != "")
            {
                //Prijava u aplikaciju
                try
                {
                    konl.Open();
                }
                catch (Exception ex)
                {
                    MSG.ShowDialog("Greška spajanja: " + ex.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");
                }

                try
                {
                    // The stored password is read from the Email column, and a NULL becomes '' so
                    // the branches below can tell "no password" apart. If no row exists,
                    // ExecuteScalar returns null; null is neither equal to the text nor equal to
                    // "", so it lands in the wrong-password branch.
                    SqlCommand sqlLozinka = new SqlCommand("select ISNULL(Email, '') AS Lozinka from Operateri where Ime = @ime", konl);
                    sqlLozinka.Parameters.AddWithValue("@ime", txtOperater.Text);
                    var lozinka = (string)sqlLozinka.ExecuteScalar();
                    // The comparison is exact and case-sensitive. On success, Dokumenti gets the
                    // operator name, and this form is hidden rather than closed.
                    if (lozinka == txtLozinka.Text)
                    {
                        Dokumenti OV = new Dokumenti(txtOperater.Text);
                        OV.Show();
                        this.Hide();
                    }
                    else if (lozinka != "")
                    {
                        MSG.ShowDialog("Lozinka nije ispravna!", Properties.Resources.nobc, Color.DarkRed, Properties.Resources.Stop64, "Stop!");
                        txtLozinka.Clear();
                        txtLozinka.Focus();
                    }
                    else
                    {
                        // The operator has no stored password, so the typed one can be saved. A
                        // result of 1 saves it. Example: stored "" and typed "abc", accepted,
                        // gives Email = "abc". The box is then cleared, and typing "abc" again
                        // matches the first branch.
                        if (Prompt.ShowDialog("Korisnik trenutno nema lozinku!" + Environment.NewLine + "Želite li spremiti ovu?", "Da, želim.", "Ne, ne želim.") == 1)
                        {
                            SqlCommand sqlSpremi = new SqlCommand("UPDATE Operateri set Email = @lozinka where Ime = @ime", konl);
                            sqlSpremi.Parameters.AddWithValue("@lozinka", txtLozinka.Text);
                            sqlSpremi.Parameters.AddWithValue("@ime", txtOperater.Text);
                            sqlSpremi.ExecuteNonQuery();
                            MSG.ShowDialog("Uspješno dodana lozinka za Operatera " + txtOperater.Text + "! Za nastavak rada unesite lozinku ponovo.", Properties.Resources.beep, Color.Blue, Properties.Resources.Information64, "Informacija");
                            txtLozinka.Clear();
                            txtLozinka.Focus();
                        }
                        else
                        {
                            txtLozinka.Clear();
                            txtLozinka.Focus();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MSG.ShowDialog("Greška u proceduri: " + ex.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");
                }
                try
                {
                    konl.Close();
                }
                catch (Exception ez)
                {
                    MSG.ShowDialog("Greška prekida: " + ez.Message, Properties.Resources.nobc, Color.Red, Properties.Resources.Error64, "Greška!");
                }
            }
            else
            {
                MSG.ShowDialog("Lozinka ne smije biti prazna!", Properties.Resources.nobc, Color.Orange, Properties.Resources.Warning64, "Upozorenje!");
                txtLozinka.Focus();
            }
        }

        private void txtOperater_MouseUp(object sender, MouseEventArgs e)
        {
            if(TabMode == true)
            {
                OnScreenKeyboard.Show();
            }
        }

        private void txtLozinka_MouseUp(object sender, MouseEventArgs e)
        {
            if (TabMode == true)
            {
                OnScreenKeyboard.Show();
            }
        }
        
        /// <summary>
        /// Opens the configuration dialog modally. The static settings above have already been read
        /// by this point.
        /// </summary>
        private void btnPostavke_Click(object sender, EventArgs e)
        {
            Konfiguracija Konf = new Konfiguracija();
            Konf.ShowDialog();
        }

        private void btnOperateri_Click(object sender, EventArgs e)
        {
            Operateri OpOp = new Operateri();
            OpOp.ShowDialog();
        }

        /// <summary>
        /// Same Escape behaviour as the name box, so Escape works the same while focus is on this
        /// button.
        /// </summary>
        private void btnPrijava_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (txtOperater.Text != "")
                {
                    btnPrijava.Enabled = false;
                    txtLozinka.Clear();
                    txtLozinka.Enabled = false;
                    txtOperater.Enabled = true;
                    txtOperater.Clear();
                    txtOperater.Focus();
                }
                else
                {
                    Application.Exit();
                }
            }
        }

        /// <summary>
        /// Same Escape reset or exit as the other buttons.
        /// </summary>
        private void btnOtkaziPrijavu_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (txtOperater.Text != "")
                {
                    btnPrijava.Enabled = false;
                    txtLozinka.Clear();
                    txtLozinka.Enabled = false;
                    txtOperater.Enabled = true;
                    txtOperater.Clear();
                    txtOperater.Focus();
                }
                else
                {
                    Application.Exit();
                }
            }
        }

        /// <summary>
        /// Same Escape reset or exit as the other buttons.
        /// </summary>
        private void btnOperateri_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (txtOperater.Text != "")
                {
                    btnPrijava.Enabled = false;
                    txtLozinka.Clear();
                    txtLozinka.Enabled = false;
                    txtOperater.Enabled = true;
                    txtOperater.Clear();
                    txtOperater.Focus();
                }
                else
                {
                    Application.Exit();
                }
            }
        }

        /// <summary>
        /// Same Escape reset or exit as the other buttons.
        /// </summary>
        private void btnPostavke_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (txtOperater.Text != "")
                {
                    btnPrijava.Enabled = false;
                    txtLozinka.Clear();
                    txtLozinka.Enabled = false;
                    txtOperater.Enabled = true;
                    txtOperater.Clear();
                    txtOperater.Focus();
                }
                else
                {
                    Application.Exit();
                }
            }
        }
    }
}
