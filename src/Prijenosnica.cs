/*
 * Issues the items of one stock document line by line and then closes that document on a second
 * server. OsvjeziStavke loads the lines from the local table BOSkladisteS into dtp, which feeds
 * the grid through bs; each accepted entry from tbBC_KeyDown or btnSpremi_Click goes through
 * DODAJ, which updates Izdato locally and mirrors the change into dtp. Zavrsi compares the totals
 * of dtp and starts bgwZavrsi, whose DoWork checks the remote header and calls Prebaci to copy
 * issued lines inside one transaction. bgwZavrsi_RunWorkerCompleted then marks both headers
 * finished and closes the form, and the shared string Greska ("ne" or "da") gates the later steps.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Linq;

namespace ZendeRio
{
    public partial class Prijenosnica : Form
    {
        /// <summary>
        /// Connection for every query against BOSkladisteS and BOSkladiste, the server the error
        /// messages call local. Methods open it on demand and close it again at their end, so no
        /// method may assume it is still open from an earlier call.
        /// </summary>
        SqlConnection konl = new SqlConnection(Prijava.konlText);
        /// <summary>
        /// Connection to the server the messages call remote. It serves the header checks in
        /// bgwZavrsi_DoWork, the delete and bulk copy in Prebaci, and the header mark in
        /// bgwZavrsi_RunWorkerCompleted, and each of these opens and closes it itself.
        /// </summary>
        SqlConnection konr = new SqlConnection(Prijava.konrText);
        /// <summary>
        /// Built from a third connection text read from Prijava.
        /// </summary>
        SqlConnection kond = new SqlConnection(Prijava.kondText);
        /// <summary>
        /// Sits between dtp and the grid. Because the grid stays bound to this source over the same
        /// table object, the in-place row edits in DODAJ show up in the grid without a reload.
        /// </summary>
        BindingSource bs = new BindingSource();
        /// <summary>
        /// Operator name written into the Operater column by DODAJ and by the final update of the
        /// local header, and shown in the status bar.
        /// </summary>
        string Operater;
        /// <summary>
        /// Key values of the document being issued. Every query builds its WHERE clause from them
        /// together with the current year, and lblDocInfo shows them in the order Broj, BI, OdSkl,
        /// ZaSkl.
        /// </summary>
        int Broj, BI, OdSkl, ZaSkl;
        /// <summary>
        /// Greska is the shared failure flag holding "ne" or "da". Razlike is set to "nema" or
        /// "ima" by Zavrsi and quoted in the final success message.
        /// </summary>
        string Radnja, Skladiste, Greska, Razlike;
        int Zavrsena, Vrijeme, Opcija, SSkl; string DTD;
        /// <summary>
        /// Holds the rows shown in the grid. It is cleared and refilled on every reload, edited in
        /// place by DODAJ, and summed by Zavrsi and DODAJ to decide whether everything has been
        /// issued.
        /// </summary>
        System.Data.DataTable dtp = new System.Data.DataTable();
        /// <summary>
        /// Stores the document key and options passed in by the caller and sets up the form before
        /// it is shown.
        /// </summary>
        public Prijenosnica(string Operater, int Broj, int BI, int OdSkl, int ZaSkl, string Radnja, string Skladiste,
            int Zavrsena, int Opcija, int SSkl, string DTD)
        {
            // Must come first. Every later statement uses a designer control, and the event
            // handlers wired here are what make the Checked assignment below trigger a reload.
            InitializeComponent();
            this.Operater = Operater;
            this.Broj = Broj;
            this.BI = BI;
            this.OdSkl = OdSkl;
            this.ZaSkl = ZaSkl;
            this.Radnja = Radnja;
            this.Skladiste = Skladiste;
            this.Zavrsena = Zavrsena;
            this.Opcija = Opcija;
            this.SSkl = SSkl;
            this.DTD = DTD;
            // The status bar shows the document key and the operator for the whole time the form
            // is open.
            lblDocInfo.Text = "Dokument: " + Broj.ToString() + " iz dokumenta: " + BI.ToString() + " sa skladišta: " +
                OdSkl.ToString() + " za komitenta: " + ZaSkl.ToString() + " - Operater: " + Operater;
            // Setting Checked raises rbPoProiz_CheckedChanged at once. The grid is therefore
            // already filled here, sorted by Proizvođač in the direction lblSmjer starts with (▲),
            // before Load runs OsvjeziStavke again.
            rbPoProiz.Checked = true;
            // A document already marked finished opens for viewing. Only the form's direct
            // children are visited, so the grid, btnZavrsi and btnIzlaz stay enabled. Each group
            // box, the status strip and the keyboard button are disabled together with everything
            // inside them.
            if (Zavrsena == 1)
            {
                foreach (Control Kontrola in Controls)
                {
                    if (!(Kontrola is DataGridView) && !(Kontrola is RadioButton) && Kontrola.Name != "btnZavrsi" && Kontrola.Name != "btnIzlaz")
                    {
                        Kontrola.Enabled = false;
                    }
                }
            }
            // Turns off header-click sorting for the columns present now. OsvjeziStavke repeats
            // this after each rebind, because binding again generates new column objects.
            foreach (DataGridViewColumn col in dgPrijenosnica.Columns)
            {
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            // Widens the up/down buttons of nudKolicina to 40 pixels by writing the control's
            // private defaultButtonsWidth field through reflection. The null-conditional call
            // skips the write if the runtime has no such field.
            nudKolicina.GetType().GetField("defaultButtonsWidth", System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance)?.SetValue(nudKolicina, 40);
            // Removing the border, together with the Maximized state set in the designer, makes
            // the form cover the whole screen.
            this.FormBorderStyle = FormBorderStyle.None;
        }
        /// <summary>
        /// Reloads the lines once the form is loaded. The grid was already filled once by the
        /// Checked assignment in the constructor.
        /// </summary>
        private void Prijenosnica_Load(object sender, EventArgs e)
        {
            OsvjeziStavke();
        }
        /// <summary>
        /// Reloads the document lines into dtp and rebinds the grid, taking the ORDER BY from the
        /// checked sort radio button and the arrow in lblSmjer. The twelve possible query texts
        /// differ only in that clause. The WHERE part always selects BrojPoduzeca 1, the current
        /// year, Broj, OdSkl and ZaSkl. It is called from Load, from each sort button's
        /// CheckedChanged and from lblSmjer_TextChanged, and it ends by putting focus back on tbBC.
        /// </summary>
        private void OsvjeziStavke()
        {
            // Detaching the grid first makes it drop its generated columns, so they are rebuilt
            // from dtp when it is bound again below.
            dgPrijenosnica.DataSource = null;
            // If no sort radio button is checked, the text stays empty and the Fill below ends in
            // the query error message.
            string SQL = "";
            // Sort by Proizvođač, with ties broken by Grupa and then NazivMat. ▲ gives ASC; any
            // other arrow text gives DESC.
            if (rbPoProiz.Checked)
            {
                if (lblSmjer.Text == "▲")
                {
                    // The document keys are pasted into the text as digits. With OdSkl 3, ZaSkl 7
                    // and Broj 15, the query reads the rows of BrojPoduzeca 1, this year, Broj 15,
                    // OdSkl 3 and ZaSkl 7. The SELECT list becomes grid columns 0 to 4 in this
                    // order, and the rest of the form relies on that order.
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() +
                    " declare @BI int set @BI = " + BI.ToString() + " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl " +
                    "and ZaSkl = @ZaSkl Order by Proizvođač ASC, Grupa, NazivMat";
                }
                else
                {
                    // Same query with the primary sort key descending.
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by Proizvođač DESC, Grupa, NazivMat";
                }
            }
            // Sort by Dobavljač, with ties broken by Grupa and NazivMat.
            if (rbPoDobav.Checked)
            {
                if (lblSmjer.Text == "▲")
                {
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by Dobavljač ASC, Grupa, NazivMat";
                }
                else
                {
                    // Descending variant of the Dobavljač sort.
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by Dobavljač DESC, Grupa, NazivMat";
                }
            }
            // Sort by NazivMat, with ties broken by Dobavljač and Grupa.
            if (rbPoNazivu.Checked)
            {
                if (lblSmjer.Text == "▲")
                {
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by NazivMat ASC, Dobavljač, Grupa";
                }
                else
                {
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by NazivMat DESC, Dobavljač, Grupa";
                }
            }
            // Sort by SifraMat, with ties broken by Dobavljač and Grupa.
            if (rbPoSifri.Checked)
            {
                if (lblSmjer.Text == "▲")
                {
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by SifraMat ASC, Dobavljač, Grupa";
                }
                else
                {
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by SifraMat DESC, Dobavljač, Grupa";
                }
            }
            // Sort by Grupa, then NazivMat.
            if (rbGrupa.Checked)
            {
                if (lblSmjer.Text == "▲")
                {
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by Grupa ASC, NazivMat";
                }
                else
                {
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by Grupa DESC, NazivMat";
                }
            }
            // Sort by Izdato, so under ▲ the lines with nothing issued come first. Ties are broken
            // by NazivMat.
            if (rbIzdato.Checked)
            {
                if (lblSmjer.Text == "▲")
                {
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by Izdato ASC, NazivMat";
                }
                else
                {
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() +
                    " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    "declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " select SifraMat, BarCode, NazivMat, Količina, Izdato" +
                    " from BOSkladisteS where BrojPoduzeca = @BP and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl" +
                    " and ZaSkl = @ZaSkl Order by Izdato DESC, NazivMat";
                }
            }
            // The command is bound to konl, which is opened just below only if it is not already
            // open.
            SqlCommand STP = new SqlCommand(SQL, konl);
            try
            {
                // A failed open only shows a message. The method still goes on to the Fill below.
                if (konl.State != ConnectionState.Open)
                {
                    konl.Open();
                }
            }
            catch (Exception)
            {
                MSG.ShowDialog("Greška u povezivanju na lokalni server!", ZendeRio.Properties.Resources.nobc, Color.Red,
                    ZendeRio.Properties.Resources.Error64, "Greška!");
            }
            try
            {
                SqlDataAdapter sda = new SqlDataAdapter(STP);
                // The same table object is cleared and refilled rather than replaced, which keeps
                // the reference that Zavrsi and DODAJ read. Fill appends rows, so without Clear
                // each reload would duplicate them.
                dtp.Clear();
                sda.Fill(dtp);
                bs.DataSource = dtp;
                // Turns on the grid's protected DoubleBuffered property through reflection, since
                // it cannot be set from outside. This keeps repainting and recolouring many rows
                // from flickering.
                typeof(DataGridView).InvokeMember("DoubleBuffered",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.SetProperty,
                    null, dgPrijenosnica, new object[] { true });
                dgPrijenosnica.DataSource = bs;
                // Column indexes 0 to 4 follow the SELECT list: SifraMat, BarCode, NazivMat,
                // Količina, Izdato. NazivMat fills whatever width the four fixed columns of 220,
                // 225, 100 and 100 pixels leave.
                dgPrijenosnica.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                dgPrijenosnica.Columns[0].Width = 220;
                dgPrijenosnica.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgPrijenosnica.Columns[1].Width = 225;
                dgPrijenosnica.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                dgPrijenosnica.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dgPrijenosnica.Columns[3].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgPrijenosnica.Columns[3].Width = 100;
                dgPrijenosnica.Columns[4].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgPrijenosnica.Columns[4].Width = 100;
                // Rebinding created new columns, so header sorting is switched off again. Ordering
                // stays with the query's ORDER BY.
                foreach (DataGridViewColumn col in dgPrijenosnica.Columns)
                {
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
                // Colours each line by progress: Izdato 0 red, Izdato below Količina purple,
                // otherwise dark green. With Količina 5, an Izdato of 0 is red, 3 is purple and 5
                // is dark green. dgPrijenosnica_SelectionChanged applies the same rule after each
                // selection change.
                if (dgPrijenosnica.Rows.Count > 0 && dgPrijenosnica.Rows != null)
                {
                    foreach (DataGridViewRow dgRow in dgPrijenosnica.Rows)
                    {
                        if (Convert.ToInt32(dgRow.Cells[4].Value) == 0)
                        {
                            dgRow.DefaultCellStyle.ForeColor = Color.Red;
                        }
                        else if (Convert.ToInt32(dgRow.Cells[4].Value) < Convert.ToInt32(dgRow.Cells[3].Value))
                        {
                            dgRow.DefaultCellStyle.ForeColor = Color.Purple;
                        }
                        else
                        {
                            dgRow.DefaultCellStyle.ForeColor = Color.DarkGreen;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // One catch covers the Fill, the binding and the cell formatting. The message
                // carries the exception text.
                MSG.ShowDialog("Greška Query: " + e.Message, ZendeRio.Properties.Resources.nobc, Color.Red,
                    ZendeRio.Properties.Resources.Error64, "Greška!");
            }
            // konl is closed after each reload, so the next method finds it closed and opens it
            // itself.
            try
            {
                if (konl.State == ConnectionState.Open)
                {
                    konl.Close();
                }
            }
            catch (Exception)
            {
                MSG.ShowDialog("Greška u raskidu veze sa lokalnim serverom!", ZendeRio.Properties.Resources.nobc, Color.Red,
                    ZendeRio.Properties.Resources.Error64, "Greška!");
            }
            // Focus goes back to tbBC so the next code typed goes straight into it.
            tbBC.Focus();
        }
        /// <summary>
        /// Finds the document line matching a search term and selects it in the grid without
        /// changing any quantity. It takes the first line whose SifraMat equals the term or whose
        /// BarCode contains it anywhere. The ORDER BY ranks an exact code, or a barcode holding the
        /// term as a whole space-delimited token, ahead of a mere substring hit. It is called only
        /// from btnPotraga_Click.
        /// </summary>
        private void Pretraga(string trazenipojam)
        {
            Greska = "ne";
            string Sifra = "";
            // Ranking example: ' ' + BarCode adds a leading space. For BarCode '3850001 3850002',
            // the term 3850001 matches '% 3850001 %' and ranks 0, while the term 385000 is only
            // contained and ranks 1. A line whose SifraMat equals the term also ranks 0.
            string SQL = "declare @BP int set @BP = 1 " +
                "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                " declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                " declare @SM nvarchar(MAX) set @SM = @Pojam" +
                " declare @BC nvarchar(MAX) set @BC = @Pojam" +
                " SELECT TOP(1) SifraMat" +
                " FROM            BOSkladisteS " +
                " where BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = @GK and OdSkl = @OdSkl and ZaSkl = @ZaSkl and (SifraMat = @SM or BarCode like '%' + @BC + '%') ORDER BY CASE WHEN SifraMat = @SM OR ' ' + BarCode LIKE '% ' + @BC + ' %' THEN 0 ELSE 1 END";
            SqlCommand STP = new SqlCommand(SQL, konl);
            // The term goes in as @Pojam, and both @SM and @BC are set from it. A null term
            // becomes an empty string, which in the LIKE pattern '%%' matches every non-null
            // BarCode.
            STP.Parameters.AddWithValue("@Pojam", trazenipojam ?? "");
            try
            {
                if (konl.State != ConnectionState.Open)
                {
                    konl.Open();
                }
            }
            catch (Exception)
            {
                MSG.ShowDialog("Greška pri povezivanju na lokalnu bazu!", ZendeRio.Properties.Resources.nobc, Color.Red,
                    ZendeRio.Properties.Resources.Error64, "Greška!");
                Greska = "da";
            }
            // The reader runs only if the open succeeded. No row means the term matches no line of
            // this document, and the message says so.
            if (Greska == "ne")
            using (SqlDataReader reader = STP.ExecuteReader())
            {
                if (reader.Read() && Greska == "ne")
                {
                    Sifra = reader["SifraMat"].ToString();
                }
                else
                {
                    MSG.ShowDialog("Greška, artikal ne postoji u prijemnici!", ZendeRio.Properties.Resources.nobc, Color.DarkRed,
                        ZendeRio.Properties.Resources.Stop64, "Stop!");
                }
            }
            // konl is closed whether or not a row was found.
            try
            {
                if (konl.State == ConnectionState.Open)
                {
                    konl.Close();
                }
            }
            catch (Exception)
            {
                MSG.ShowDialog("Greška pri prekidu veze s lokalnim serverom!", ZendeRio.Properties.Resources.nobc, Color.Red,
                    ZendeRio.Properties.Resources.Error64, "Greška!");
                Greska = "da";
                tbBC.Clear();
                tbBC.Focus();
            }
            // Maps the found SifraMat back to its grid row by comparing the text of column 0, then
            // selects that row and scrolls it to the top of the visible area.
            if (Sifra != "" && Greska == "ne")
            {
                int index = dgPrijenosnica.Rows.Cast<DataGridViewRow>().Where(r =>
                r.Cells[0].Value.ToString().Equals(Sifra)).First().Index;
                // Setting Selected raises SelectionChanged, which fills the detail boxes from
                // CurrentRow. Selected does not move CurrentRow, so the lines below fill the boxes
                // again from the found row.
                dgPrijenosnica.Rows[index].Selected = true;
                dgPrijenosnica.FirstDisplayedScrollingRowIndex = dgPrijenosnica.SelectedRows[0].Index;
                tbSifra.Text = dgPrijenosnica.Rows[index].Cells[0].Value.ToString();
                tbBCA.Text = dgPrijenosnica.Rows[index].Cells[1].Value.ToString();
                tbArtikal.Text = dgPrijenosnica.Rows[index].Cells[2].Value.ToString();
                // Maximum is set before Value because NumericUpDown rejects a Value above Maximum.
                // The quantity shown is Izdato capped at Količina: with Količina 4 and Izdato 6 it
                // shows 4, and with Izdato 2 it shows 2.
                nudKolicina.Maximum = int.Parse(dgPrijenosnica.Rows[index].Cells[3].Value.ToString());
                if (int.Parse(dgPrijenosnica.Rows[index].Cells[4].Value.ToString()) > nudKolicina.Maximum)
                {
                    nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString());
                }
                else
                {
                    nudKolicina.Value = decimal.Parse(dgPrijenosnica.Rows[index].Cells[4].Value.ToString());
                }
            }
        }
        /// <summary>
        /// When the form closes, by whatever route, it shows Dokumenti.skladiste again, calls its
        /// PopuniInit with 0, Opcija and SSkl, and then calls PopuniDT.
        /// </summary>
        private void Prijenosnica_FormClosed(object sender, FormClosedEventArgs e)
        {
            Dokumenti.skladiste.Show(); Dokumenti.skladiste.PopuniInit(0, Opcija, SSkl);
            Dokumenti.skladiste.PopuniDT();
        }
        /// <summary>
        /// Each sort radio button reloads on CheckedChanged. That event fires for the button being
        /// cleared as well as for the one being checked, so switching the sort key runs
        /// OsvjeziStavke from both handlers.
        /// </summary>
        private void rbPoProiz_CheckedChanged(object sender, EventArgs e)
        {
            OsvjeziStavke();
        }
        private void rbPoDobav_CheckedChanged(object sender, EventArgs e)
        {
            OsvjeziStavke();
        }
        private void rbPoNazivu_CheckedChanged(object sender, EventArgs e)
        {
            OsvjeziStavke();
        }
        private void rbPoSifri_CheckedChanged(object sender, EventArgs e)
        {
            OsvjeziStavke();
        }
        /// <summary>
        /// Shows the selected line in the detail boxes and recolours all rows. With MultiSelect off
        /// and full-row selection, SelectedRows holds zero or one row. The boxes are filled from
        /// CurrentRow.
        /// </summary>
        private void dgPrijenosnica_SelectionChanged(object sender, EventArgs e)
        {
            if (dgPrijenosnica.SelectedRows.Count == 1 && dgPrijenosnica.Rows != null)
            {
                tbSifra.Text = dgPrijenosnica.CurrentRow.Cells[0].Value.ToString();
                tbBCA.Text = dgPrijenosnica.CurrentRow.Cells[1].Value.ToString();
                tbArtikal.Text = dgPrijenosnica.CurrentRow.Cells[2].Value.ToString();
                // Same ordering and cap as in Pretraga: Maximum first, then Izdato limited to
                // Količina.
                nudKolicina.Maximum = int.Parse(dgPrijenosnica.CurrentRow.Cells[3].Value.ToString());
                if (int.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                {
                    nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString());
                }
                else
                {
                    nudKolicina.Value = decimal.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString());
                }
            }
            // The whole grid is recoloured on every selection change. This keeps the colours in
            // step with Izdato values that DODAJ writes into dtp once the selection moves.
            if (dgPrijenosnica.Rows.Count > 0 && dgPrijenosnica.Rows != null)
            {
                foreach (DataGridViewRow dgRow in dgPrijenosnica.Rows)
                {
                    if (Convert.ToInt32(dgRow.Cells[4].Value) == 0)
                    {
                        dgRow.DefaultCellStyle.ForeColor = Color.Red;
                    }
                    else if (Convert.ToInt32(dgRow.Cells[4].Value) < Convert.ToInt32(dgRow.Cells[3].Value))
                    {
                        dgRow.DefaultCellStyle.ForeColor = Color.Purple;
                    }
                    else
                    {
                        dgRow.DefaultCellStyle.ForeColor = Color.DarkGreen;
                    }
                }
            }
            // Whatever was clicked, focus returns to the entry box.
            tbBC.Focus();
        }
        /// <summary>
        /// Enters edit mode for the selected line. Only gbEdit stays usable, while the grid, the
        /// entry group and the finish button are disabled, so the line cannot change during the
        /// edit. Edit mode ends in btnSpremi_Click, in btnOtkazi_Click, or on Escape in one of the
        /// three edit controls.
        /// </summary>
        private void btnIzmijeni_Click(object sender, EventArgs e)
        {
            if (dgPrijenosnica.SelectedRows.Count == 1 && dgPrijenosnica.Rows != null)
            {
                gbEdit.Enabled = true;
                dgPrijenosnica.Enabled = false;
                gbUnos.Enabled = false;
                btnZavrsi.Enabled = false;
                nudKolicina.Focus();
                // Selecting the whole text lets a typed number replace the current quantity
                // instead of being appended to it.
                nudKolicina.Select(0, nudKolicina.Text.Length);
            }
            else
            {
                tbBC.Focus();
            }
        }
        /// <summary>
        /// Leaves edit mode without saving. It resets nudKolicina to the current row's Izdato,
        /// capped at Maximum, which drops whatever was typed.
        /// </summary>
        private void btnOtkazi_Click(object sender, EventArgs e)
        {
            dgPrijenosnica.Update();
            dgPrijenosnica.Refresh();
            gbUnos.Enabled = true;
            btnZavrsi.Enabled = true;
            gbEdit.Enabled = false;
            dgPrijenosnica.Enabled = true;
            if (int.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
            {
                nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString());
            }
            else
            {
                nudKolicina.Value = decimal.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString());
            }
            tbBC.Focus();
        }
        /// <summary>
        /// Clicking the grid only selects a row. Focus is handed straight back to tbBC so the next
        /// entry still reaches tbBC_KeyDown.
        /// </summary>
        private void dgPrijenosnica_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            tbBC.Focus();
        }
        /// <summary>
        /// A double-click likewise only returns focus to the entry box.
        /// </summary>
        private void dgPrijenosnica_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            tbBC.Focus();
        }
        /// <summary>
        /// Finishing needs a deliberate action. Pressing the button resets the count and starts the
        /// one-second timer, and holding it for four ticks calls Zavrsi.
        /// </summary>
        private void btnZavrsi_MouseDown(object sender, MouseEventArgs e)
        {
            Vrijeme = 0;
            tmrZavrsi.Start();
        }
        /// <summary>
        /// Releasing stops the count. A right-button release finishes at once; any other release
        /// before four seconds only returns focus to tbBC.
        /// </summary>
        private void btnZavrsi_MouseUp(object sender, MouseEventArgs e)
        {
            tmrZavrsi.Stop();
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                Zavrsi();
            }
            else
            {
                tbBC.Focus();
            }
        }
        /// <summary>
        /// Each tick adds the 1000 ms interval. After the fourth tick Vrijeme is 4000. The timer is
        /// stopped first so it cannot tick again while Zavrsi's dialogs are open, and then Zavrsi
        /// runs.
        /// </summary>
        private void tmrZavrsi_Tick(object sender, EventArgs e)
        {
            Vrijeme += 1000;
            if (Vrijeme == 4000)
            {
                tmrZavrsi.Stop(); Zavrsi();
            }
        }
        /// <summary>
        /// Checks that the document can be closed and, after the operator confirms, starts
        /// bgwZavrsi. It first pings Prijava.RServer and stops with a warning unless a successful
        /// reply comes back. It then compares the totals of dtp, not of the database, and either
        /// refuses, asks for a full close, or asks for a close with a shortage.
        /// </summary>
        private void Zavrsi()
        {
            PingReply pingReply = null;
            using (Ping ping = new Ping())
            {
                try { pingReply = ping.Send(Prijava.RServer); }
                catch (Exception) { } // bez mreže se ime ne razrješava: nije povezan
            }
            // A timeout or any other non-success status is treated the same as no reply at all.
            if (pingReply != null && pingReply.Status == IPStatus.Success)
            {
                int Kolicina, Izdato;
                // Greska is reset only on the reachable path, before the worker that reads it is
                // started.
                Greska = "ne";
                Kolicina = 0; Izdato = 0;
                // Compute sums each column over all rows of dtp. An empty table leaves both totals
                // at 0, which the Izdato test below turns into a refusal.
                if (dtp != null && dtp.Rows.Count > 0)
                {
                    Kolicina = Convert.ToInt32(dtp.Compute("SUM(Količina)", string.Empty));
                    Izdato = Convert.ToInt32(dtp.Compute("SUM(Izdato)", string.Empty));
                }
                // Example: Količina totals 20 and Izdato totals 17 give Razlika 3, a shortfall of
                // three pieces. Totals of 20 and 20 give 0, a complete issue. A negative value
                // means more was recorded as issued than ordered.
                int Razlika = Kolicina - Izdato;
                if (Izdato == 0)
                {
                    MSG.ShowDialog("Niste izdali niti jedan artikal!", ZendeRio.Properties.Resources.nobc, Color.DarkRed,
                        ZendeRio.Properties.Resources.Stop64, "Stop!");
                    tbBC.Focus();
                }
                else
                {
                    if (Razlika == 0)
                    {
                        // The document number in the question is built as OdSkl-BI/year-ZaSkl.
                        // Only a result of 1 from Prompt goes on to close the document.
                        if (Prompt.ShowDialog("Želite li završiti izdavanje dokumenta broj: " + OdSkl.ToString() +
                            "-" + BI.ToString() + "/" +
                            DateTime.Now.Year.ToString() + "-" + ZaSkl.ToString() + "?", "Da, želim.",
                            "Ne, ne želim.") == 1)
                        {
                            // Razlike records that no shortage was accepted, so the final message
                            // can report it. Disabling every direct child of the form blocks input
                            // while the worker runs. bgwZavrsi_RunWorkerCompleted re-enables
                            // controls on failure and closes the form on success.
                            Razlike = "nema";
                            foreach (Control c in this.Controls)
                                c.Enabled = false;
                            // DoWork and Prebaci run on a worker thread and show MSG dialogs from
                            // there. This static switch turns off WinForms' cross-thread access
                            // check for the whole application before the worker starts.
                            Control.CheckForIllegalCrossThreadCalls = false;
                            bgwZavrsi.RunWorkerAsync();
                        }
                        else
                        {
                            tbBC.Focus();
                        }
                    }
                    else if (Razlika < 0)
                    {
                        // A negative Razlika cannot be closed. A quantity must first be lowered in
                        // edit mode.
                        MSG.ShowDialog("Desilo se nemoguće, izdato je više robe nego je traženo!"
                            + Environment.NewLine + "Ispravite i pokušajte opet!", ZendeRio.Properties.Resources.nobc, Color.DarkRed,
                            ZendeRio.Properties.Resources.Stop64, "Stop!");
                        tbBC.Focus();
                    }
                    else if (Razlika > 0)
                    {
                        // The shortage count shown is Razlika, for example 3 when 17 of 20 pieces
                        // were issued.
                        if (Prompt.ShowDialog("Dokument koji pokušavate zaključiti nije u potpunosti završen!" +
                            Environment.NewLine + "Isti se razlikuje u: " + Razlika.ToString() +
                            " komada." + Environment.NewLine + "Želite li završiti izdavanje dokumenta broj: " + OdSkl.ToString() +
                            "-" + BI.ToString() + "/" +
                            DateTime.Now.Year.ToString() + "-" + ZaSkl.ToString() + "?", "Da, želim.", "Ne, ne želim.") == 1)
                        {
                            // Marks that the document is being closed with a shortage. The lock
                            // and worker start are the same as in the full-issue branch.
                            Razlike = "ima";
                            foreach (Control c in this.Controls)
                                c.Enabled = false;
                            Control.CheckForIllegalCrossThreadCalls = false;
                            bgwZavrsi.RunWorkerAsync();
                        }
                        else
                        {
                            tbBC.Focus();
                        }
                    }
                }
            }
            else
            {
                // Greska is set so the failed attempt is visible to any later check of the flag.
                Greska = "da";
                MSG.ShowDialog("Niste povezani sa glavnim serverom!" + Environment.NewLine +
                    "Povežite se pa pokušajte opet!", ZendeRio.Properties.Resources.nobc, Color.Orange,
                    ZendeRio.Properties.Resources.Warning64, "Upozorenje!");
                tbBC.Focus();
            }
        }
        /// <summary>
        /// Clicking the sort button that is already checked flips the arrow in lblSmjer between ▲
        /// and ▼. MouseDown runs before the click changes Checked, so clicking an unchecked button
        /// leaves the direction alone and only switches the key. The text change raises
        /// lblSmjer_TextChanged, which reloads.
        /// </summary>
        private void rbIzdato_MouseDown(object sender, MouseEventArgs e)
        {
            if (rbIzdato.Checked == true)
            {
                if (lblSmjer.Text == "▲")
                {
                    lblSmjer.Text = "▼";
                }
                else
                {
                    lblSmjer.Text = "▲";
                }
            }
        }
        /// <summary>
        /// Same direction toggle as rbIzdato_MouseDown, for the Grupa key.
        /// </summary>
        private void rbGrupa_MouseDown(object sender, MouseEventArgs e)
        {
            if (rbGrupa.Checked == true)
            {
                if (lblSmjer.Text == "▲")
                {
                    lblSmjer.Text = "▼";
                }
                else
                {
                    lblSmjer.Text = "▲";
                }
            }
        }
        /// <summary>
        /// Same direction toggle, for the Proizvođač key.
        /// </summary>
        private void rbPoProiz_MouseDown(object sender, MouseEventArgs e)
        {
            if (rbPoProiz.Checked == true)
            {
                if (lblSmjer.Text == "▲")
                {
                    lblSmjer.Text = "▼";
                }
                else
                {
                    lblSmjer.Text = "▲";
                }
            }
        }
        /// <summary>
        /// Same direction toggle, for the NazivMat key.
        /// </summary>
        private void rbPoNazivu_MouseDown(object sender, MouseEventArgs e)
        {
            if (rbPoNazivu.Checked == true)
            {
                if (lblSmjer.Text == "▲")
                {
                    lblSmjer.Text = "▼";
                }
                else
                {
                    lblSmjer.Text = "▲";
                }
            }
        }
        /// <summary>
        /// Same direction toggle, for the SifraMat key.
        /// </summary>
        private void rbPoSifri_MouseDown(object sender, MouseEventArgs e)
        {
            if (rbPoSifri.Checked == true)
            {
                if (lblSmjer.Text == "▲")
                {
                    lblSmjer.Text = "▼";
                }
                else
                {
                    lblSmjer.Text = "▲";
                }
            }
        }
        /// <summary>
        /// Same direction toggle, for the Dobavljač key.
        /// </summary>
        private void rbPoDobav_MouseDown(object sender, MouseEventArgs e)
        {
            if (rbPoDobav.Checked == true)
            {
                if (lblSmjer.Text == "▲")
                {
                    lblSmjer.Text = "▼";
                }
                else
                {
                    lblSmjer.Text = "▲";
                }
            }
        }
        /// <summary>
        /// Switching to or from the Grupa key reloads with that ORDER BY.
        /// </summary>
        private void rbGrupa_CheckedChanged(object sender, EventArgs e)
        {
            OsvjeziStavke();
        }
        /// <summary>
        /// Switching to or from the Izdato key reloads with that ORDER BY.
        /// </summary>
        private void rbIzdato_CheckedChanged(object sender, EventArgs e)
        {
            OsvjeziStavke();
        }
        /// <summary>
        /// Every arrow flip reloads the grid with the reversed ORDER BY. OsvjeziStavke compares the
        /// text with ▲ exactly, so any other text counts as descending.
        /// </summary>
        private void lblSmjer_TextChanged(object sender, EventArgs e)
        {
            OsvjeziStavke();
        }
        /// <summary>
        /// Writes an issued quantity for one line to the local table and mirrors it into dtp. With
        /// opc "dodaj" it adds dod to Izdato; with "izmijeni" it sets Izdato to dod. Sif, kol and
        /// izd are the line's SifraMat, Količina and Izdato as the caller just read them.
        /// Afterwards it reselects the line and sums dtp, and when nothing is left to issue it
        /// plays a sound and offers to close through Zavrsi.
        /// </summary>
        private void DODAJ(string Sif, int kol, int izd, int dod, string opc)
        {
            if (Greska == "ne")
            {
                // Any other opc leaves the text empty, so ExecuteNonQuery fails into its catch.
                string SQL = "";
                // Increment form: with izd 3 and dod 1 the row ends at Izdato 4. VI is stamped
                // with the current local time, written into the text as a literal with
                // milliseconds.
                if (opc == "dodaj")
                {
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    " declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " declare @KOL int set @KOL = " + dod.ToString() +
                    " declare @SM nvarchar(MAX) set @SM = @Sifra" +
                    " declare @VI datetime set @VI = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' " +
                    "update BOSkladisteS set Izdato = Izdato + @KOL, VI = @VI, Operater = @Operater" +
                    " where BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = " + DateTime.Now.Year.ToString() +
                    " and OdSkl = @OdSkl and ZaSkl = @ZaSkl and SifraMat = @SM";
                }
                else if (opc == "izmijeni")
                {
                    // Absolute form used by edit mode: Izdato becomes exactly dod, whatever it was
                    // before.
                    SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    " declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " declare @KOL int set @KOL = " + dod.ToString() + " declare @SM nvarchar(MAX) set @SM = @Sifra" +
                    " declare @VI datetime set @VI = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' " +
                    "update BOSkladisteS set Izdato = @KOL, VI = @VI, Operater = @Operater" +
                    " where BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = " + DateTime.Now.Year.ToString() +
                    " and OdSkl = @OdSkl and ZaSkl = @ZaSkl and SifraMat = @SM";
                }

                SqlCommand STP = new SqlCommand(SQL, konl);
                // SifraMat and the operator name go in as parameters. The numeric keys and dod are
                // pasted into the text as digits.
                STP.Parameters.AddWithValue("@Sifra", Sif ?? "");
                STP.Parameters.AddWithValue("@Operater", Operater ?? "");
                try
                {
                    if (konl.State != ConnectionState.Open)
                    {
                        konl.Open();
                    }
                }
                catch (Exception)
                {
                    MSG.ShowDialog("Greška pri povezivanju na lokalnu bazu!", ZendeRio.Properties.Resources.nobc, Color.Red,
                        ZendeRio.Properties.Resources.Error64, "Greška!");
                    Greska = "da";
                    tbBC.Clear(); tbBC.Focus();
                }
                // The update runs only if konl opened. A failure here skips the dtp mirror and the
                // reselection, but not the completion check below.
                if (Greska == "ne")
                {
                    try
                    {
                        STP.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        MSG.ShowDialog("Greška pri izvršavanju SQL komande!", ZendeRio.Properties.Resources.nobc, Color.Red,
                            ZendeRio.Properties.Resources.Error64, "Greška!");
                        Greska = "da";
                    }
                    if (Greska == "ne")
                    {
                        try
                        {
                            // Mirrors the update into dtp instead of reloading, so sort order and
                            // scroll position stay where they are. Rows are matched on SifraMat
                            // and on Količina compared as text with kol. For "dodaj" the new value
                            // is izd + dod; for "izmijeni" it is dod.
                            foreach (System.Data.DataRow row in dtp.Rows)
                            {
                                if (row["SifraMat"].ToString() == Sif && row["Količina"].ToString() == kol.ToString() && opc == "dodaj")
                                {
                                    row["Izdato"] = izd + dod;
                                }
                                else if (row["SifraMat"].ToString() == Sif && row["Količina"].ToString() == kol.ToString() && opc == "izmijeni")
                                {
                                    row["Izdato"] = dod;
                                }
                            }
                        }
                        catch
                        {
                            MSG.ShowDialog("Greška pri ažuriranju DataTable!", ZendeRio.Properties.Resources.nobc, Color.Red,
                                ZendeRio.Properties.Resources.Error64, "Greška!");
                            Greska = "da";
                        }
                        // Finds the line again by its column 0 text, selects and scrolls to it,
                        // and refreshes the detail boxes with the same Maximum-then-capped-Value
                        // rule as Pretraga.
                        int index = dgPrijenosnica.Rows.Cast<DataGridViewRow>().Where(r =>
                        r.Cells[0].Value.ToString().Equals(Sif)).First().Index;
                        dgPrijenosnica.Rows[index].Selected = true;
                        dgPrijenosnica.FirstDisplayedScrollingRowIndex = dgPrijenosnica.SelectedRows[0].Index;
                        tbSifra.Text = dgPrijenosnica.Rows[index].Cells[0].Value.ToString();
                        tbBCA.Text = dgPrijenosnica.Rows[index].Cells[1].Value.ToString();
                        tbArtikal.Text = dgPrijenosnica.Rows[index].Cells[2].Value.ToString();
                        nudKolicina.Maximum = int.Parse(dgPrijenosnica.Rows[index].Cells[3].Value.ToString());
                        if (int.Parse(dgPrijenosnica.Rows[index].Cells[4].Value.ToString()) > nudKolicina.Maximum)
                        {
                            nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString());
                        }
                        else
                        {
                            nudKolicina.Value = decimal.Parse(dgPrijenosnica.Rows[index].Cells[4].Value.ToString());
                        }
                    }
                }
                try
                {
                    if (konl.State == ConnectionState.Open)
                    {
                        konl.Close();
                    }
                }
                catch (Exception)
                {
                    MSG.ShowDialog("Greška pri prekidu veze s lokalnim serverom!", ZendeRio.Properties.Resources.nobc, Color.Red,
                        ZendeRio.Properties.Resources.Error64, "Greška!");
                    Greska = "da";
                    tbBC.Clear(); tbBC.Focus();
                }
            }
            // The completion check runs whether or not the write succeeded, and it uses the totals
            // of dtp.
            int Kolicina, Izdato;
            Kolicina = 0; Izdato = 0;
            if (dtp != null && dtp.Rows.Count > 0)
            {
                Kolicina = Convert.ToInt32(dtp.Compute("SUM(Količina)", string.Empty));
                Izdato = Convert.ToInt32(dtp.Compute("SUM(Izdato)", string.Empty));
            }
            int Razlika = Kolicina - Izdato;
            // Razlika 0 means every ordered piece is now issued, for example 20 of 20.
            if (Razlika == 0)
            {
                try
                {
                    // Detaches Prijenosnica_Deactivate while the sound plays and the prompt is
                    // open, so the prompt taking focus does not turn the form red or start the
                    // beep. Each branch below attaches it again.
                    Deactivate -= Prijenosnica_Deactivate;
                    // The sound is started on its own thread so the prompt can open while it
                    // plays.
                    Thread thread = new Thread(() => Svirac.startaj(ZendeRio.Properties.Resources.tada));
                    thread.Start();
                }
                catch
                {
                    MSG.ShowDialog("Greška, ne mogu naći audio datoteku za završetak!", ZendeRio.Properties.Resources.nobc, Color.Red,
                        ZendeRio.Properties.Resources.Error64, "Greška!");
                    Deactivate += Prijenosnica_Deactivate;
                    tbBC.Clear();
                    tbBC.Focus();
                }
                if (Prompt.ShowDialog("Svi artikli sa dokumenta su izdati!" + Environment.NewLine + "Želite li završiti izdavanje dokumenta broj: " + OdSkl.ToString() + "-" +
                    BI.ToString() + "/" + DateTime.Now.Year.ToString() + "-" + ZaSkl.ToString() + "?", "Da, želim.",
                    "Ne, ne želim.") == 1)
                {
                    Deactivate += Prijenosnica_Deactivate;
                    // Accepting goes through the same checks as the finish button, including the
                    // ping of the remote server.
                    Zavrsi();
                }
                else
                {
                    Deactivate += Prijenosnica_Deactivate;
                    tbBC.Focus();
                }
            }
            // The entry box is cleared on every path so the next code starts empty.
            tbBC.Clear(); tbBC.Focus();
        }
        /// <summary>
        /// Handles one code typed into tbBC and confirmed with Enter. It looks up the line, and if
        /// that line still has pieces left, it issues one more through DODAJ. Blank or
        /// whitespace-only text is ignored. Keys.Enter and Keys.Return are the same value, so both
        /// halves of the test are one condition.
        /// </summary>
        private void tbBC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && tbBC.Text.Trim() != "" || e.KeyCode == Keys.Return && tbBC.Text.Trim() != "")
            {
                Greska = "ne";
                string Sifra = ""; int Kolicina, IZD; Kolicina = 0; IZD = 0;
                // Matches an exact SifraMat, or a BarCode containing the term followed by a space.
                // OR binds more loosely than AND, which is why the full key is repeated on both
                // sides. The ORDER BY puts an exact code or a whole barcode token first; for
                // BarCode '3850001 3850002', the term 3850001 ranks 0.
                string SQL = "declare @BP int set @BP = 1 " +
                    "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                    " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                    " declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                    " declare @SM nvarchar(MAX) set @SM = @Pojam" +
                    " declare @BC nvarchar(MAX) set @BC = @Pojam" +
                    " SELECT TOP(1) SifraMat, Količina, Izdato" +
                    " FROM BOSkladisteS " +
                    " where BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = @GK and OdSkl = @OdSkl and ZaSkl = @ZaSkl and SifraMat = @SM or BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = @GK and OdSkl = @OdSkl and ZaSkl = @ZaSkl and BarCode like '%' + @BC + ' %' ORDER BY CASE WHEN SifraMat = @SM OR ' ' + BarCode LIKE '% ' + @BC + ' %' THEN 0 ELSE 1 END";
                SqlCommand STP = new SqlCommand(SQL, konl);
                STP.Parameters.AddWithValue("@Pojam", tbBC.Text.Trim());
                try
                {
                    if (konl.State != ConnectionState.Open)
                    {
                        konl.Open();
                    }
                }
                catch (Exception)
                {
                    MSG.ShowDialog("Greška pri povezivanju na lokalnu bazu!", ZendeRio.Properties.Resources.nobc, Color.Red,
                        ZendeRio.Properties.Resources.Error64, "Greška!");
                    Greska = "da";
                }
                if (Greska == "ne")
                using (SqlDataReader reader = STP.ExecuteReader())
                {
                    if (reader.Read() && Greska == "ne")
                    {
                        Sifra = reader["SifraMat"].ToString();
                        // The casts require Količina and Izdato to come back as int.
                        Kolicina = (int)reader["Količina"];
                        IZD = (int)reader["Izdato"];
                    }
                    else
                    {
                        MSG.ShowDialog("Greška, ili artikal ne postoji na računu pa ga vratite, ili artikal/BarCode nije ulistan u bazu pa molim javite komercijalisti!", ZendeRio.Properties.Resources.nobc, Color.DarkRed,
                            ZendeRio.Properties.Resources.Stop64, "Stop!");
                        tbBC.Clear();
                        tbBC.Focus();
                    }
                }
                try
                {
                    if (konl.State == ConnectionState.Open)
                    {
                        konl.Close();
                    }
                }
                catch (Exception)
                {
                    MSG.ShowDialog("Greška pri prekidu veze s lokalnim serverom!", ZendeRio.Properties.Resources.nobc, Color.Red,
                        ZendeRio.Properties.Resources.Error64, "Greška!");
                    Greska = "da";
                    tbBC.Clear(); tbBC.Focus();
                }
                if (Sifra != "" && Greska == "ne")
                {
                    // One more piece is allowed only while Izdato is below Količina. With Količina
                    // 5 and Izdato 4, the tests give 1 > 0 and 0 >= 0, so one piece is added. With
                    // Izdato 5 the line is full and the operator is told to return the item to the
                    // shelf.
                    if (Kolicina - IZD > 0 && Kolicina - (IZD + 1) >= 0)
                    {
                        // Each accepted entry counts exactly one piece.
                        DODAJ(Sifra, Kolicina, IZD, 1, "dodaj");
                    }
                    else
                    {
                        MSG.ShowDialog("Pokušavate izdati više artikala nego je na računu!" +
                            Environment.NewLine + "Vratite višak na policu!",
                            ZendeRio.Properties.Resources.nobc, Color.DarkRed,
                            ZendeRio.Properties.Resources.Stop64, "Stop!");
                        tbBC.Clear();
                        tbBC.Focus();
                    }
                }
            }
        }
        /// <summary>
        /// Saves the quantity typed in edit mode as the line's new absolute Izdato. It reads the
        /// line again by the code in tbSifra and checks the typed value against Količina and
        /// nudKolicina.Maximum. It then calls DODAJ with "izmijeni", or on refusal restores
        /// nudKolicina from the current grid row. Edit mode is left at the end whatever the
        /// outcome.
        /// </summary>
        private void btnSpremi_Click(object sender, EventArgs e)
        {
            Greska = "ne";
            string Sifra = ""; int Kolicina, Izdato; Kolicina = 0; Izdato = 0;
            string SQL = "declare @BP int set @BP = 1 " +
                "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " declare @ZaSkl int set @ZaSkl = " + ZaSkl + "" +
                " declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                " declare @Broj int set @Broj = " + Broj.ToString() + " declare @BI int set @BI = " + BI.ToString() +
                " declare @SM nvarchar(MAX) set @SM = @Pojam" +
                " SELECT TOP(1) SifraMat, Količina, Izdato" +
                " FROM BOSkladisteS " +
                " where BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = @GK and OdSkl = @OdSkl and ZaSkl = @ZaSkl and SifraMat = @SM";
            SqlCommand STP = new SqlCommand(SQL, konl);
            // tbSifra holds the SifraMat of the line being edited, as filled by SelectionChanged,
            // Pretraga or DODAJ.
            STP.Parameters.AddWithValue("@Pojam", tbSifra.Text.Trim());
            try
            {
                if (konl.State != ConnectionState.Open)
                {
                    konl.Open();
                }
            }
            catch (Exception)
            {
                MSG.ShowDialog("Greška pri povezivanju na lokalnu bazu!", ZendeRio.Properties.Resources.nobc, Color.Red,
                    ZendeRio.Properties.Resources.Error64, "Greška!");
                Greska = "da";
                // On a failed open the form leaves edit mode at once. The same steps repeat at the
                // end of the method.
                dgPrijenosnica.Update();
                dgPrijenosnica.Refresh();
                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgPrijenosnica.Enabled = true;
                tbBC.Clear();
                tbBC.Focus();
            }
            if (Greska == "ne")
            using (SqlDataReader reader = STP.ExecuteReader())
            {
                if (reader.Read() && Greska == "ne")
                {
                    Sifra = reader["SifraMat"].ToString();
                    Kolicina = (int)reader["Količina"];
                    Izdato = (int)reader["Izdato"];
                }
                else
                {
                    MSG.ShowDialog("Greška, ili artikal ne postoji na računu pa ga vratite," + Environment.NewLine +
                        "ili artikal/BarCode nije ulistan u bazu pa molim javite komercijalisti!", ZendeRio.Properties.Resources.nobc, Color.Orange,
                        ZendeRio.Properties.Resources.Warning64, "Upozorenje!");
                }
            }
            try
            {
                if (konl.State == ConnectionState.Open)
                {
                    konl.Close();
                }
            }
            catch (Exception)
            {
                MSG.ShowDialog("Greška pri prekidu veze s lokalnim serverom!", ZendeRio.Properties.Resources.nobc, Color.Red,
                    ZendeRio.Properties.Resources.Error64, "Greška!");
                Greska = "da";
                dgPrijenosnica.Update();
                dgPrijenosnica.Refresh();
                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgPrijenosnica.Enabled = true;
                tbBC.Clear(); tbBC.Focus();
            }
            if (Sifra != "" && Greska == "ne")
            {
                // The typed value must not exceed the Količina just read. With Količina 10, a
                // value of 12 gives -2 and is refused, while 7 passes. The second test compares it
                // with Maximum, which was set from the grid's Količina.
                if (Kolicina - int.Parse(nudKolicina.Value.ToString()) >= 0)
                {
                    if (int.Parse(nudKolicina.Value.ToString()) <= int.Parse(nudKolicina.Maximum.ToString()))
                    {
                        DODAJ(Sifra, Kolicina, Izdato, int.Parse(nudKolicina.Value.ToString()), "izmijeni");
                    }
                    else
                    {
                        MSG.ShowDialog("Pokušavate izdati više artikala nego je na računu!" +
                        Environment.NewLine + "Vratite višak na policu!",
                        ZendeRio.Properties.Resources.nobc, Color.DarkRed,
                        ZendeRio.Properties.Resources.Stop64, "Stop!");
                        if (int.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                        {
                            nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString());
                        }
                        else
                        {
                            nudKolicina.Value = decimal.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString());
                        }
                    }
                }
                else
                {
                    MSG.ShowDialog("Pokušavate izdati više artikala nego je na računu!" +
                        Environment.NewLine + "Vratite višak na policu!",
                        ZendeRio.Properties.Resources.nobc, Color.DarkRed,
                        ZendeRio.Properties.Resources.Stop64, "Stop!");
                    if (int.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                    {
                        nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString());
                    }
                    else
                    {
                        nudKolicina.Value = decimal.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString());
                    }
                }
            }
            // Edit mode always ends here. Entry and the grid come back, gbEdit is disabled, and
            // focus returns to tbBC.
            dgPrijenosnica.Update();
            dgPrijenosnica.Refresh();
            gbUnos.Enabled = true;
            btnZavrsi.Enabled = true;
            gbEdit.Enabled = false;
            dgPrijenosnica.Enabled = true;
            tbBC.Clear(); tbBC.Focus();
        }
        /// <summary>
        /// Enter, Return or Tab moves focus to btnSpremi instead of saving, so the save itself
        /// needs the button. KeyData is compared for Tab, so only Tab without modifiers counts.
        /// Escape leaves edit mode the same way as btnOtkazi does, resetting the quantity from the
        /// current row.
        /// </summary>
        private void nudKolicina_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Enter || e.KeyData == Keys.Tab)
            {
                btnSpremi.Focus();
            }
            if (e.KeyCode == Keys.Escape)
            {
                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgPrijenosnica.Enabled = true;
                if (int.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                {
                    nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString());
                }
                else
                {
                    nudKolicina.Value = decimal.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString());
                }
                tbBC.Clear();
                tbBC.Focus();
            }
        }
        /// <summary>
        /// Escape on the save button leaves edit mode in the same way as Escape in nudKolicina.
        /// </summary>
        private void btnSpremi_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgPrijenosnica.Enabled = true;
                if (int.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                {
                    nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString());
                }
                else
                {
                    nudKolicina.Value = decimal.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString());
                }
                tbBC.Clear();
                tbBC.Focus();
            }
        }
        /// <summary>
        /// Escape on the cancel button does the same as a click on it, and also clears tbBC.
        /// </summary>
        private void btnOtkazi_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgPrijenosnica.Enabled = true;
                if (int.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                {
                    nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString());
                }
                else
                {
                    nudKolicina.Value = decimal.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString());
                }
                tbBC.Clear();
                tbBC.Focus();
            }
        }
        /// <summary>
        /// If the box was emptied, it is refilled with the current row's Izdato when focus leaves
        /// it.
        /// </summary>
        private void nudKolicina_Leave(object sender, EventArgs e)
        {
            if (nudKolicina.Text.Trim() == "")
            {
                nudKolicina.Text = int.Parse(dgPrijenosnica.CurrentRow.Cells[4].Value.ToString()).ToString();
            }
        }
        /// <summary>
        /// A plain click only returns focus. Finishing is handled by the MouseDown/MouseUp pair and
        /// the timer.
        /// </summary>
        private void btnZavrsi_Click(object sender, EventArgs e)
        {
            tbBC.Focus();
        }
        /// <summary>
        /// Restores the normal background when the form becomes active again, undoing the red set
        /// in Prijenosnica_Deactivate.
        /// </summary>
        private void Prijenosnica_Activated(object sender, EventArgs e)
        {
            this.BackColor = SystemColors.Control;
        }
        /// <summary>
        /// Turns the form red and plays a beep on a separate thread whenever the form loses
        /// activation, a visible and audible sign that keyboard input no longer reaches it. DODAJ
        /// and btnPotraga_Click detach this handler around their own dialogs so those dialogs do
        /// not trigger it.
        /// </summary>
        private void Prijenosnica_Deactivate(object sender, EventArgs e)
        {
            this.BackColor = Color.Red;
            try
            {
                Thread thread = new Thread(() => Svirac.startaj(ZendeRio.Properties.Resources.beep));
                thread.Start();
            }
            catch
            {
                MSG.ShowDialog("Greška, ne mogu naći audio datoteku za focus!", ZendeRio.Properties.Resources.nobc, Color.Red,
                ZendeRio.Properties.Resources.Error64, "Greška!");
                tbBC.Clear(); tbBC.Focus();
            }
        }
        /// <summary>
        /// Only digits and control characters such as Backspace reach the box. Any other key, '.'
        /// and ',' included, is marked handled and dropped.
        /// </summary>
        private void nudKolicina_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                if (e.KeyChar != '.' || e.KeyChar != ',')
                {
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// A mouse press anywhere on the grid sends focus back to tbBC.
        /// </summary>
        private void dgPrijenosnica_MouseDown(object sender, MouseEventArgs e)
        {
            tbBC.Focus();
        }
        /// <summary>
        /// Copies the issued lines of the document from the local table into the remote detail
        /// table chosen by Opcija, replacing what that table held for the document. It reads local
        /// lines with Izdato above 0, renaming columns to the target's names, so Izdato becomes
        /// Količina. It deletes the existing remote lines and then bulk-copies the rows read, with
        /// delete and copy in one remote transaction. bgwZavrsi_DoWork calls it with company 1, BI,
        /// the current year, OdSkl, ZaSkl and Broj.
        /// </summary>
        private void Prebaci(int BPr, int BInt, int GKnj, int BSkl, int ZSkl, int BRdok)
        {
            Greska = "ne";
            string SqlSC = "";
            string SqlDB = "";
            SqlCommand sqlCommand;
            SqlCommand sqlCommandd;
            string Tabela = "";
            // Each case gives a local SELECT, a remote DELETE and the target table name. The
            // SELECT's column aliases must match the target's column names exactly, because the
            // bulk copy maps columns by name. Opcija 2 is the only case that filters both sides by
            // the date @DT, so only that day's lines are replaced.
            switch (Opcija)
            {
                case 1:
                    SqlSC = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + BSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + GKnj.ToString() + " " + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BInt.ToString() + " " + Environment.NewLine +
                        "DECLARE @Broj int SET @Broj = " + BRdok.ToString() + " " + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "SELECT        BrojPoduzeca, BrojInt AS BrojOtprem, GodinaKnj, OdSkl AS BrojSklad, SifraMat, Izdato AS Količina, JedCijena, Rabat, " +
                        "StopaPP, TBroj AS T_BROJ, TBrojUsl AS T_Usluge, Cijena, Proknjizen, Storniran, Operater, ObračunatiPorez, IspisOpisaArtikla, StopaPU, NabCijena," +
                        " MT, Oznaka1, Rok_Ozn2, Rabat2, " +
                        "Duzina, Precnik, OpisStavke" + Environment.NewLine +
                        "FROM            BOSkladisteS " + Environment.NewLine +
                        "WHERE(BrojPoduzeca = @BP) AND(BrojInt = @BI) AND(Broj = @Broj) AND(GodinaKnj = @GK) AND(OdSkl = @OdSkl) AND(ZaSkl = @ZaSkl) AND(Izdato > 0)" +
                        Environment.NewLine +
                        "ORDER BY RB";
                    // Removes every remote line of this document before the copy, so a repeated
                    // close replaces the lines rather than adding them twice.
                    SqlDB = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + BSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + GKnj.ToString() + " " + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BInt.ToString() + " " + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DELETE FROM MOTPREMS WHERE BrojPoduzeca = @BP AND BrojOtprem = @BI AND GodinaKnj = @GK AND BrojSklad = @OdSkl";
                    Tabela = "dbo.MOTPREMS";
                    break;
                case 2:
                    SqlSC = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + BSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + GKnj.ToString() + " " + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BInt.ToString() + " " + Environment.NewLine +
                        "DECLARE @Broj int SET @Broj = " + BRdok.ToString() + " " + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "SELECT        BrojPoduzeca, BrojInt AS BrojOtprem, GodinaKnj, OdSkl AS BrojSklad, SifraMat, Izdato AS Količina, JedCijena, Rabat, StopaPP, TBroj, TBrojUsl, Cijena, Proknjizen, Storniran, Operater," +
                        " ObračunatiPorez, RB AS RedniBroj, DatumOtprem, Porez, PorezNaPotr, IzMM, NabCijena, RUC, Napomena, Rabat2" + Environment.NewLine +
                        "FROM BOSkladisteS" + Environment.NewLine +
                        "WHERE(BrojPoduzeca = @BP) AND(BrojInt = @BI) AND(Broj = @Broj) AND(GodinaKnj = @GK) AND(OdSkl = @OdSkl) AND(ZaSkl = @ZaSkl) AND(Izdato > 0) AND(DatumOtprem = @DT)" + Environment.NewLine +
                        "ORDER BY RB";
                    SqlDB = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + BSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + GKnj.ToString() + " " + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BInt.ToString() + " " + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DELETE FROM ROTPREMS WHERE BrojPoduzeca = @BP AND BrojOtprem = @BI AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND DatumOtprem = @DT";
                    Tabela = "dbo.ROTPREMS";
                    break;
                case 3:
                    SqlSC = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + BSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + GKnj.ToString() + " " + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BInt.ToString() + " " + Environment.NewLine +
                        "DECLARE @Broj int SET @Broj = " + BRdok.ToString() + " " + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "SELECT        BrojPoduzeca, BrojInt AS BrojPrimop, GodinaKnj, OdSkl AS BrojSklad, SifraMat, Izdato AS Količina, JedCijena, Proknjizen, Storniran, Operater," +
                        " NabCijena, Oznaka1, Rok_Ozn2" + Environment.NewLine +
                        "FROM            BOSkladisteS " + Environment.NewLine +
                        "WHERE(BrojPoduzeca = @BP) AND (BrojInt = @BI) AND(Broj = @Broj) AND (GodinaKnj = @GK) AND(OdSkl = @OdSkl) AND (ZaSkl = @ZaSkl) AND(Izdato > 0)" +
                        Environment.NewLine +
                        "ORDER BY RB";
                    SqlDB = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + BSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + GKnj.ToString() + " " + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BInt.ToString() + " " + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DELETE FROM MPRIMOPS WHERE BrojPoduzeca = @BP AND BrojPrimop = @BI AND GodinaKnj = @GK AND BrojSklad = @OdSkl";
                    Tabela = "dbo.MPRIMOPS";
                    break;
                case 4:
                    SqlSC = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + BSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + GKnj.ToString() + " " + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BInt.ToString() + " " + Environment.NewLine +
                        "DECLARE @Broj int SET @Broj = " + BRdok.ToString() + " " + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "SELECT        BrojPoduzeca, BrojInt AS BrojOtprem, GodinaKnj, OdSkl AS BrojSklad, SifraMat, Izdato AS Količina, JedCijena, Rabat, StopaPP, TBroj AS T_BROJ," +
                        " TBrojUsl AS T_Usluge, Cijena, Proknjizen, Storniran, Operater, ObračunatiPorez, IspisOpisaArtikla, StopaPU, NabCijena, Oznaka1, Rok_Ozn2" + Environment.NewLine +
                        "FROM            BOSkladisteS " + Environment.NewLine +
                        "WHERE(BrojPoduzeca = @BP) AND (BrojInt = @BI) AND(Broj = @Broj) AND (GodinaKnj = @GK) AND(OdSkl = @OdSkl) AND (ZaSkl = @ZaSkl) AND(Izdato > 0)" +
                        Environment.NewLine +
                        "ORDER BY RB";
                    SqlDB = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + BSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl.ToString() + " " + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + GKnj.ToString() + " " + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BInt.ToString() + " " + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DELETE FROM MOtpremDiskontS WHERE BrojPoduzeca = @BP AND BrojOtprem = @BI AND GodinaKnj = @GK AND BrojSklad = @OdSkl";
                    Tabela = "dbo.MOtpremDiskontS";
                    break;
            }

            // The read runs on konl and the delete and copy run on konr. Both connections are
            // therefore open together while the reader streams rows from one server to the other.
            sqlCommand = new SqlCommand(SqlSC, konl);
            sqlCommandd = new SqlCommand(SqlDB, konr);
            // DTD travels as a text parameter and is converted to datetime on the server by SET
            // @DT = @DTD, so it must be in a form SQL Server can read as a date.
            sqlCommand.Parameters.AddWithValue("@DTD", DTD ?? "");
            sqlCommandd.Parameters.AddWithValue("@DTD", DTD ?? "");

            try
            {
                // Opened without a state check, so konl must be closed when Prebaci starts; Open
                // on an already open connection throws.
                konl.Open();
            }
            catch (Exception)
            {
                Greska = "da";
                MSG.ShowDialog("Desila se greška u povezivanju na lokalni server!" + Environment.NewLine +
                    "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc,
                    Color.Red, ZendeRio.Properties.Resources.Error64, "Greška!");
            }
            using (SqlDataReader reader = sqlCommand.ExecuteReader())
            {
                // Stays null if the remote open or BeginTransaction fails, and Greska then keeps
                // the copy from running.
                SqlTransaction transakcija = null;
                try
                {
                    konr.Open();
                    transakcija = konr.BeginTransaction(); // brisanje i upis zajedno: bez Commit-a zatvaranje veze vraća stare stavke
                    sqlCommandd.Transaction = transakcija;
                }
                catch (Exception)
                {
                    Greska = "da";
                    MSG.ShowDialog("Desila se greška u povezivanju na udaljeni server!" + Environment.NewLine +
                        "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc,
                        Color.Red, ZendeRio.Properties.Resources.Error64, "Greška!");
                }
                // Passing transakcija ties the copy to the same transaction as the delete.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(konr, SqlBulkCopyOptions.Default, transakcija))
                {
                    bulkCopy.DestinationTableName = Tabela;
                    // Maps every reader column to the destination column of the same name, so the
                    // target receives exactly the aliased columns of the SELECT.
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        bulkCopy.ColumnMappings.Add(reader.GetName(i), reader.GetName(i));
                    }
                    try
                    {
                        // The delete runs first, and the copy runs only if no earlier step set
                        // Greska. Commit follows only when WriteToServer returns without error.
                        sqlCommandd.ExecuteNonQuery();
                        if (Greska == "ne")
                        {
                            try
                            {
                                bulkCopy.WriteToServer(reader);
                                transakcija.Commit();
                            }
                            catch (Exception e)
                            {
                                Greska = "da";
                                MSG.ShowDialog("Desila se greška prilikom upisivanja novih podataka!" + Environment.NewLine +
                                    "Dokument nije zaključen, pokušajte ponovo!" + Environment.NewLine + e, ZendeRio.Properties.Resources.nobc,
                                    Color.Red, ZendeRio.Properties.Resources.Error64, "Greška!");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        Greska = "da";
                        MSG.ShowDialog("Desila se greška prilikom brisanja starih podataka!" + Environment.NewLine +
                            "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc,
                            Color.Red, ZendeRio.Properties.Resources.Error64, "Greška!");
                    }
                    finally
                    {
                        // Closing the reader in finally frees konl for its Close below, whether or
                        // not the copy succeeded.
                        reader.Close();
                    }
                }
            }

            // Both connections are closed on every path, and a failed close also marks the attempt
            // as failed.
            try
            {
                konr.Close();
            }
            catch (Exception)
            {
                Greska = "da";
                MSG.ShowDialog("Desila se greška u raskidu veze s udaljenim serverom!" + Environment.NewLine +
                    "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc,
                    Color.Red, ZendeRio.Properties.Resources.Error64, "Greška!");
            }
            try
            {
                konl.Close();
            }
            catch (Exception)
            {
                Greska = "da";
                MSG.ShowDialog("Desila se greška u raskidu veze s lokalnim serverom!" + Environment.NewLine +
                    "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc,
                    Color.Red, ZendeRio.Properties.Resources.Error64, "Greška!");
            }
        }
        /// <summary>
        /// Runs on the worker thread after Zavrsi confirms. It checks on the remote server that the
        /// document header exists exactly once and is not yet booked, and only then calls Prebaci.
        /// P1 counts matching headers and P2 counts those among them with Knjižen = 0. The outcome
        /// is left in Greska for bgwZavrsi_RunWorkerCompleted, which runs after this method
        /// returns.
        /// </summary>
        private void bgwZavrsi_DoWork(object sender, DoWorkEventArgs e)
        {
            int P1, P2; P1 = 0; P2 = 0;
            string SqlP, SqlP1; SqlP = ""; SqlP1 = "";
            SqlCommand SCP;
            SqlCommand SCP1;
            // Opcija selects the header table matching each detail table used in Prebaci. These
            // lookups use SSkl where Prebaci uses OdSkl, and Opcija 2 also matches the date. An
            // Opcija outside 1 to 4 leaves both texts empty, so ExecuteScalar throws and the catch
            // sets Greska.
            switch (Opcija)
            {
                case 1:
                    SqlP = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM MOTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                    SqlP1 = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM MOTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0";
                    break;
                case 2:
                    SqlP = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM ROTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND DatumOtprem = @DT AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                    SqlP1 = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM ROTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND DatumOtprem = @DT AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0";
                    break;
                case 3:
                    SqlP = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojPrimop) FROM MPRIMOP WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND SifSklad2 = @ZaSkl AND BrojPrimop = @BI";
                    SqlP1 = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojPrimop) FROM MPRIMOP WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND SifSklad2 = @ZaSkl AND BrojPrimop = @BI AND Knjižen = 0";
                    break;
                case 4:
                    SqlP = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM MOtpremDiskont WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                    SqlP1 = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM MOtpremDiskont WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0";
                    break;
            }
            SCP = new SqlCommand(SqlP, konr);
            SCP1 = new SqlCommand(SqlP1, konr);
            SCP.Parameters.AddWithValue("@DTD", DTD ?? "");
            SCP1.Parameters.AddWithValue("@DTD", DTD ?? "");
            try
            {
                konr.Open();
            }
            catch (Exception)
            {
                // A failed open is recorded, but the queries below are still attempted and fail
                // into their own catch.
                Greska = "da";
                MSG.ShowDialog("Desila se greška u povezivanju na udaljeni server!" + Environment.NewLine +
                    "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc, Color.Red,
                    ZendeRio.Properties.Resources.Error64, "Greška!");
            }
            try
            {
                // COUNT returns an int, so the casts hold. A count of 0, or of 2 or more, skips
                // the second query and ends in the missing-document branch below.
                P1 = (int)SCP.ExecuteScalar();
                if (P1 == 1)
                {
                    P2 = (int)SCP1.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                Greska = "da";
                MSG.ShowDialog("Desila se greška u provjeri zaglavlja dokumenta na udaljenom serveru!" + Environment.NewLine +
                    "Dokument nije zaključen, pokušajte ponovo!" + Environment.NewLine + ex, ZendeRio.Properties.Resources.nobc, Color.Red,
                    ZendeRio.Properties.Resources.Error64, "Greška!");
            }
            try
            {
                konr.Close();
            }
            catch (Exception)
            {
                Greska = "da";
                MSG.ShowDialog("Desila se greška u prekidu veze s udaljenim serverom!" + Environment.NewLine +
                    "Dokument nije zaključen, pokušajte ponovo!",
                    ZendeRio.Properties.Resources.nobc, Color.Red, ZendeRio.Properties.Resources.Error64, "Greška!");
            }
            // Decision: P1 1 with P2 1 copies the lines. P1 1 with P2 0 means the header is booked
            // and must be unbooked first. Any other P1 is reported as a missing document.
            if (Greska == "ne")
            {
                if (P1 == 1)
                {
                    if (P2 == 1)
                    {
                        Prebaci(1, BI, DateTime.Now.Year, OdSkl, ZaSkl, Broj);
                    }
                    else
                    {
                        Greska = "da";
                        MSG.ShowDialog("Dokument na udaljenom serveru je knjižen!" + Environment.NewLine +
                            "Javite računovodstvu da rasknjiži isti pa probajte opet!", ZendeRio.Properties.Resources.nobc, Color.DarkRed,
                            ZendeRio.Properties.Resources.Stop64, "Stop!");
                    }
                }
                else
                {
                    Greska = "da";
                    MSG.ShowDialog("Dokument ne postoji na udaljenom serveru!" + Environment.NewLine +
                        "Provjerite pa pokušajte ponovo!", ZendeRio.Properties.Resources.nobc, Color.DarkRed,
                        ZendeRio.Properties.Resources.Stop64, "Stop!");
                }
            }
        }
        /// <summary>
        /// Runs on the form's thread after DoWork and, if Greska is still "ne", marks the document
        /// finished on both servers. The remote header is marked first, and the local header only
        /// if that went through. Success shows the final message with Razlike and closes the form,
        /// which triggers Prijenosnica_FormClosed.
        /// </summary>
        private void bgwZavrsi_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Greska == "ne")
            {
                string SQLKontrola = ""; SqlCommand WKA;
                // Sets IzdajeSe 0, Zavrsena 1 and Operater on the local header. The row is also
                // matched on Datum = @DT, so DTD must equal the header's stored date for any row
                // to change.
                SQLKontrola = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                    "DECLARE @OdSkl int SET @OdSkl = " + OdSkl.ToString() + Environment.NewLine +
                    "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                    "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                    "DECLARE @Broj int SET @Broj = " + Broj.ToString() + Environment.NewLine +
                    "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                    "DECLARE @OP nvarchar(MAX) SET @OP = @Operater" + Environment.NewLine +
                    "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                    "UPDATE BOSkladiste SET IzdajeSe = 0, Zavrsena = 1, Operater = @OP WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND Broj = @Broj AND BrojInt = @BI AND OdSkl = @OdSkl AND ZaSkl = @ZaSkl AND Datum = @DT";
                WKA = new SqlCommand(SQLKontrola, konl);
                WKA.Parameters.AddWithValue("@Operater", Operater ?? "");
                WKA.Parameters.AddWithValue("@DTD", DTD ?? "");
                string Kontrola = "";
                // Writes 'Završen' into a header text column chosen by Opcija: Napomena for 1 and
                // 4, Narudžba for 2 (also matched on the date), Opis for 3.
                switch (Opcija)
                {
                    case 1:
                        Kontrola = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                            "UPDATE MOTPREM SET Napomena = 'Završen' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                        break;
                    case 2:
                        Kontrola = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                            "UPDATE ROTPREM SET Narudžba = 'Završen' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND DatumOtprem = @DT AND BrojOtprem = @BI";
                        break;
                    case 3:
                        Kontrola = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                            "UPDATE MPRIMOP SET Opis = 'Završen' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND SifSklad2 = @ZaSkl AND BrojPrimop = @BI";
                        break;
                    case 4:
                        Kontrola = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                            "UPDATE MOtpremDiskont SET Napomena = 'Završen' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                        break;
                }
                SqlCommand WKD; WKD = new SqlCommand(Kontrola, konr);
                WKD.Parameters.AddWithValue("@DTD", DTD ?? "");
                try
                {
                    // A failed open is recorded, and the update below then fails into its own
                    // catch.
                    konr.Open();
                }
                catch (Exception)
                {
                    Greska = "da";
                    MSG.ShowDialog("Desila se greška u povezivanju na udaljeni server!" + Environment.NewLine +
                        "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc, Color.Red,
                        ZendeRio.Properties.Resources.Error64, "Greška!");
                }
                try
                {
                    WKD.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    Greska = "da";
                    MSG.ShowDialog("Desila se greška prilikom izmjene zaglavlja na udaljenom serveru!" + Environment.NewLine +
                        "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc, Color.Red,
                        ZendeRio.Properties.Resources.Error64, "Greška!");
                }
                try
                {
                    konr.Close();
                }
                catch (Exception)
                {
                    Greska = "da";
                    MSG.ShowDialog("Desila se greška pri raskidu veze s udaljenim serverom!" + Environment.NewLine +
                        "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc, Color.Red,
                        ZendeRio.Properties.Resources.Error64, "Greška!");
                }
                // The local header is changed only after the remote one succeeded. A failure from
                // here on leaves the remote header already marked.
                if (Greska == "ne")
                {
                    try
                    {
                        konl.Open();
                    }
                    catch (Exception)
                    {
                        Greska = "da";
                        MSG.ShowDialog("Desila se greška u povezivanju na lokalni server!" + Environment.NewLine +
                            "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc, Color.Red,
                            ZendeRio.Properties.Resources.Error64, "Greška!");
                    }
                    try
                    {
                        WKA.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        Greska = "da";
                        MSG.ShowDialog("Desila se greška prilikom izmjene zaglavlja na lokalnom serveru!" + Environment.NewLine +
                        "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc, Color.Red,
                        ZendeRio.Properties.Resources.Error64, "Greška!");
                    }
                    try
                    {
                        konl.Close();
                    }
                    catch (Exception)
                    {
                        Greska = "da";
                        MSG.ShowDialog("Desila se greška pri raskidu veze s lokalnim serverom!" + Environment.NewLine +
                            "Dokument nije zaključen, pokušajte ponovo!", ZendeRio.Properties.Resources.nobc, Color.Red,
                            ZendeRio.Properties.Resources.Error64, "Greška!");
                    }
                    if (Greska == "ne")
                    {
                        MSG.ShowDialog("Gotovo izdavanje robe." + Environment.NewLine + "Razlika " + Razlike + "."
                            , ZendeRio.Properties.Resources.tada, Color.Blue, ZendeRio.Properties.Resources.Information64, "Informacija");
                        // Closing raises FormClosed, which brings back Dokumenti.skladiste.
                        Close();
                    }
                    else
                    {
                        // On failure the form is made usable again. For a document that was open
                        // for issuing (Zavrsena 0), entry and the grid come back as well.
                        // btnZavrsi and btnIzlaz come back in either case.
                        if (Zavrsena == 0)
                        {
                            gbUnos.Enabled = true;
                            gbEdit.Enabled = false;
                            dgPrijenosnica.Enabled = true;
                            tbBC.Focus();
                        }
                        btnZavrsi.Enabled = true;
                        btnIzlaz.Enabled = true;
                        MSG.ShowDialog("Desila se greška, račun nije potvrđen!" + Environment.NewLine + "Pokušajte ponovo!",
                            ZendeRio.Properties.Resources.nobc, Color.Orange, ZendeRio.Properties.Resources.Warning64, "Upozorenje!");
                    }
                }
                else
                {
                    // Same recovery when marking the remote header failed.
                    if (Zavrsena == 0)
                    {
                        gbUnos.Enabled = true;
                        gbEdit.Enabled = false;
                        dgPrijenosnica.Enabled = true;
                        tbBC.Focus();
                    }
                    btnZavrsi.Enabled = true;
                    btnIzlaz.Enabled = true;
                    MSG.ShowDialog("Desila se greška, račun nije potvrđen!" + Environment.NewLine + "Pokušajte ponovo!",
                        ZendeRio.Properties.Resources.nobc, Color.Orange, ZendeRio.Properties.Resources.Warning64, "Upozorenje!");
                }
            }
            else
            {
                // Greska was already set by DoWork or Prebaci, which showed their own messages, so
                // only controls are restored here.
                if (Zavrsena == 0)
                {
                    gbUnos.Enabled = true;
                    gbEdit.Enabled = false;
                    dgPrijenosnica.Enabled = true;
                    tbBC.Focus();
                }
                btnZavrsi.Enabled = true;
                btnIzlaz.Enabled = true;
            }
        }
        /// <summary>
        /// Picks the largest font size from 1 to 100 at which tx.Text, wrapped to the control's
        /// width, still fits its height, and applies it in tx's font family. Each size is measured
        /// with TextRenderer, and the first size that overflows ends the search one size lower.
        /// Example: if 36 fits and 37 overflows, the font becomes 36; if even 100 fits, it stays
        /// 100.
        /// </summary>
        private void ReSizeText(Control tx)
        {
            if (tx.Text.Length > 0)
            {
                int size = 100;
                using (Graphics gg = tx.CreateGraphics())
                {
                    for (int x = 1; x <= size; x++)
                    {
                        using (System.Drawing.Font ft = new System.Drawing.Font(tx.Font.FontFamily, x))
                        {
                            System.Drawing.SizeF sz = TextRenderer.MeasureText(tx.Text,
                                ft, new System.Drawing.Size(tx.Width, int.MaxValue),
                                TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);
                            try
                            {
                                if (sz.Height > tx.Height) { size = (x - 1); break; }
                            }
                            catch (Win32Exception)
                            {
                                // A measuring failure sets 20 as a fallback and moves on to the
                                // next size, where a later overflow can still replace it.
                                size = 20; continue;
                            }
                        }
                    }
                }
                // The old font is kept so it can be released after the new one is assigned.
                System.Drawing.Font stari = tx.Font;
                tx.Font = new System.Drawing.Font(tx.Font.FontFamily, size);
                if (tx.Font != stari) stari.Dispose(); // jednak font kontrola ne preuzima
            }
        }
        /// <summary>
        /// Resizes whenever the article name changes. Blank text keeps the previous font size.
        /// </summary>
        private void tbArtikal_TextChanged(object sender, EventArgs e)
        {
            if (tbArtikal.Text.Trim() != "")
            {
                ReSizeText(tbArtikal);
            }
        }
        /// <summary>
        /// Also resizes when the box changes size, since the fitting size depends on its width and
        /// height.
        /// </summary>
        private void tbArtikal_SizeChanged(object sender, EventArgs e)
        {
            if (tbArtikal.Text.Trim() != "")
            {
                ReSizeText(tbArtikal);
            }
        }
        /// <summary>
        /// Closing goes through FormClosed, which returns to Dokumenti.skladiste.
        /// </summary>
        private void btnIzlaz_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Opens the on-screen keyboard and gives focus back to the active input, so the keyboard's
        /// keys land in the right box: nudKolicina during edit mode, tbBC otherwise.
        /// </summary>
        private void btnTastatura_Click(object sender, EventArgs e)
        {
            OnScreenKeyboard.Show();
            if (!gbEdit.Enabled)
                tbBC.Focus();
            else
                nudKolicina.Focus();
        }
        /// <summary>
        /// Asks for a search term and selects the matching line through Pretraga, but only when the
        /// grid has rows. Prijenosnica_Deactivate is detached while the search dialog and any
        /// message from Pretraga are open, then attached again. A result of 1 runs the search; any
        /// other value just returns focus.
        /// </summary>
        private void btnPotraga_Click(object sender, EventArgs e)
        {
            if (dgPrijenosnica.Rows.Count != 0 && dgPrijenosnica.Rows != null)
            {
                Deactivate -= Prijenosnica_Deactivate;
                int prihvatiC = 0;
                string TrazPojam = "";
                (prihvatiC, TrazPojam) = fltPretraga.ShowDialog("Unesite artikal za pretragu...",
                   "Pronađi", "Otkaži");
                if (prihvatiC == 1)
                {
                    Pretraga(TrazPojam);
                    Deactivate += Prijenosnica_Deactivate;
                    tbBC.Focus();
                }
                else
                {
                    Deactivate += Prijenosnica_Deactivate;
                    tbBC.Focus();
                }
            }
            else
            {
                tbBC.Focus();
            }
        }
    }
}
