/*
 * Copies a source document and its lines from a remote SQL Server database into the local
 * BOSkladiste and BOSkladisteS tables, then lists, pages, sorts, opens and deletes the copied
 * documents. The combo entry that is picked sets Opcija and SSkl, which choose the remote source
 * table and the store number used by every query; each change reloads the list through PopuniInit
 * and then PopuniDT. A load runs btnUcitajRacun_Click (a ping plus four count checks on konr),
 * then bgwUcitaj_DoWork (one transactional script on konl that reads the remote tables by
 * four-part name), then bgwUcitaj_RunWorkerCompleted (marks the remote document 'U izradi' and
 * reloads the list). The greska field carries the worker's outcome to the completion handler, and
 * the tbKupac and tbUcitajRacun texts feed @Kupac and @Racun to every command built by
 * NovaKomanda.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using ZendeRio.Properties;

namespace ZendeRio
{
    public partial class Dokumenti : Form
    {
        /// <summary>
        /// Points at the most recently constructed Dokumenti, because the constructor assigns it.
        /// Being internal and static, it lets other forms in the assembly reach this instance
        /// without being handed a reference.
        /// </summary>
        internal static Dokumenti skladiste;
        /// <summary>
        /// Connection to the local database that holds BOSkladiste and BOSkladisteS. PopuniInit,
        /// OtvoriDokument, BrisanjeDokumenta and the background worker all open and close this same
        /// object. Only one of them can have it open at a time, so each opens it, runs its command
        /// and closes it again before returning.
        /// </summary>
        SqlConnection konl = new SqlConnection(Prijava.konlText);
        /// <summary>
        /// Connection to the remote database, used for the existence and status checks in
        /// btnUcitajRacun_Click and for the status UPDATE in bgwUcitaj_RunWorkerCompleted. It is
        /// opened and closed inside each of those handlers rather than kept open.
        /// </summary>
        SqlConnection konr = new SqlConnection(Prijava.konrText);
        string Operater;
        /// <summary>
        /// Holds the worker's outcome. The literal "ne" means no error; any other value is the text
        /// of the last exception caught in bgwUcitaj_DoWork. btnUcitajRacun_Click resets it to "ne"
        /// before each run, and bgwUcitaj_RunWorkerCompleted branches on it.
        /// </summary>
        string greska = "ne";
        /// <summary>
        /// Which list is on screen: 0 shows rows with Zavrsena = 0 and 1 shows rows with Zavrsena =
        /// 1. PopuniInit stores its opc argument here, and btnObrisiDokument_Click and
        /// lblSkladiste_MouseUp read it back so that a reload keeps or toggles the same list.
        /// </summary>
        public int OSelect = 0;
        /// <summary>
        /// Source kind 1 to 4, taken from POpcija of the selected combo entry. It picks the remote
        /// tables in every switch (1 MOTPREM, 2 ROTPREM, 3 MPRIMOP, 4 MOtpremDiskont), filters the
        /// list by the Opcija column, and is passed on to the form that OtvoriDokument opens.
        /// </summary>
        int Opcija = 0;
        /// <summary>
        /// Every row of the current list, before it is split into pages. PopuniInit refills it and
        /// ReSortInit replaces it with a sorted copy. PopuniDT copies its rows into the page
        /// tables, so changes to the pages never flow back here.
        /// </summary>
        DataTable dtInit = new DataTable();
        /// <summary>
        /// Binds bnSpisak to the list of page tables. Its Position is the page index that
        /// bs_PositionChanged shows in dgSpisak, and the navigator buttons move that Position.
        /// </summary>
        BindingSource bs = new BindingSource();
        /// <summary>
        /// One DataTable per page, each a clone of dtInit's schema holding at most
        /// Prijava.BrojRedova rows. It is rebuilt on every PopuniDT call.
        /// </summary>
        BindingList<DataTable> tabele = new BindingList<DataTable>();
        private int SSkl;
        private string NSkl = "";
        /// <summary>
        /// Runs setup in a fixed order. The designer controls must exist before
        /// PopuniListuSkladista fills the combo. Selecting the first combo entry loads the first
        /// list straight away, using the connection string that Prijava already holds.
        /// </summary>
        public Dokumenti(string Operater)
        {
            InitializeComponent();
            skladiste = this;
            this.Operater = Operater;
            // Setting SelectedIndex at the end of this call raises
            // cbSkladiste_SelectedIndexChanged. That sets Opcija and SSkl and fills the grid for
            // the first entry, so the list is loaded before the constructor returns.
            PopuniListuSkladista();
            PodesiDatum();
            // Starts disabled because tbUcitajRacun is empty. tbUcitajRacun_TextChanged enables
            // the button once a digit is typed, and lblSkladiste_MouseUp only toggles lists while
            // it is disabled.
            btnUcitajRacun.Enabled = false;
            tbUcitajRacun.Focus();
            this.FormBorderStyle = FormBorderStyle.None;
        }

        private void PodesiDatum()
        {
            dtpRN.Format = DateTimePickerFormat.Custom;
            // With this custom format the picker shows, for example, 05.03.2024. The queries do
            // not depend on it, because they always format dtpRN.Value as yyyy-MM-dd themselves.
            dtpRN.CustomFormat = "dd.MM.yyyy";
        }
        private void PopuniListuSkladista()
        {
            // The combo shows NSkladista. The handler reads POpcija, SSkladista and NSkladista
            // from the selected anonymous object by reflection, so the ValueMember settings are
            // not what drives the choice.
            cbSkladiste.DisplayMember = "NSkladista";
            cbSkladiste.ValueMember = "SSkladista";
            cbSkladiste.ValueMember = "POpcija";
            // Each entry is an anonymous object with three string properties.
            // cbSkladiste_SelectedIndexChanged parses SSkladista and POpcija with int.Parse, so
            // both must stay numeric strings, and the property names must match the strings passed
            // to GetProperty there.
            cbSkladiste.Items.Add(new
            {
                NSkladista = "2 - Veleprodaja", SSkladista = "2", POpcija = "1"
            });
            cbSkladiste.Items.Add(new
            {
                NSkladista = "17 - Skladište testera", SSkladista = "17", POpcija = "1"
            });
            cbSkladiste.Items.Add(new
            {
                NSkladista = "19 - Medicinska sredstva", SSkladista = "19", POpcija = "1",
            });
            cbSkladiste.Items.Add(new
            {
                NSkladista = "11 - Brza pošta", SSkladista = "11", POpcija = "2",
            });
            // Three entries share SSkladista "2" and differ only in POpcija (1, 3 and 4). It is
            // the pair of store number and option that tells them apart, so both the list and the
            // remote checks change even though OdSkl stays 2.
            cbSkladiste.Items.Add(new
            {
                NSkladista = "2 - Konsignacija", SSkladista = "2", POpcija = "3",
            });
            cbSkladiste.Items.Add(new
            {
                NSkladista = "2 - Diskont", SSkladista = "2", POpcija = "4",
            });
            // Must come after all Items.Add calls, since selecting index 0 triggers the list load
            // for the first entry (store 2, option 1).
            cbSkladiste.SelectedIndex = 0;
        }

        private SqlCommand NovaKomanda(string tekst, SqlConnection kon)
        {
            SqlCommand komanda = new SqlCommand(tekst, kon);
            komanda.Parameters.AddWithValue("@Kupac", tbKupac.Text);
            komanda.Parameters.AddWithValue("@Racun", tbUcitajRacun.Text);
            // A null Operater is bound as an empty string, because AddWithValue with a null value
            // would leave the parameter without a usable value.
            komanda.Parameters.AddWithValue("@Operater", Operater ?? "");
            return komanda;
        }

        //----------------------------------- OTVARANJE POPISA --------------------------------------------------

        public void PopuniInit(int opc, int vrsta, int skl)
        {
            // Recorded first, so OSelect reflects the requested list even if the query below
            // fails.
            OSelect = opc;
            string command = "";
            // The two SELECTs differ only in Zavrsena = 0 or 1. Both keep only the current
            // calendar year (GodinaKnj = DateTime.Now.Year), the given OdSkl and the given Opcija,
            // newest Datum first. The column order Broj, Račun, OD, ZA, IzdajeSe, Zavrsena,
            // Operater, GK, Datum is relied on by index in PopuniDT, btnOtvori_Click and
            // btnObrisiDokument_Click.
            if (opc == 0)
            { command = "SELECT Broj, CAST(BrojInt AS nvarchar(MAX)) AS Račun, OdSkl AS OD, ZaSkl AS ZA, IzdajeSe, Zavrsena, Operater, GodinaKnj AS GK, Datum FROM BOSkladiste WHERE Zavrsena = 0 AND GodinaKnj = " + DateTime.Now.Year + " AND OdSkl = " + skl + " AND Opcija = " + vrsta + " ORDER BY Datum DESC, Broj DESC, ZaSkl ASC"; }
            else
            { command = "SELECT Broj, CAST(BrojInt AS nvarchar(MAX)) AS Račun, OdSkl AS OD, ZaSkl AS ZA, IzdajeSe, Zavrsena, Operater, GodinaKnj AS GK, Datum FROM BOSkladiste WHERE Zavrsena = 1 AND GodinaKnj = " + DateTime.Now.Year + " AND OdSkl = " + skl + " AND Opcija = " + vrsta + " ORDER BY Datum DESC, Broj DESC, ZaSkl ASC"; }
            using (SqlCommand comm = new SqlCommand(command, konl))
            {
                // Opens only when not already open, so a caller that left konl open does not get
                // an exception here. A failure is shown and the method continues.
                try { if (konl.State != ConnectionState.Open) { konl.Open(); } }
                catch (Exception) { MSG.ShowDialog("Greška u povezivanju na lokalni server!", Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
                // Clear keeps dtInit's columns and drops its rows before Fill adds the new result.
                // If the Open above failed, SqlDataAdapter.Fill opens the closed connection itself
                // and closes it again, so it makes one more attempt; a second failure lands in the
                // catch and leaves dtInit empty.
                try { using (SqlDataAdapter sda = new SqlDataAdapter(comm)) { dtInit.Clear(); sda.Fill(dtInit); sda.Dispose(); } }
                catch (Exception comme) { MSG.ShowDialog("Greška Query: " + comme.Message, Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
                // Closed only if still open, which also covers the case where Fill restored a
                // closed state.
                try { if (konl.State == ConnectionState.Open) { konl.Close(); } }
                catch (Exception) { MSG.ShowDialog("Greška u raskidu veze sa lokalnim serverom!", Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
                comm.Dispose();
            }
        }
        /// <summary>
        /// Splits dtInit into pages of Prijava.BrojRedova rows, binds them to the navigator, shows
        /// the first page and styles the grid columns. For example, with 23 rows and BrojRedova =
        /// 10, tabele gets three tables holding 10, 10 and 3 rows, and the navigator reads "1 od
        /// 3".
        /// </summary>
        public void PopuniDT()
        {
            int recordLimit = 0;
            DataTable tempTable = null;

            // Detached before tabele.Clear, because clearing the bound list can move bs.Position.
            // The handler would then index tabele while it is empty.
            bs.PositionChanged -= bs_PositionChanged;

            tabele.Clear();
            // With no rows, the else branch empties the grid and leaves the handler detached, so
            // the navigator has nothing to page through.
            if (dtInit != null && dtInit.Rows.Count > 0)
            {
                foreach (DataRow row in dtInit.Rows)
                {
                    // recordLimit is 0 at the first row and again after each full page, so a fresh
                    // empty clone of dtInit's schema is added exactly when a new page starts.
                    if (recordLimit == 0)
                    {
                        tempTable = dtInit.Clone();
                        tabele.Add(tempTable);
                    }
                    // ItemArray copies the row's values into the page table. A DataRow cannot
                    // belong to two tables, so the row itself cannot be added.
                    tempTable.Rows.Add(row.ItemArray);
                    recordLimit++;
                    // Wraps the counter once it reaches BrojRedova. With BrojRedova = 10 the
                    // counter runs 1..10 and is then reset, so row 11 starts page two. A
                    // BrojRedova of 1 or less resets after every row, giving one row per page.
                    if (recordLimit > Prijava.BrojRedova - 1) { recordLimit = 0; }
                }

                // The navigator is bound before bs gets its data, so its count and position items
                // update when DataSource is set.
                bnSpisak.BindingSource = bs;
                bs.DataSource = tabele;
                bs.PositionChanged += bs_PositionChanged;
                // Setting DataSource puts Position at 0 while the handler was still detached, so
                // it is called once by hand to put page 0 into dgSpisak. The column settings below
                // need the grid columns that this call generates.
                bs_PositionChanged(bs, EventArgs.Empty);

                // DoubleBuffered is a protected property of DataGridView, so it is set through
                // reflection on the grid instance.
                typeof(DataGridView).InvokeMember("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.SetProperty, null, dgSpisak, new object[] { true });

                // Column indexes follow the SELECT order in PopuniInit (0 Broj, 1 Račun, 2 OD, 3
                // ZA, 4 IzdajeSe, 5 Zavrsena, 6 Operater, 7 GK, 8 Datum). Changing that SELECT
                // shifts every index used here.
                dgSpisak.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgSpisak.Columns[0].Width = 160;
                dgSpisak.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgSpisak.Columns[1].Width = 180;
                dgSpisak.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dgSpisak.Columns[2].Width = 120;
                dgSpisak.Columns[3].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dgSpisak.Columns[3].Width = 120;
                dgSpisak.Columns[4].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dgSpisak.Columns[4].Width = 80;
                dgSpisak.Columns[5].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dgSpisak.Columns[5].Width = 80;
                dgSpisak.Columns[6].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dgSpisak.Columns[6].Width = 300;
                dgSpisak.Columns[7].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dgSpisak.Columns[7].Width = 150;
                dgSpisak.Columns[8].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                // In TabMode the Datum column gets a fixed 300 pixels; otherwise it takes up
                // whatever width is left over in the grid.
                if (Prijava.TabMode) { dgSpisak.Columns[8].Width = 300; } else { dgSpisak.Columns[8].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill; }

                // Programmatic sort mode stops the grid from sorting only the visible page on a
                // header click. dgSpisak_ColumnHeaderMouseClick sorts all of dtInit instead and
                // then pages it again.
                foreach (DataGridViewColumn c in dgSpisak.Columns) { c.SortMode = DataGridViewColumnSortMode.Programmatic; }
            }
            else
            {
                // Clearing tabele here does not touch the grid, because the handler is detached,
                // so the grid is emptied explicitly.
                tabele.Clear();
                dgSpisak.DataSource = null;
            }
        }
        /// <summary>
        /// kol is the grid column name and dir carries its own leading space. For example, "Datum"
        /// + " DESC" gives "Datum DESC" as the DataView sort expression.
        /// </summary>
        private void ReSortInit(string kol, string dir)
        {
            dtInit.DefaultView.Sort = kol + dir;
            // ToTable copies the view's rows in sorted order into a new table, so PopuniDT pages
            // the sorted order. The paging then starts again at page one.
            dtInit = dtInit.DefaultView.ToTable();
            PopuniDT();
        }
        /// <summary>
        /// Maps the grid sort order to the suffix ReSortInit expects. Anything other than
        /// Ascending, including None, sorts descending.
        /// </summary>
        private void Sort(string column, System.Windows.Forms.SortOrder sortOrder)
        {
            if (sortOrder == System.Windows.Forms.SortOrder.Ascending) { ReSortInit(column, " ASC"); }
            else { ReSortInit(column, " DESC"); }
        }
        /// <summary>
        /// Shows the page at the navigator's Position. A new DataSource makes the grid build its
        /// columns again for that page.
        /// </summary>
        private void bs_PositionChanged(object sender, EventArgs e)
        {
            dgSpisak.DataSource = tabele[bs.Position];
            // Reapplied on every page change, because the columns generated for the new page come
            // back with the default automatic sort mode.
            foreach (DataGridViewColumn c in dgSpisak.Columns) { c.SortMode = DataGridViewColumnSortMode.Programmatic; }
        }
        //----------------------------------- OTVARANJE POPISA --------------------------------------------------
        private void Dokumenti_FormClosed(object sender, FormClosedEventArgs e) { Application.Exit(); }
        /// <summary>
        /// Checks the remote source document and then starts the background copy. It needs both
        /// text boxes filled and a successful ping to Prijava.RServer. The four count queries must
        /// then report, in turn, that the document exists exactly once, is not posted, is not
        /// marked 'U izradi' and is not marked 'Završen'. Each failed step shows its own message
        /// and clears tbUcitajRacun.
        /// </summary>
        private void btnUcitajRacun_Click(object sender, EventArgs e)
        {
            // Both fields are required. The else branch at the end moves focus to whichever one is
            // missing.
            if (tbUcitajRacun.Text != "" && tbKupac.Text != "")
            {
                string provjera = "";
                string provjeraK = "";
                string provjeraN = "";
                string provjeraD = "";
                // Each case builds the same four checks against a different remote table. SSkl and
                // the year are written into the text, while @Kupac and @Racun arrive as parameters
                // from NovaKomanda. The @DT declaration is in every script, but only the option 2
                // queries filter on it.
                switch (Opcija)
                {
                    // Counts matching rows in MOTPREM by company 1, year, store, the Kupac value
                    // as ŠifraKom and the tbUcitajRacun value as BrojOtprem. The handler accepts
                    // only a count of exactly 1.
                    case 1:
                        provjera = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM MOTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                        // Same filter plus Knjižen = 0. A count of 0 here means the document
                        // exists but is posted.
                        provjeraK = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM MOTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0";
                        // Adds Napomena != 'U izradi'. A row whose Napomena is NULL makes the
                        // comparison unknown, so SQL does not count it, and such a document is
                        // reported as already in progress.
                        provjeraN = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM MOTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0 AND Napomena != 'U izradi'";
                        provjeraD = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM MOTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0 AND Napomena != 'Završen'";
                        break;
                    // Option 2 matches ROTPREM on DatumOtprem = @DT as well, so the date chosen in
                    // dtpRN must equal the document date or the first count is 0. Its status
                    // column is Narudžba instead of Napomena.
                    case 2:
                        provjera = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM ROTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND DatumOtprem = @DT AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                        provjeraK = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM ROTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND DatumOtprem = @DT AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0";
                        provjeraN = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM ROTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND DatumOtprem = @DT AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0 AND Narudžba != 'U izradi'";
                        provjeraD = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM ROTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND DatumOtprem = @DT AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0 AND Narudžba != 'Završen'";
                        break;
                    // For MPRIMOP the first query already requires Knjižen = 0, so a posted
                    // document gives 0 at the first step and gets the does-not-exist message. The
                    // third and fourth queries test Opis without the Knjižen filter.
                    case 3:
                        provjera = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojPrimop) FROM MPRIMOP WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND SifSklad2 = @ZaSkl AND BrojPrimop = @BI AND Knjižen = 0";
                        provjeraK = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojPrimop) FROM MPRIMOP WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND SifSklad2 = @ZaSkl AND BrojPrimop = @BI AND Knjižen = 0";
                        provjeraN = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojPrimop) FROM MPRIMOP WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND SifSklad2 = @ZaSkl AND BrojPrimop = @BI AND Opis != 'U izradi'";
                        provjeraD = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojPrimop) FROM MPRIMOP WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND SifSklad2 = @ZaSkl AND BrojPrimop = @BI AND Opis != 'Završen'";
                        break;
                    // Option 4 repeats the option 1 checks against MOtpremDiskont, with Napomena
                    // as the status column.
                    case 4:
                        provjera = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM MOtpremDiskont WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                        provjeraK = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM MOtpremDiskont WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0";
                        provjeraN = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM MOtpremDiskont WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0 AND Napomena != 'U izradi'";
                        provjeraD = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "SELECT COUNT(BrojOtprem) FROM MOtpremDiskont WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0 AND Napomena != 'Završen'";
                        break;
                }
                // Reset before the worker starts, so a message left from an earlier failed run
                // cannot make the completion handler take the error branch.
                greska = "ne";
                PingReply pingStatus = null;
                // Any exception from Send, such as a name that cannot be resolved, leaves
                // pingStatus null. That case then falls into the not-connected message below.
                using (Ping ping = new Ping()) { try { pingStatus = ping.Send(Prijava.RServer); } catch (Exception) { } } // bez mreže se ime ne razrješava: nije povezan
                // Only a successful echo reply goes on to the checks. A timeout or an unreachable
                // host shows the not-connected message and returns without changing any state.
                if (pingStatus != null && pingStatus.Status == IPStatus.Success)
                {
                    // A failed Open is only reported. The ExecuteScalar below then throws on the
                    // closed connection, and the catch after the checks reports it and clears the
                    // tbUcitajRacun box.
                    try { konr.Open(); }
                    catch (Exception) { MSG.ShowDialog("Greška u povezivanju na udaljeni server!", Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
                    try
                    {
                        // COUNT returns an int, which ExecuteScalar hands back boxed, so the cast
                        // to Int32 holds for these queries.
                        int postoji = (Int32)NovaKomanda(provjera, konr).ExecuteScalar();
                        // Accepts exactly one match. Zero matches and two or more both end in the
                        // does-not-exist message.
                        if (postoji > 0 && postoji < 2)
                        {
                            // Each nested check runs only after the one before it passes, so the
                            // messages in the else branches appear in the order posted, in
                            // progress, then finished.
                            if ((Int32)NovaKomanda(provjeraK, konr).ExecuteScalar() != 0)
                            {
                                if ((Int32)NovaKomanda(provjeraN, konr).ExecuteScalar() != 0)
                                {
                                    if ((Int32)NovaKomanda(provjeraD, konr).ExecuteScalar() != 0)
                                    {
                                        // The inputs and the navigator stay disabled until
                                        // bgwUcitaj_RunWorkerCompleted turns them back on. This
                                        // stops the tbKupac and tbUcitajRacun text from changing
                                        // between the checks, the copy and the remote UPDATE,
                                        // which all read it.
                                        gbSifarnici.Enabled = false;
                                        gbSpisak.Enabled = false;
                                        bnSpisak.Enabled = false;
                                        btnUcitajRacun.Text = "Radim!";
                                        // bgwUcitaj_DoWork reads dtpRN and the text boxes and sets
                                        // Enabled and Text on controls from the worker thread.
                                        // With this static flag off, WinForms does not throw for
                                        // those calls.
                                        CheckForIllegalCrossThreadCalls = false;
                                        // Starts the copy on a thread-pool thread. konr is closed
                                        // just below while the worker uses only konl.
                                        bgwUcitaj.RunWorkerAsync();
                                    }
                                    else { MSG.ShowDialog("Dokument otpremnica broj: " + tbUcitajRacun.Text + " za " + tbKupac.Text + " je već završena!", Resources.nobc, System.Drawing.Color.DarkRed, Resources.Stop64, "Stop!"); tbUcitajRacun.Clear(); tbUcitajRacun.Focus(); }
                                }
                                else { MSG.ShowDialog("Dokument broj: " + tbUcitajRacun.Text + " za " + tbKupac.Text + " je već u izradi!", Resources.nobc, System.Drawing.Color.DarkRed, Resources.Stop64, "Stop!"); tbUcitajRacun.Clear(); tbUcitajRacun.Focus(); }
                            }
                            else { MSG.ShowDialog("Dokument broj: " + tbUcitajRacun.Text + " za " + tbKupac.Text + " je proknjižen!", Resources.nobc, System.Drawing.Color.DarkRed, Resources.Stop64, "Stop!"); tbUcitajRacun.Clear(); tbUcitajRacun.Focus(); }
                        }
                        else { MSG.ShowDialog("Dokument broj: " + tbUcitajRacun.Text + " za " + tbKupac.Text + " ne postoji u udaljenoj bazi!", Resources.nobc, System.Drawing.Color.DarkRed, Resources.Stop64, "Stop!"); tbUcitajRacun.Clear(); tbUcitajRacun.Focus(); }
                    }
                    catch (Exception postojie) { MSG.ShowDialog("Greška u komandi provjere računa!" + Environment.NewLine + postojie, Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); tbUcitajRacun.Clear(); tbUcitajRacun.Focus(); }
                    // Runs whether or not the checks passed, so konr is closed before the
                    // completion handler opens it again.
                    try { konr.Close(); }
                    catch (Exception) { MSG.ShowDialog("Greška u prekidu veze s udaljenim serverom!", Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
                }
                else { MSG.ShowDialog("Niste povezani na udaljeni server!", Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); return; }
            }
            else
            {
                // Shown when either field is empty. If tbKupac is empty, focus goes there and the
                // button keeps its state; otherwise tbUcitajRacun must be the empty one, so the
                // button is disabled until text is typed again.
                MSG.ShowDialog("Morate unijeti šifru kupca i broj računa!", Resources.nobc, System.Drawing.Color.DarkRed, Resources.Stop64, "Stop!");
                if (tbKupac.Text == "") { tbKupac.Select(); return; }
                btnUcitajRacun.Enabled = false;
                tbUcitajRacun.Select();
            }
        }
        /// <summary>
        /// Keeps the load button enabled exactly when tbUcitajRacun has text. lblSkladiste_MouseUp
        /// uses that state to decide whether list toggling is allowed.
        /// </summary>
        private void tbUcitajRacun_TextChanged(object sender, EventArgs e)
        {
            if (tbUcitajRacun.Text != "") { btnUcitajRacun.Enabled = true; }
            else { btnUcitajRacun.Enabled = false; }
        }
        // Otvaranje dokumenta
        private void OtvoriDokument(int brojdok, int brojint, int skladisteOD, int skladisteZA, int zavrsena, string DTD)
        {
            string radnja, nazivSkladista;

            // Looks up the header's Opis2 in local BOSkladiste, keyed by company 1, current year,
            // both stores, Broj and BrojInt. ExecuteScalar returns null when no row matches, so
            // ToString throws and the catch falls back to the ZA store number as text.
            using (SqlCommand a = new SqlCommand("select Opis2 from BOSkladiste where BrojPoduzeca = 1 and GodinaKnj = " + DateTime.Now.Year + " and OdSkl = " + skladisteOD + " and ZaSkl = " + skladisteZA + " and Broj = " + brojdok + " and BrojInt = " + brojint, konl))
            {
                // If ExecuteScalar throws after Open, the Close in this try never runs. The next
                // Open on konl then fails too, and that failure also ends in the fallback.
                try { konl.Open(); radnja = a.ExecuteScalar().ToString(); konl.Close(); }
                catch (Exception) { radnja = skladisteZA.ToString(); }
            }
            // The same lookup for Opis1, which falls back to the OD store number.
            using (SqlCommand b = new SqlCommand("select Opis1 from BOSkladiste where BrojPoduzeca = 1 and GodinaKnj = " + DateTime.Now.Year + " and OdSkl = " + skladisteOD + " and ZaSkl = " + skladisteZA + " and Broj = " + brojdok + " and BrojInt = " + brojint, konl))
            {
                try { konl.Open(); nazivSkladista = b.ExecuteScalar().ToString(); konl.Close(); }
                catch (Exception) { nazivSkladista = skladisteOD.ToString(); }
            }
            // Hides this form and opens the document form modally, passing the current Opcija and
            // SSkl along. TabMode chooses TPrijenosnica over Prijenosnica with the same arguments.
            if (!Prijava.TabMode) { Hide(); Prijenosnica PN = new Prijenosnica(Operater, brojdok, brojint, skladisteOD, skladisteZA, radnja, nazivSkladista, zavrsena, Opcija, SSkl, DTD); PN.ShowDialog(); }
            else { Hide(); TPrijenosnica TPN = new TPrijenosnica(Operater, brojdok, brojint, skladisteOD, skladisteZA, radnja, nazivSkladista, zavrsena, Opcija, SSkl, DTD); TPN.ShowDialog(); }
        }

        //----------------------------------- BACKGROUND WORKER --------------------------------------------------
        private void bgwUcitaj_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs one SQL script on konl that reads the remote tables through four-part names
            // [Prijava.RServer].Prijava.RBaza.dbo.Table, so the local server itself fetches the
            // remote rows. Errors are not thrown out of this handler; each catch stores its
            // message in greska for the completion handler.
            string ucitaj = "";
            switch (Opcija)
            {
                case 1:
                    ucitaj = "DECLARE @ImaGresku int; SET @ImaGresku = 0; BEGIN TRANSACTION" + Environment.NewLine +
                             "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                             "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                             "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                             "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                             "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                             "DECLARE @Datum smalldatetime SET @Datum = '" + DateTime.Now.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                             "DECLARE @Opis1 nvarchar(250) SELECT @Opis1 = ISNULL(ImeKomit1, '') FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.KOMITENT WHERE SifKomit = @OdSkl" + Environment.NewLine +
                             "DECLARE @Opis2 nvarchar(250) SELECT @Opis2 = ISNULL(ImeKomit1, '') FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.KOMITENT WHERE SifKomit = @ZaSkl" + Environment.NewLine +
                             "DECLARE @Broj int SET @Broj = (SELECT ISNULL(max(Broj), 0) + 1 FROM BOSkladiste WHERE GodinaKnj = @GK AND OdSkl = @OdSkl AND BrojPoduzeca = @BP AND ZaSkl = @ZaSkl)" + Environment.NewLine +
                             "DECLARE @OP nvarchar(10) SET @OP = @Operater" + Environment.NewLine +
                             "DECLARE @VI datetime SET @VI = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "'" + Environment.NewLine +
                             "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                             "DECLARE @OPC int SET @OPC = 1" + Environment.NewLine +
                             "INSERT INTO BOSkladiste VALUES(@BP, @BI, @Broj, @GK, @OdSkl, @ZaSkl, @Datum, @Opis1, @Opis2, 1, 0, @OP, @OPC) IF(@@ERROR != 0) SET @ImaGresku = 1" + Environment.NewLine +
                             "INSERT INTO BOSkladisteS(BrojPoduzeca, BrojInt,  Broj,  GodinaKnj, OdSkl, ZaSkl, SifraMat, NazivMat, BarCode, Grupa, Proizvođač, Dobavljač, Količina, Izdato, Operater, RedniBroj, VI, JedCijena, Rabat, StopaPP, TBroj, TBrojUsl, Cijena, Proknjizen, Storniran, ObračunatiPorez, IspisOpisaArtikla, RB, StopaPU, NabCijena, MT, Oznaka1, Rok_Ozn2, Rabat2, Duzina, Precnik, OpisStavke)" + Environment.NewLine +
                             "SELECT @BP AS BrojPoduzeca, @BI AS BrojInt, @Broj AS Broj, @GK AS GodinaKnj, MOTPREM.BrojSklad AS OdSkl, MOTPREM.ŠifraKom AS ZaSkl, MOTPREMS.SifraMat, SIFMAT.NazivMat, ISNULL(SIFMAT.BarCode, 0) + ' ' + ISNULL((SELECT BarCode + ' ' FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.SifmatBC where SIFMAT.ŠifraMat = SifmatBC.ŠifraMat ORDER BY BarCode FOR XML PATH('')), '') AS BarCode, SIFMAT.Grupa, ISNULL(SIFMAT.Proizvođač, '') AS Proizvođač, ISNULL(SIFMAT.Dobavljač, '') AS Dobavljač, CAST(SUM(MOTPREMS.Količina) AS int) AS Količina, 0 AS Izdato, @OP AS Operater, ROW_NUMBER() OVER(ORDER BY ISNULL(SIFMAT.ŠifraMat, '') ASC) AS RedniBroj, @VI AS VI, " +
                             "MOTPREMS.JedCijena, MOTPREMS.Rabat, MOTPREMS.StopaPP, MOTPREMS.T_BROJ AS TBroj, MOTPREMS.T_Usluge AS TBrojUsl, MOTPREMS.Cijena, MOTPREMS.Proknjizen, MOTPREMS.Storniran, MOTPREMS.ObračunatiPorez, MOTPREMS.IspisOpisaArtikla, 0 AS RB, MOTPREMS.StopaPU, MOTPREMS.NabCijena, MOTPREMS.MT, MOTPREMS.Oznaka1, MOTPREMS.Rok_Ozn2, MOTPREMS.Rabat2, MOTPREMS.Duzina, MOTPREMS.Precnik, MOTPREMS.OpisStavke" + Environment.NewLine +
                             "FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.MOTPREMS LEFT OUTER JOIN" + Environment.NewLine +
                             "[" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.SIFMAT ON MOTPREMS.BrojPoduzeca = SIFMAT.BrojPoduzeca AND MOTPREMS.SifraMat = SIFMAT.ŠifraMat LEFT OUTER JOIN" + Environment.NewLine +
                             "[" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.MOTPREM ON MOTPREMS.BrojPoduzeca = MOTPREM.BrojPoduzeca AND MOTPREMS.BrojSklad = MOTPREM.BrojSklad AND MOTPREMS.GodinaKnj = MOTPREM.GodinaKnj AND MOTPREMS.BrojOtprem = MOTPREM.BrojOtprem" + Environment.NewLine +
                             "WHERE(MOTPREMS.BrojPoduzeca = @BP) AND(MOTPREMS.GodinaKnj = @GK) AND(MOTPREMS.BrojSklad = @OdSkl) AND(MOTPREMS.BrojOtprem = @BI)" + Environment.NewLine +
                             "GROUP BY MOTPREMS.BrojSklad, MOTPREM.ŠifraKom, MOTPREMS.SifraMat, SIFMAT.NazivMat, ISNULL(SIFMAT.BarCode, 0), SIFMAT.ŠifraMat, SIFMAT.Grupa, ISNULL(SIFMAT.Proizvođač, ''), ISNULL(SIFMAT.Dobavljač, ''), MOTPREMS.JedCijena, MOTPREMS.Rabat, MOTPREMS.StopaPP, MOTPREMS.T_BROJ, MOTPREMS.T_Usluge, MOTPREMS.Cijena, MOTPREMS.Proknjizen, MOTPREMS.Storniran, MOTPREMS.ObračunatiPorez, MOTPREMS.IspisOpisaArtikla, MOTPREMS.StopaPU, MOTPREMS.NabCijena, MOTPREMS.MT, MOTPREMS.Oznaka1, MOTPREMS.Rok_Ozn2, MOTPREMS.Rabat2, MOTPREMS.Duzina, MOTPREMS.Precnik, MOTPREMS.OpisStavke, MOTPREM.BrojSklad" + Environment.NewLine +
                             "ORDER BY SifraMat" + Environment.NewLine +
                             "IF(@@ERROR != 0) SET @ImaGresku = 1 IF @ImaGresku > 0 ROLLBACK TRANSACTION ELSE COMMIT TRANSACTION";
                    break;
                case 2:
                    // Differs from option 1 in three ways: the header date is @DT from dtpRN
                    // instead of today's @Datum, the lines are filtered on ROTPREMS.DatumOtprem =
                    // @DT, and OdSkl and ZaSkl come from the variables instead of the remote
                    // header columns.
                    ucitaj = "DECLARE @ImaGresku int; SET @ImaGresku = 0; BEGIN TRANSACTION" + Environment.NewLine +
                             "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                             "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                             "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                             "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                             "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                             "DECLARE @Datum smalldatetime SET @Datum = '" + DateTime.Now.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                             "DECLARE @Opis1 nvarchar(250) SELECT @Opis1 = ISNULL(ImeKomit1, '') FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.KOMITENT WHERE SifKomit = @OdSkl" + Environment.NewLine +
                             "DECLARE @Opis2 nvarchar(250) SELECT @Opis2 = ISNULL(ImeKomit1, '') FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.KOMITENT WHERE SifKomit = @ZaSkl" + Environment.NewLine +
                             "DECLARE @Broj int SET @Broj = (SELECT ISNULL(max(Broj), 0) + 1 FROM BOSkladiste WHERE GodinaKnj = @GK AND OdSkl = @OdSkl AND BrojPoduzeca = @BP AND ZaSkl = @ZaSkl)" + Environment.NewLine +
                             "DECLARE @OP nvarchar(10) SET @OP = @Operater" + Environment.NewLine +
                             "DECLARE @VI datetime SET @VI = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "'" + Environment.NewLine +
                             "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                             "DECLARE @OPC int SET @OPC = 2" + Environment.NewLine +
                             "INSERT INTO BOSkladiste VALUES(@BP, @BI, @Broj, @GK, @OdSkl, @ZaSkl, @DT, @Opis1, @Opis2, 1, 0, @OP, @OPC) IF(@@ERROR != 0) SET @ImaGresku = 1" + Environment.NewLine +
                             "INSERT INTO BOSkladisteS(BrojPoduzeca, BrojInt, Broj, GodinaKnj, OdSkl, ZaSkl, SifraMat, NazivMat, BarCode, Grupa, Proizvođač, Dobavljač, Količina, Izdato, Operater, RedniBroj, VI, RB, JedCijena, Cijena, Proknjizen, Storniran, TBroj, TBrojUsl, NabCijena, Napomena, DatumOtprem, Rabat, Rabat2, StopaPP, Porez, PorezNaPotr, ObračunatiPorez, IzMM, RUC)" + Environment.NewLine +
                             "SELECT @BP AS BrojPoduzeca, @BI AS BrojInt, @Broj AS Broj, @GK AS GodinaKnj, @OdSkl AS OdSkl, @ZaSkl AS ZaSkl, ROTPREMS.SifraMat, SIFMAT.NazivMat, ISNULL(SIFMAT.BarCode, 0) + ' ' + ISNULL((SELECT BarCode + ' ' FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.SifmatBC where SIFMAT.ŠifraMat = SifmatBC.ŠifraMat ORDER BY BarCode FOR XML PATH('')), '') AS BarCode, SIFMAT.Grupa, ISNULL(SIFMAT.Proizvođač, '') AS Proizvođač, ISNULL(SIFMAT.Dobavljač, '') AS Dobavljač, CAST(SUM(ROTPREMS.Količina) AS int) AS Količina, 0 AS Izdato, @OP AS Operater, ROW_NUMBER() OVER(ORDER BY ISNULL(SIFMAT.ŠifraMat, '') ASC) AS RedniBroj, @VI AS VI, " +
                             "0 AS RB, ROTPREMS.JedCijena, ROTPREMS.Cijena, ROTPREMS.Proknjizen, ROTPREMS.Storniran, ROTPREMS.TBroj, ROTPREMS.TBrojUsl, ROTPREMS.NabCijena, ROTPREMS.Napomena, ROTPREMS.DatumOtprem, ROTPREMS.Rabat, ROTPREMS.Rabat2, ROTPREMS.StopaPP, ROTPREMS.Porez, ROTPREMS.PorezNaPotr, ROTPREMS.ObračunatiPorez, ROTPREMS.IzMM, ROTPREMS.RUC" + Environment.NewLine +
                             "FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.ROTPREMS LEFT OUTER JOIN" + Environment.NewLine +
                             "[" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.SIFMAT ON ROTPREMS.BrojPoduzeca = SIFMAT.BrojPoduzeca AND ROTPREMS.SifraMat = SIFMAT.ŠifraMat LEFT OUTER JOIN" + Environment.NewLine +
                             "[" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.ROTPREM ON ROTPREMS.BrojPoduzeca = ROTPREM.BrojPoduzeca AND ROTPREMS.BrojSklad = ROTPREM.BrojSklad AND ROTPREMS.GodinaKnj = ROTPREM.GodinaKnj AND ROTPREMS.BrojOtprem = ROTPREM.BrojOtprem AND ROTPREMS.DatumOtprem = ROTPREM.DatumOtprem" + Environment.NewLine +
                             "WHERE(ROTPREMS.BrojPoduzeca = @BP) AND(ROTPREMS.GodinaKnj = @GK) AND(ROTPREMS.BrojSklad = @OdSkl) AND(ROTPREMS.BrojOtprem = @BI) AND(ROTPREMS.DatumOtprem = @DT)" + Environment.NewLine +
                             "GROUP BY ROTPREMS.BrojSklad, ROTPREM.ŠifraKom, ROTPREMS.SifraMat, SIFMAT.NazivMat, ISNULL(SIFMAT.BarCode, 0), SIFMAT.ŠifraMat, SIFMAT.Grupa, ISNULL(SIFMAT.Proizvođač, ''), ISNULL(SIFMAT.Dobavljač, ''), ROTPREMS.JedCijena, ROTPREMS.Cijena, ROTPREMS.Proknjizen, ROTPREMS.Storniran, ROTPREMS.TBroj, ROTPREMS.TBrojUsl, ROTPREMS.NabCijena, ROTPREMS.Napomena, ROTPREMS.DatumOtprem, ROTPREMS.Rabat, ROTPREMS.Rabat2, ROTPREMS.StopaPP, ROTPREMS.Porez, ROTPREMS.PorezNaPotr, ROTPREMS.ObračunatiPorez, ROTPREMS.IzMM, ROTPREMS.RUC" + Environment.NewLine +
                             "ORDER BY SifraMat" + Environment.NewLine +
                             "IF(@@ERROR != 0) SET @ImaGresku = 1 IF @ImaGresku > 0 ROLLBACK TRANSACTION ELSE COMMIT TRANSACTION";
                    break;
                case 3:
                    // Reads MPRIMOPS joined to MPRIMOP on SifSklad1, copies fewer price columns
                    // than the other cases, and writes the variables as OdSkl and ZaSkl.
                    ucitaj = "DECLARE @ImaGresku int; SET @ImaGresku = 0; BEGIN TRANSACTION" + Environment.NewLine +
                             "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                             "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                             "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                             "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                             "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                             "DECLARE @Datum smalldatetime SET @Datum = '" + DateTime.Now.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                             "DECLARE @Opis1 nvarchar(250) SELECT @Opis1 = ISNULL(ImeKomit1, '') FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.KOMITENT WHERE SifKomit = @OdSkl" + Environment.NewLine +
                             "DECLARE @Opis2 nvarchar(250) SELECT @Opis2 = ISNULL(ImeKomit1, '') FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.KOMITENT WHERE SifKomit = @ZaSkl" + Environment.NewLine +
                             "DECLARE @Broj int SET @Broj = (SELECT ISNULL(max(Broj), 0) + 1 FROM BOSkladiste WHERE GodinaKnj = @GK AND OdSkl = @OdSkl AND BrojPoduzeca = @BP AND ZaSkl = @ZaSkl)" + Environment.NewLine +
                             "DECLARE @OP nvarchar(10) SET @OP = @Operater" + Environment.NewLine +
                             "DECLARE @VI datetime SET @VI = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "'" + Environment.NewLine +
                             "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                             "DECLARE @OPC int SET @OPC = 3" + Environment.NewLine +
                             "INSERT INTO BOSkladiste values (@BP, @BI, @Broj, @GK, @OdSkl, @ZaSkl, @Datum, @Opis1, @Opis2, 1, 0, @OP, @OPC) IF(@@ERROR != 0) SET @ImaGresku = 1" + Environment.NewLine +
                             "INSERT INTO BOSkladisteS(BrojPoduzeca, BrojInt, Broj, GodinaKnj, OdSkl, ZaSkl, SifraMat, NazivMat, BarCode, Grupa, Proizvođač, Dobavljač, Količina, Izdato, Operater, RedniBroj, VI, RB, JedCijena, Proknjizen, Storniran, NabCijena, Oznaka1, Rok_Ozn2)" + Environment.NewLine +
                             "SELECT @BP AS BrojPoduzeca, @BI AS BrojInt, @Broj AS Broj, @GK AS GodinaKnj, @OdSkl AS OdSkl, @ZaSkl AS ZaSkl, MPRIMOPS.SifraMat, SIFMAT.NazivMat, ISNULL(SIFMAT.BarCode, 0) + ' ' + ISNULL((SELECT BarCode + ' ' FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.SifmatBC WHERE SIFMAT.ŠifraMat = SifmatBC.ŠifraMat ORDER BY BarCode FOR XML PATH('')), '') AS BarCode, SIFMAT.Grupa, ISNULL(SIFMAT.Proizvođač, '') AS Proizvođač, ISNULL(SIFMAT.Dobavljač, '') AS Dobavljač, CAST(SUM(MPRIMOPS.Količina) AS int) AS Količina, 0 AS Izdato, @OP AS Operater, ROW_NUMBER() OVER(ORDER BY ISNULL(SIFMAT.ŠifraMat, '') ASC) AS RedniBroj, @VI AS VI, 0 AS RB, MPRIMOPS.JedCijena, MPRIMOPS.Proknjizen, MPRIMOPS.Storniran, MPRIMOPS.NabCijena, MPRIMOPS.Oznaka1, MPRIMOPS.Rok_Ozn2" + Environment.NewLine +
                             "FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.MPRIMOPS LEFT OUTER JOIN" + Environment.NewLine +
                             "[" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.SIFMAT ON MPRIMOPS.BrojPoduzeca = SIFMAT.BrojPoduzeca AND MPRIMOPS.SifraMat = SIFMAT.ŠifraMat LEFT OUTER JOIN" + Environment.NewLine +
                             "[" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.MPRIMOP ON MPRIMOPS.BrojPoduzeca = MPRIMOP.BrojPoduzeca AND MPRIMOPS.BrojSklad = MPRIMOP.SifSklad1 AND MPRIMOPS.GodinaKnj = MPRIMOP.GodinaKnj AND MPRIMOPS.BrojPrimop = MPRIMOP.BrojPrimop" + Environment.NewLine +
                             "WHERE(MPRIMOPS.BrojPoduzeca = @BP) AND(MPRIMOPS.GodinaKnj = @GK) AND(MPRIMOPS.BrojSklad = @OdSkl) AND(MPRIMOPS.BrojPrimop = @BI)" + Environment.NewLine +
                             "GROUP BY MPRIMOPS.BrojSklad, MPRIMOP.SifSklad1, MPRIMOPS.SifraMat, SIFMAT.NazivMat, ISNULL(SIFMAT.BarCode, 0), SIFMAT.ŠifraMat, SIFMAT.Grupa, ISNULL(SIFMAT.Proizvođač, ''), ISNULL(SIFMAT.Dobavljač, ''), MPRIMOPS.JedCijena, MPRIMOPS.Proknjizen, MPRIMOPS.Storniran, MPRIMOPS.NabCijena, MPRIMOPS.Oznaka1, MPRIMOPS.Rok_Ozn2" + Environment.NewLine +
                             "ORDER BY SifraMat" + Environment.NewLine +
                             "IF(@@ERROR != 0) SET @ImaGresku = 1 IF @ImaGresku > 0 ROLLBACK TRANSACTION ELSE COMMIT TRANSACTION";
                    break;
                case 4:
                    // Reads MOtpremDiskontS and MOtpremDiskont the same way as option 1, with
                    // OdSkl and ZaSkl taken from the remote header's BrojSklad and ŠifraKom.
                    ucitaj = "DECLARE @ImaGresku int; SET @ImaGresku = 0; BEGIN TRANSACTION" + Environment.NewLine +
                             "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                             "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                             "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                             "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                             "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                             "DECLARE @Datum smalldatetime SET @Datum = '" + DateTime.Now.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                             "DECLARE @Opis1 nvarchar(250) SELECT @Opis1 = ISNULL(ImeKomit1, '') FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.KOMITENT WHERE SifKomit = @OdSkl" + Environment.NewLine +
                             "DECLARE @Opis2 nvarchar(250) SELECT @Opis2 = ISNULL(ImeKomit1, '') FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.KOMITENT WHERE SifKomit = @ZaSkl" + Environment.NewLine +
                             "DECLARE @Broj int SET @Broj = (SELECT ISNULL(max(Broj), 0) + 1 FROM BOSkladiste WHERE GodinaKnj = @GK AND OdSkl = @OdSkl AND BrojPoduzeca = @BP AND ZaSkl = @ZaSkl)" + Environment.NewLine +
                             "DECLARE @OP nvarchar(10) SET @OP = @Operater" + Environment.NewLine +
                             "DECLARE @VI datetime SET @VI = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "'" + Environment.NewLine +
                             "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                             "DECLARE @OPC int SET @OPC = 4" + Environment.NewLine +
                             "INSERT INTO BOSkladiste VALUES(@BP, @BI, @Broj, @GK, @OdSkl, @ZaSkl, @Datum, @Opis1, @Opis2, 1, 0, @OP, @OPC) IF(@@ERROR != 0) SET @ImaGresku = 1" + Environment.NewLine +
                             "INSERT INTO BOSkladisteS(BrojPoduzeca, BrojInt,  Broj,  GodinaKnj, OdSkl, ZaSkl, SifraMat, NazivMat, BarCode, Grupa, Proizvođač, Dobavljač, Količina, Izdato, Operater, RedniBroj, VI, JedCijena, Cijena, Proknjizen, Storniran, TBroj, TBrojUsl, NabCijena, Rabat, StopaPP, StopaPU, ObračunatiPorez, Oznaka1, Rok_Ozn2, IspisOpisaArtikla)" + Environment.NewLine +
                             "SELECT @BP AS BrojPoduzeca, @BI AS BrojInt, @Broj AS Broj, @GK AS GodinaKnj, MOtpremDiskont.BrojSklad AS OdSkl, MOtpremDiskont.ŠifraKom AS ZaSkl, MOtpremDiskontS.SifraMat, SIFMAT.NazivMat, ISNULL(SIFMAT.BarCode, 0) + ' ' + ISNULL((SELECT BarCode + ' ' FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.SifmatBC where SIFMAT.ŠifraMat = SifmatBC.ŠifraMat ORDER BY BarCode FOR XML PATH('')), '') AS BarCode, SIFMAT.Grupa, ISNULL(SIFMAT.Proizvođač, '') AS Proizvođač, ISNULL(SIFMAT.Dobavljač, '') AS Dobavljač, CAST(SUM(MOtpremDiskontS.Količina) AS int) AS Količina, 0 AS Izdato, @OP AS Operater, ROW_NUMBER() OVER(ORDER BY ISNULL(SIFMAT.ŠifraMat, '') ASC) AS RedniBroj, @VI AS VI, " +
                             "MOtpremDiskontS.JedCijena, MOtpremDiskontS.Cijena, MOtpremDiskontS.Proknjizen, MOtpremDiskontS.Storniran, MOtpremDiskontS.T_BROJ AS TBroj, MOtpremDiskontS.T_Usluge AS TBrojUsl, MOtpremDiskontS.NabCijena, MOtpremDiskontS.Rabat, MOtpremDiskontS.StopaPP, MOtpremDiskontS.StopaPU, MOtpremDiskontS.ObračunatiPorez, MOtpremDiskontS.Oznaka1, MOtpremDiskontS.Rok_Ozn2, MOtpremDiskontS.IspisOpisaArtikla" + Environment.NewLine +
                             "FROM [" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.MOtpremDiskontS LEFT OUTER JOIN" + Environment.NewLine +
                             "[" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.SIFMAT ON MOtpremDiskontS.BrojPoduzeca = SIFMAT.BrojPoduzeca AND MOtpremDiskontS.SifraMat = SIFMAT.ŠifraMat LEFT OUTER JOIN" + Environment.NewLine +
                             "[" + Prijava.RServer + "]." + Prijava.RBaza + ".dbo.MOtpremDiskont ON MOtpremDiskontS.BrojPoduzeca = MOtpremDiskont.BrojPoduzeca AND MOtpremDiskontS.BrojSklad = MOtpremDiskont.BrojSklad AND MOtpremDiskontS.GodinaKnj = MOtpremDiskont.GodinaKnj AND MOtpremDiskontS.BrojOtprem = MOtpremDiskont.BrojOtprem" + Environment.NewLine +
                             "WHERE(MOtpremDiskontS.BrojPoduzeca = @BP) AND(MOtpremDiskontS.GodinaKnj = @GK) AND(MOtpremDiskontS.BrojSklad = @OdSkl) AND(MOtpremDiskontS.BrojOtprem = @BI)" + Environment.NewLine +
                             "GROUP BY MOtpremDiskontS.BrojSklad, MOtpremDiskont.ŠifraKom, MOtpremDiskontS.SifraMat, SIFMAT.NazivMat, ISNULL(SIFMAT.BarCode, 0), SIFMAT.ŠifraMat, SIFMAT.Grupa, ISNULL(SIFMAT.Proizvođač, ''), ISNULL(SIFMAT.Dobavljač, ''), MOtpremDiskontS.JedCijena, MOtpremDiskontS.Rabat, MOtpremDiskontS.StopaPP, MOtpremDiskontS.T_BROJ, MOtpremDiskontS.T_Usluge, MOtpremDiskontS.Cijena, MOtpremDiskontS.Proknjizen, MOtpremDiskontS.Storniran, MOtpremDiskontS.ObračunatiPorez, MOtpremDiskontS.IspisOpisaArtikla, MOtpremDiskontS.StopaPU, MOtpremDiskontS.NabCijena, MOtpremDiskontS.Oznaka1, MOtpremDiskontS.Rok_Ozn2, MOtpremDiskont.BrojSklad" + Environment.NewLine +
                             "ORDER BY SifraMat" + Environment.NewLine +
                             "IF(@@ERROR != 0) SET @ImaGresku = 1 IF @ImaGresku > 0 ROLLBACK TRANSACTION ELSE COMMIT TRANSACTION";
                    break;
            }
            // Built here, so @Kupac and @Racun are read from the text boxes on the worker thread.
            // Those boxes are disabled for the whole run.
            SqlCommand komanda = NovaKomanda(ucitaj, konl);
            // A failed Open only sets greska. The ExecuteNonQuery below then fails on the closed
            // connection and overwrites greska with its own message, so the user sees that second
            // text.
            try { konl.Open(); }
            catch (Exception error) { greska = error.Message; }
            try
            {
                gbSifarnici.Enabled = false;
                gbSpisak.Enabled = false;
                // One round trip runs the whole transaction script. The button shows "Gotovo!"
                // only if no exception reached the client.
                komanda.ExecuteNonQuery();
                btnUcitajRacun.Text = "Gotovo!";
            }
            catch (Exception errorx) { greska = errorx.Message; }
            // A Close failure also overwrites greska, so the completion handler takes the error
            // branch even after a committed script.
            try { konl.Close(); }
            catch (Exception errort) { greska = errort.Message; }
        }
        /// <summary>
        /// Raised on the UI thread after DoWork returns. It decides from greska alone; e.Error is
        /// never read, because DoWork catches its own exceptions. Both branches turn the controls
        /// back on, reload the list of unfinished documents for the current Opcija and SSkl, and
        /// clear both text boxes.
        /// </summary>
        private void bgwUcitaj_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On success, marks the remote source document 'U izradi'. The third check in
            // btnUcitajRacun_Click then stops the same document from being loaded twice.
            if (greska == "ne")
            {
                string azuriraj = "";
                switch (Opcija)
                {
                    case 1:
                        // Option 1 writes the mark into MOTPREM.Napomena, using the same keys as
                        // the checks without the date.
                        azuriraj = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "UPDATE MOTPREM SET Napomena = 'U izradi' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                        break;
                    case 2:
                        // Option 2 writes into ROTPREM.Narudžba and also matches DatumOtprem =
                        // @DT, the same date filter as its checks.
                        azuriraj = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "UPDATE ROTPREM SET Narudžba = 'U izradi' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND DatumOtprem = @DT AND BrojOtprem = @BI";
                        break;
                    case 3:
                        // Option 3 writes into MPRIMOP.Opis, keyed by SifSklad1 and SifSklad2.
                        azuriraj = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "UPDATE MPRIMOP SET Opis = 'U izradi' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND SifSklad2 = @ZaSkl AND BrojPrimop = @BI";
                        break;
                    case 4:
                        // Option 4 writes into MOtpremDiskont.Napomena.
                        azuriraj = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                                   "DECLARE @OdSkl int SET @OdSkl = " + SSkl + Environment.NewLine +
                                   "DECLARE @ZaSkl int SET @ZaSkl = @Kupac" + Environment.NewLine +
                                   "DECLARE @GK int SET @GK = " + DateTime.Now.Year + Environment.NewLine +
                                   "DECLARE @DT datetime SET @DT = '" + dtpRN.Value.ToString("yyyy-MM-dd") + "'" + Environment.NewLine +
                                   "DECLARE @BI int SET @BI = @Racun" + Environment.NewLine +
                                   "UPDATE MOtpremDiskont SET Napomena = 'U izradi' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                        break;
                }
                // The text boxes still hold the values used by the checks and the copy, because
                // they were disabled during the run and are cleared only further down.
                SqlCommand azur = NovaKomanda(azuriraj, konr);
                try { konr.Open(); }
                catch (Exception erroraz) { MSG.ShowDialog("Greška u povezivanju na glavni server: " + Environment.NewLine + erroraz, Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
                try { azur.ExecuteNonQuery(); }
                catch (Exception erroraz) { MSG.ShowDialog("Greška u izmjeni opisa dokumenta broj: " + tbUcitajRacun.Text + " za " + tbKupac.Text + " na glavnom serveru: " + Environment.NewLine + erroraz, Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
                try { konr.Close(); }
                catch (Exception errorkon) { MSG.ShowDialog("Greška u prekidu veze sa glavnim serverom: " + Environment.NewLine + errorkon, Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
                // Shown after the UPDATE whether or not it succeeded, because its failures are
                // only reported in their own messages above. In that case the local copy exists
                // but the remote mark may be missing.
                MSG.ShowDialog("Gotovo učitavanje dokumenta broj: " + tbUcitajRacun.Text + " za " + tbKupac.Text, Resources.beep, System.Drawing.Color.Blue, Resources.Information64, "Informacija");
                btnUcitajRacun.Text = "Učitaj račun";
                gbSifarnici.Enabled = true;
                gbSpisak.Enabled = true;
                bnSpisak.Enabled = true;
                // Reloads with opc 0, so after a load the grid always shows the unfinished list,
                // even if the finished list was on screen before.
                PopuniInit(0, Opcija, SSkl);
                PopuniDT();
                tbKupac.Clear();
                tbUcitajRacun.Clear();
                tbKupac.Focus();
            }
            else
            {
                // The script's transaction rolls back on a SQL error. greska holds the last
                // exception message from DoWork, and the remote document keeps its status because
                // no UPDATE runs on this branch.
                MSG.ShowDialog("Dokument nije prebačen, pokušajte ponovno!" + Environment.NewLine + "Greška: " + Environment.NewLine + greska, Resources.nobc, System.Drawing.Color.Orange, Resources.Warning64, "Upozorenje!");
                btnUcitajRacun.Text = "Učitaj račun";
                gbSifarnici.Enabled = true;
                gbSpisak.Enabled = true;
                bnSpisak.Enabled = true;
                PopuniInit(0, Opcija, SSkl);
                PopuniDT();
                tbKupac.Clear();
                tbUcitajRacun.Clear();
                tbKupac.Focus();
            }
        }
        //----------------------------------- BACKGROUND WORKER --------------------------------------------------
        private void tbUcitajRacun_KeyPress(object sender, KeyPressEventArgs e) { if (!(char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar))) { e.Handled = true; } }
        /// <summary>
        /// Enter in a non-empty tbUcitajRacun moves focus to the load button, so a second Enter (or
        /// a click) starts the load.
        /// </summary>
        private void tbUcitajRacun_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return) && tbUcitajRacun.Text != "") { btnUcitajRacun.Enabled = true; btnUcitajRacun.Select(); }
        }
        /// <summary>
        /// Opens the selected row. MultiSelect is off and FullRowSelect is on, so at most one row
        /// is ever selected; with none selected a warning is shown.
        /// </summary>
        private void btnOtvori_Click(object sender, EventArgs e)
        {
            if (dgSpisak != null && dgSpisak.SelectedRows.Count == 1)
            {
                // Reads cells by position in PopuniInit's column order: 0 Broj, 1 Račun (cast to
                // nvarchar in SQL, hence parsed from text), 2 OD and 3 ZA.
                int brojdok = Convert.ToInt32(dgSpisak.CurrentRow.Cells[0].Value.ToString());
                int brojint = Convert.ToInt32(dgSpisak.CurrentRow.Cells[1].Value.ToString());
                int skladOD = Convert.ToInt32(dgSpisak.CurrentRow.Cells[2].Value.ToString());
                int skladZA = Convert.ToInt32(dgSpisak.CurrentRow.Cells[3].Value.ToString());
                // Zavrsena is a bit column, which arrives as a bool; Convert.ToInt32 turns true
                // into 1 and false into 0.
                int ZAV = Convert.ToInt32(dgSpisak.CurrentRow.Cells[5].Value);
                // The Datum cell is turned to text and parsed back with the current culture, then
                // passed on as yyyy-MM-dd, e.g. 2024-03-05.
                DateTime DAT = DateTime.Parse(dgSpisak.CurrentRow.Cells[8].Value.ToString());
                string DTDM = DAT.ToString("yyyy-MM-dd");
                OtvoriDokument(brojdok, brojint, skladOD, skladZA, ZAV, DTDM);
            }
            else { MSG.ShowDialog("Niste odabrali dokument za obradu!", Resources.nobc, System.Drawing.Color.Orange, Resources.Warning64, "Upozorenje!"); }
        }
        /// <summary>
        /// Paired with tbUcitajRacun_MouseUp: the on-screen keyboard opens on a tap in TabMode and
        /// closes when focus leaves this box.
        /// </summary>
        private void tbUcitajRacun_Leave(object sender, EventArgs e) { OnScreenKeyboard.Close(); }
        private void tbUcitajRacun_MouseUp(object sender, MouseEventArgs e) { if (Prijava.TabMode) { OnScreenKeyboard.Show(); } }
        //----------------------------------- BRISANJE DOKUMENTA --------------------------------------------------
        private void BrisanjeDokumenta(string BP, string BI, string Nr, string GK, string OdSkl, string ZaSkl)
        {
            // Deletes one local document: first its lines from BOSkladisteS, then its header from
            // BOSkladiste, both keyed by the same six values. The values arrive as strings and are
            // bound as parameters, so SQL Server converts them when it assigns them to the int
            // variables.
            int nr = 0;
            string command = "";
            command = "DECLARE @BP int SET @BP = @pBP " + Environment.NewLine +
                      "DECLARE @BrojInt int SET @BrojInt = @pBrojInt " + Environment.NewLine +
                      "DECLARE @Broj int SET @Broj = @pBroj " + Environment.NewLine +
                      "DECLARE @GK int SET @GK = @pGK " + Environment.NewLine +
                      "DECLARE @OdSkl int SET @OdSkl = @pOdSkl " + Environment.NewLine +
                      "DECLARE @ZaSkl int SET @ZaSkl = @pZaSkl " + Environment.NewLine +
                      "DELETE FROM BOSkladisteS WHERE BrojPoduzeca = @BP AND BrojInt = @BrojInt AND Broj = @Broj AND GodinaKnj = @GK AND OdSkl = @OdSkl AND ZaSkl = @ZaSkl " + Environment.NewLine +
                      "DELETE FROM BOSkladiste WHERE BrojPoduzeca = @BP AND BrojInt = @BrojInt AND Broj = @Broj AND GodinaKnj = @GK AND OdSkl = @OdSkl AND ZaSkl = @ZaSkl";
            SqlCommand comm;
            // A failed Open is reported, and ExecuteNonQuery then throws on the closed connection,
            // so the delete attempt ends in the catch below.
            try { konl.Open(); }
            catch (Exception errorkon) { MSG.ShowDialog("Greška spajanja: " + Environment.NewLine + errorkon.Message, Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
            comm = new SqlCommand(command, konl);
            comm.Parameters.AddWithValue("@pBP", BP);
            comm.Parameters.AddWithValue("@pBrojInt", BI);
            comm.Parameters.AddWithValue("@pBroj", Nr);
            comm.Parameters.AddWithValue("@pGK", GK);
            comm.Parameters.AddWithValue("@pOdSkl", OdSkl);
            comm.Parameters.AddWithValue("@pZaSkl", ZaSkl);
            try
            {
                // Without SET NOCOUNT, ExecuteNonQuery returns the rows affected by both DELETEs
                // added together.
                nr = comm.ExecuteNonQuery();

                // Takes one off for the header row. For example, a header with 7 lines gives 8,
                // and the message reports 7 lines. A total of 0 means nothing matched the keys.
                if (nr != 0) { nr = nr - 1; MSG.ShowDialog("Uspješno pobrisan 1 dokument sa " + nr + " stavki.", Resources.beep, System.Drawing.Color.Blue, Resources.Information64, "Informacija"); }
                else { MSG.ShowDialog("Dokument iz nekog razloga nije mogao biti obrisan.", Resources.beep, System.Drawing.Color.Orange, Resources.Warning64, "Upozorenje!"); }
            }
            catch (Exception err) { MSG.ShowDialog("Greška u proceduri brisanja dokumenata: " + Environment.NewLine + err.Message, Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
            try { konl.Close(); }
            catch (Exception errorkon) { MSG.ShowDialog("Greška prekida: " + Environment.NewLine + errorkon.Message, Resources.nobc, System.Drawing.Color.Red, Resources.Error64, "Greška!"); }
        }

        /// <summary>
        /// Deletes the selected row's document after confirmation, then reloads the same list
        /// (OSelect) so the grid drops the row.
        /// </summary>
        private void btnObrisiDokument_Click(object sender, EventArgs e)
        {
            if (dgSpisak != null && dgSpisak.SelectedRows.Count == 1)
            {
                // The delete goes ahead only when PromptDel.ShowDialog returns 1. The prompt shows
                // the row's Broj (cell 0) and ZA (cell 3).
                if (PromptDel.ShowDialog("Želite li obrisati izdatnicu br: " + dgSpisak.CurrentRow.Cells[0].Value.ToString() + " za skladište (CM): " + dgSpisak.CurrentRow.Cells[3].Value.ToString() + "?", "Da, želim.", "Ne, ne želim.") == 1)
                {
                    // Maps the cells to BrisanjeDokumenta's parameters: company "1", BrojInt from
                    // cell 1, Broj from 0, GodinaKnj from 7, OdSkl from 2 and ZaSkl from 3.
                    BrisanjeDokumenta("1", dgSpisak.CurrentRow.Cells[1].Value.ToString(), dgSpisak.CurrentRow.Cells[0].Value.ToString(), dgSpisak.CurrentRow.Cells[7].Value.ToString(), dgSpisak.CurrentRow.Cells[2].Value.ToString(), dgSpisak.CurrentRow.Cells[3].Value.ToString());
                    PopuniInit(OSelect, Opcija, SSkl);
                    PopuniDT();
                    tbUcitajRacun.Focus();
                }
                else { tbUcitajRacun.Focus(); }
            }
            else { MSG.ShowDialog("Niste odabrali dokument za brisanje!", Resources.nobc, System.Drawing.Color.Orange, Resources.Warning64, "Upozorenje!"); tbUcitajRacun.Focus(); }
        }
        //----------------------------------- BRISANJE DOKUMENTA --------------------------------------------------
        //----------------------------------- IZLAZAK IZ PROGRAMA -------------------------------------------------
        private void btnIzlazak_Click(object sender, EventArgs e)
        {
            // Opens the PWR form modally. This form stays open underneath, and closing it ends the
            // application through Application.Exit in Dokumenti_FormClosed.
            PWR pwr = new PWR();
            pwr.ShowDialog();
        }
        //----------------------------------- IZLAZAK IZ PROGRAMA -------------------------------------------------
        //------------------------------------ SORTIRANJE - GDV ---------------------------------------------------
        private void dgSpisak_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Sorts the whole of dtInit by the clicked column instead of only the page on screen.
            // Each click flips the direction shown by the header's sort glyph.
            DataGridView dataGridView = (DataGridView)sender;
            System.Windows.Forms.SortOrder sortOrder = System.Windows.Forms.SortOrder.None;
            // A header with no glyph or an ascending glyph sorts descending, and a descending one
            // sorts ascending. The first click on a column therefore gives descending order.
            if (dataGridView.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection == System.Windows.Forms.SortOrder.None ||
                dataGridView.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection == System.Windows.Forms.SortOrder.Ascending)
            { sortOrder = System.Windows.Forms.SortOrder.Descending; }
            else { sortOrder = System.Windows.Forms.SortOrder.Ascending; }
            // Passes the grid column's Name, which for generated columns is the DataTable column
            // name, e.g. Račun or OD. ReSortInit uses it as the DataView sort key.
            Sort(dataGridView.Columns[e.ColumnIndex].Name, sortOrder);
            // Set after Sort, because PopuniDT rebinds the grid inside Sort and the glyph has to
            // land on the column that is now shown. The next click reads it to pick the direction.
            dataGridView.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = sortOrder;
        }
        //------------------------------------ SORTIRANJE - GDV ---------------------------------------------------
        private void lblSkladiste_MouseUp(object sender, MouseEventArgs e)
        {
            // A right-click on the store label switches between the unfinished and the finished
            // list.
            if (e.Button == MouseButtons.Right)
            {
                // Allowed only while the load button is disabled, which normally means
                // tbUcitajRacun is empty and no load is being prepared.
                if (!btnUcitajRacun.Enabled)
                {
                    // PopuniInit stores its first argument in OSelect, so the two calls alternate
                    // between 0 and 1 on each right-click.
                    if (OSelect == 0) { PopuniInit(1, Opcija, SSkl); } else { PopuniInit(0, Opcija, SSkl); }
                    PopuniDT();
                }
            }
        }
        /// <summary>
        /// Each navigator button and the grid send focus back to tbUcitajRacun once the mouse is
        /// released, so the next digits typed go into that box.
        /// </summary>
        private void btnPocetak_MouseUp(object sender, MouseEventArgs e) { tbUcitajRacun.Focus(); }
        private void btnPrethodni_MouseUp(object sender, MouseEventArgs e) { tbUcitajRacun.Focus(); }
        private void btnNaredni_MouseUp(object sender, MouseEventArgs e) { tbUcitajRacun.Focus(); }
        private void btnKraj_MouseUp(object sender, MouseEventArgs e) { tbUcitajRacun.Focus(); }
        private void dgSpisak_MouseUp(object sender, MouseEventArgs e) { tbUcitajRacun.Focus(); }

        /// <summary>
        /// Reads the three properties of the selected anonymous entry and reloads the unfinished
        /// list for it. For example, picking "11 - Brza pošta" gives Opcija 2, SSkl 11 and the list
        /// filtered on OdSkl = 11 AND Opcija = 2.
        /// </summary>
        private void cbSkladiste_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The anonymous type has no name in code, so its properties are read by name through
            // reflection. The property names here must match the ones in PopuniListuSkladista.
            Opcija = int.Parse(cbSkladiste.SelectedItem.GetType().GetProperty("POpcija").GetValue(cbSkladiste.SelectedItem, null).ToString());
            NSkl = cbSkladiste.SelectedItem.GetType().GetProperty("NSkladista").GetValue(cbSkladiste.SelectedItem, null).ToString();
            SSkl = int.Parse(cbSkladiste.SelectedItem.GetType().GetProperty("SSkladista").GetValue(cbSkladiste.SelectedItem, null).ToString());
            PopuniInit(0, Opcija, SSkl);
            PopuniDT();
        }

        /// <summary>
        /// Lets through only digits and control keys such as Backspace, so typed input stays
        /// numeric for the int conversions in the SQL scripts.
        /// </summary>
        private void tbKupac_KeyPress(object sender, KeyPressEventArgs e) { if (!(char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar))) { e.Handled = true; } }
        /// <summary>
        /// Opens the on-screen keyboard when tbKupac is tapped in TabMode.
        /// </summary>
        private void tbKupac_MouseUp(object sender, MouseEventArgs e) { if (Prijava.TabMode) { OnScreenKeyboard.Show(); } }

        private void tbKupac_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in a non-empty tbKupac moves focus to tbUcitajRacun, which is the field that
            // needs filling next.
            if ((e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return) && tbKupac.Text != "") { tbUcitajRacun.Select(); }
        }

        /// <summary>
        /// Opens a new Status form modally on each click.
        /// </summary>
        private void tsbtnWiFiBAT_Click(object sender, EventArgs e) { Status fstat = new Status(); fstat.ShowDialog(); }
    }
}
