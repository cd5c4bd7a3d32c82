/*
 * Runs one stock-transfer document on a scanner screen. PopuniInit loads the document's lines from
 * the local BOSkladisteS into dtInit, and PopuniDT cuts that table into pages that bs binds to the
 * grid and the navigator. Scans in tbBC and edits in gbEdit go through DODAJ, which updates the
 * database row, the in-memory tables and the row colours. Zavrsi is reached by a right-button
 * release or a roughly four-second hold on btnZavrsi; it checks the totals and the connection,
 * then bgwZavrsi_DoWork validates the remote header and Prebaci copies the issued lines to the
 * remote detail table. bgwZavrsi_RunWorkerCompleted marks both headers as finished and closes the
 * form, and the Greska flag ("ne" or "da") carries the error state from step to step.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Reflection;
using ZendeRio.Properties;
using System.Net.NetworkInformation;
using WlanCheck;
using SortOrder = System.Windows.Forms.SortOrder;

namespace ZendeRio
{
    public partial class TPrijenosnica : Form
    {
        /// <summary>
        /// Local database connection: every read and write of the document lines in BOSkladisteS
        /// goes through it, and so does the final local header update. Each method opens it when
        /// needed and closes it again.
        /// </summary>
        SqlConnection konl = new SqlConnection(Prijava.konlText);
        /// <summary>
        /// Remote server connection, used by bgwZavrsi_DoWork, bgwZavrsi_RunWorkerCompleted and
        /// Prebaci for the header checks, the header update and the replacement of detail lines.
        /// </summary>
        SqlConnection konr = new SqlConnection(Prijava.konrText);
        SqlConnection kond = new SqlConnection(Prijava.kondText);
        /// <summary>
        /// Holds all lines of the document in query column order: SifraMat, BarCode, NazivMat,
        /// Količina, Izdato. It is the master copy: DODAJ and Zavrsi compute their totals from it,
        /// and ReSortInit replaces it with a sorted copy before building the pages again.
        /// </summary>
        private DataTable dtInit = new DataTable();
        /// <summary>
        /// Binds the list of pages to bnSpisak, so the navigator's position and its "od {0}" count
        /// refer to pages, not rows. Its PositionChanged handler swaps the table behind the grid.
        /// </summary>
        BindingSource bs = new BindingSource();
        /// <summary>
        /// Pages of dtInit, rebuilt by PopuniDT; each page is a clone holding at most
        /// Prijava.BrojRedova rows. IdiNaRed and DODAJ search them alongside dtInit.
        /// </summary>
        BindingList<DataTable> tabele = new BindingList<DataTable>();

        /// <summary>
        /// Written to the Operater column on each line update and on the local header when the
        /// document is finished.
        /// </summary>
        private string Operater;
        /// <summary>
        /// Broj, BI, OdSkl and ZaSkl identify the document in BOSkladisteS, together with company 1
        /// and the current year; BI is matched against BrojInt.
        /// </summary>
        private int Broj;
        private int BI;
        private int OdSkl;
        private int ZaSkl;
        private string Radnja;
        private string Skladiste;
        /// <summary>
        /// Greska is a text flag shared by all database steps: "ne" means no error and "da" is set
        /// after any failure, and each step checks it before running. Razlike is "nema" or "ima"
        /// and only feeds the final completion message.
        /// </summary>
        private string Greska, Razlike;
        /// <summary>
        /// 1 when the document was already finished when the form opened. The constructor then
        /// locks the entry controls, and the failure paths of the finishing run leave them locked.
        /// </summary>
        private int Zavrsena;
        /// <summary>
        /// Milliseconds btnZavrsi has been held, advanced by tmrZavrsi_Tick in steps of 1000.
        /// </summary>
        private int Vrijeme;
        /// <summary>
        /// Picks the remote table family in bgwZavrsi_DoWork, bgwZavrsi_RunWorkerCompleted and
        /// Prebaci: 1 MOTPREM, 2 ROTPREM, 3 MPRIMOP, 4 MOtpremDiskont. It is also handed back to
        /// the list form on close.
        /// </summary>
        private int Opcija;
        private int SSkl;
        private string DTD;

        /// <summary>
        /// Chooses the ordering for PopuniInit: 0 sorts by Proizvođač, 1 by Dobavljač. The Load
        /// handler reads it, so a caller sets it before the form is shown; the two menu items
        /// change it later.
        /// </summary>
        public int OSelect;

        public TPrijenosnica(string Operater, int Broj, int BI, int OdSkl, int ZaSkl, string Radnja, string Skladiste, int Zavrsena, int Opcija, int SSkl, string DTD)
        {
            // The controls must exist before lblDocInfo, the group boxes and nudKolicina are
            // touched below.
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

            // Builds the status bar text. For example, Broj 12, BI 345, OdSkl 1 and ZaSkl 7 give
            // "Dok.: 12/345 od: 1 za: 7 - " followed by the operator.
            lblDocInfo.Text = "Dok.: " + Broj.ToString() + "/" + BI.ToString() + " od: " + OdSkl.ToString() + " za: " + ZaSkl.ToString() + " - " + Operater;

            // A finished document opens for viewing only: scanning, editing, the article panel and
            // the keyboard button are disabled, while the grid and the navigator stay usable.
            if (Zavrsena == 1)
            {
                gbUnos.Enabled = false;
                gbEdit.Enabled = false;
                gbArtikal.Enabled = false;
                btnTastatura.Enabled = false;
            }
            // Widens the spin buttons of nudKolicina to 80 pixels by setting a private field of
            // NumericUpDown through reflection. The ?. means nothing happens if that field is not
            // found.
            typeof(NumericUpDown).GetField("defaultButtonsWidth", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(nudKolicina, 80);

            // No border; together with the Maximized state set in the designer, the form fills the
            // screen.
            FormBorderStyle = FormBorderStyle.None;
        }

        /// <summary>
        /// Reloads dtInit from BOSkladisteS for this document: company 1, current year, Broj, OdSkl
        /// and ZaSkl. opc 0 orders by Proizvođač and opc 1 by Dobavljač, both then by the first
        /// character of Grupa and by NazivMat. Any other value leaves the command text empty, so
        /// Fill throws and the query error dialog is shown. The grid is not rebound here, so
        /// PopuniDT must follow.
        /// </summary>
        public void PopuniInit(int opc)
        {
            string sqlInit = "";

            if (opc == 0)
            {

                // The numbers are spliced into the SQL text as literals. GodinaKnj is the current
                // clock year, so only documents of this year are found.
                sqlInit = "declare @BP int set @BP = 1 " +
                        "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " " +
                        "declare @ZaSkl int set @ZaSkl = " + ZaSkl.ToString() + " " +
                        "declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                        "declare @Broj int set @Broj = " + Broj.ToString() + " " +
                        "declare @BI int set @BI = " + BI.ToString() + " " +
                        "select SifraMat, BarCode, NazivMat, Količina, Izdato from BOSkladisteS where BrojPoduzeca = @BP " +
                        "and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl and ZaSkl = @ZaSkl Order by Proizvođač ASC, LEFT(Grupa, 1), NazivMat";

            }
            else if (opc == 1)
            {
                // Same query, ordered by Dobavljač instead of Proizvođač.
                sqlInit = "declare @BP int set @BP = 1 " +
                        "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " " +
                        "declare @ZaSkl int set @ZaSkl = " + ZaSkl.ToString() + " " +
                        "declare @GK int set @GK = " + DateTime.Now.Year.ToString() +
                        "declare @Broj int set @Broj = " + Broj.ToString() + " " +
                        "declare @BI int set @BI = " + BI.ToString() + " " +
                        "select SifraMat, BarCode, NazivMat, Količina, Izdato from BOSkladisteS where BrojPoduzeca = @BP " +
                        "and GodinaKnj = @GK and Broj = @Broj and OdSkl = @OdSkl and ZaSkl = @ZaSkl Order by Dobavljač, LEFT(Grupa, 1), NazivMat";
            }


            using (SqlCommand sqlCmd = new SqlCommand(sqlInit, konl))
            {
                try
                {
                    // Opens only when the connection is not already open. A failure shows a
                    // dialog, and the fill below then fails with its own message.
                    if (konl.State != ConnectionState.Open)
                    { konl.Open(); }
                }
                catch (Exception)
                { MSG.ShowDialog("Greška u povezivanju na lokalni server!", Resources.nobc, Color.Red, Resources.Error64, "Greška!"); }

                try
                {
                    using (var dataAdapter = new SqlDataAdapter(sqlCmd))
                    {
                        // Clear drops the rows but keeps the columns, so the old lines never mix
                        // with the newly loaded ones.
                        dtInit.Clear();
                        dataAdapter.Fill(dtInit);
                        dataAdapter.Dispose();
                    }
                }
                catch (Exception ex)
                { MSG.ShowDialog("Greška Query: " + ex.Message, Resources.nobc, Color.Red, Resources.Error64, "Greška!"); }

                try
                {
                    if (konl.State == ConnectionState.Open)
                    { konl.Close(); }
                }
                catch (Exception)
                { MSG.ShowDialog("Greška u raskidu veze sa lokalnim serverom!", Resources.nobc, Color.Red, Resources.Error64, "Greška!"); }

                sqlCmd.Dispose();
            }
        }

        /// <summary>
        /// Splits dtInit into pages of Prijava.BrojRedova rows, binds them to the navigator and
        /// shows the current page. It then sets column widths and alignment and colours the rows.
        /// For example, 12 lines at 5 per page give three clones with 5, 5 and 2 rows. With no
        /// lines it clears the pages and unbinds the grid.
        /// </summary>
        public void PopuniDT()
        {
            int RedovaUPaketu = 0;
            DataTable dtShard = null;
            // The handler is detached while tabele is cleared and refilled, because it reads
            // tabele[bs.Position] and would run against an empty or half-built list.
            bs.PositionChanged -= bs_PositionChanged;
            tabele.Clear();

            if (dtInit != null && dtInit.Rows.Count > 0)
            {
                foreach (DataRow dr in dtInit.Rows)
                {
                    // A new page starts whenever the counter is back at 0; Clone copies the
                    // columns but no rows.
                    if (RedovaUPaketu == 0)
                    {
                        dtShard = dtInit.Clone();
                        tabele.Add(dtShard);
                    }

                    // ItemArray copies the values into a new row, so the pages hold rows separate
                    // from dtInit. This is why DODAJ updates dtInit and each page one by one.
                    dtShard.Rows.Add(dr.ItemArray);
                    RedovaUPaketu += 1;

                    // Resets the counter after BrojRedova rows: at BrojRedova 5 it runs from 0 to
                    // 4, and the fifth row triggers the reset. With BrojRedova 1 or less the reset
                    // happens after every row, giving one row per page.
                    if (RedovaUPaketu > Prijava.BrojRedova - 1)
                    { RedovaUPaketu = 0; }

                }

                // Order matters: the navigator is bound first, then the pages are set as the data
                // source. Only then is the handler reattached and called once by hand to put the
                // current page into the grid.
                bnSpisak.BindingSource = bs;
                bs.DataSource = tabele;
                bs.PositionChanged += bs_PositionChanged;
                bs_PositionChanged(bs, EventArgs.Empty);

                // DoubleBuffered is protected on DataGridView, so it is switched on through
                // reflection to reduce flicker while rows are recoloured.
                dgSpisak.GetType().InvokeMember("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetProperty, null, dgSpisak, new object[] { true });

                // Column indexes follow the SELECT: 0 SifraMat, 1 BarCode, 2 NazivMat (fills the
                // remaining width), 3 Količina, 4 Izdato.
                dgSpisak.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                dgSpisak.Columns[0].Width = 40;

                dgSpisak.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgSpisak.Columns[1].Width = 90;
                dgSpisak.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                dgSpisak.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dgSpisak.Columns[3].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgSpisak.Columns[3].Width = 100;
                dgSpisak.Columns[4].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgSpisak.Columns[4].Width = 100;

                // Programmatic sort mode keeps the grid from reordering rows when a header is
                // clicked. Sorting goes through ReSortInit over all of dtInit instead, so grid row
                // indexes keep matching page row indexes, as IdiNaRed needs.
                foreach (DataGridViewColumn clmn in dgSpisak.Columns)
                { clmn.SortMode = DataGridViewColumnSortMode.Programmatic; }

                // Labeliranje redova ovisno o stanju Količina, Izdato
                // Ukoliko je Izdato 0 onda ForeColor Red
                // Ukoliko je Izdato < od Količina onda ForeColor Purple
                // Inače ForeColor DarkGreen
                if (dgSpisak.Rows.Count > 0 && dgSpisak.Rows != null)
                {
                    // Worked example: with Količina 10, a row shows red at Izdato 0, purple at
                    // Izdato 4 and dark green at Izdato 10.
                    foreach (DataGridViewRow rw in dgSpisak.Rows)
                    {
                        if (Convert.ToInt32(rw.Cells[4].Value) == 0)
                        { rw.DefaultCellStyle.ForeColor = Color.Red; }
                        else if (Convert.ToInt32(rw.Cells[4].Value) < Convert.ToInt32(rw.Cells[3].Value))
                        { rw.DefaultCellStyle.ForeColor = Color.Purple; }
                        else
                        { rw.DefaultCellStyle.ForeColor = Color.DarkGreen; }
                    }
                }
            }
            else
            {
                // With no lines, the pages are emptied and the grid is unbound. The
                // PositionChanged handler stays detached, since it was removed above.
                tabele.Clear();
                dgSpisak.DataSource = null;
            }
        }

        /// <summary>
        /// Sorts all lines, not just the visible page. The view's sort text is the column name plus
        /// the direction, for example "NazivMat DESC"; ToTable makes a new sorted dtInit, and
        /// PopuniDT builds the pages again.
        /// </summary>
        private void ReSortInit(string kol, string dir)
        {
            dtInit.DefaultView.Sort = kol + dir;
            dtInit = dtInit.DefaultView.ToTable();

            PopuniDT();
        }

        /// <summary>
        /// Any order other than Ascending becomes the " DESC" suffix.
        /// </summary>
        private void Sort(string column, SortOrder sortOrder)
        {
            if (sortOrder == SortOrder.Ascending)
            { ReSortInit(column, " ASC"); }
            else
            { ReSortInit(column, " DESC"); }
        }

        /// <summary>
        /// Runs whenever the navigator moves to another page. It rebinds the grid to that page's
        /// table, then sets the programmatic sort mode and the row colours again for the rebound
        /// rows.
        /// </summary>
        void bs_PositionChanged(object sender, EventArgs e)
        {
            // Throws if tabele is empty, because bs.Position is then -1; this is why PopuniDT
            // detaches this handler while it rebuilds the pages.
            dgSpisak.DataSource = tabele[bs.Position];

            foreach (DataGridViewColumn clmn in dgSpisak.Columns)
            { clmn.SortMode = DataGridViewColumnSortMode.Programmatic; }

            if (dgSpisak.Rows.Count > 0 && dgSpisak.Rows != null)
            {
                foreach (DataGridViewRow rw in dgSpisak.Rows)
                {
                    // Same colouring as in PopuniDT, applied to the rows of the newly bound page.
                    if (Convert.ToInt32(rw.Cells[4].Value) == 0)
                    { rw.DefaultCellStyle.ForeColor = Color.Red; }
                    else if (Convert.ToInt32(rw.Cells[4].Value) < Convert.ToInt32(rw.Cells[3].Value))
                    { rw.DefaultCellStyle.ForeColor = Color.Purple; }
                    else
                    { rw.DefaultCellStyle.ForeColor = Color.DarkGreen; }
                }
            }
        }

        /// <summary>
        /// The first load uses OSelect, so the ordering chosen by the caller applies.
        /// </summary>
        private void TPrijenosnica_Load(object sender, EventArgs e)
        {
            PopuniInit(OSelect);
            PopuniDT();
        }

        /// <summary>
        /// On close, the list form held in Dokumenti.skladiste is shown again and reloaded with
        /// Opcija and SSkl through its PopuniInit and PopuniDT.
        /// </summary>
        private void TPrijenosnica_FormClosed(object sender, FormClosedEventArgs e)
        {
            Dokumenti.skladiste.Show();
            Dokumenti.skladiste.PopuniInit(0, Opcija, SSkl);
            Dokumenti.skladiste.PopuniDT();
        }

        private void btnIzlaz_Click(object sender, EventArgs e)
        { Close(); }

        /// <summary>
        /// Clicking the main part of the split button opens the same drop-down as its arrow; focus
        /// then returns to the scan box.
        /// </summary>
        private void sbtnSlaganje_ButtonClick(object sender, EventArgs e)
        {
            sbtnSlaganje.ShowDropDown();
            tbBC.Focus();
        }

        /// <summary>
        /// Restores the normal colours that the Deactivate handler replaces with red.
        /// </summary>
        private void TPrijenosnica_Activated(object sender, EventArgs e)
        {
            BackColor = SystemColors.Control;
            bnSpisak.BackColor = SystemColors.Control;
        }

        /// <summary>
        /// Losing focus turns the form and the navigator red and plays the beep resource, as a cue
        /// that this form no longer has focus.
        /// </summary>
        private void TPrijenosnica_Deactivate(object sender, EventArgs e)
        {
            BackColor = Color.Red;
            bnSpisak.BackColor = Color.Red;

            try
            {
                // The sound runs on a new thread, so the handler returns at once. The catch only
                // covers creating and starting that thread; anything Svirac.startaj throws happens
                // on the new thread, outside this try.
                Thread zvuk = new Thread(() =>
                {
                    Svirac.startaj(Resources.beep);
                });
                zvuk.Start();
            }
            catch
            {
                MSG.ShowDialog("Greška, ne mogu naći audio datoteku za focus!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                tbBC.Clear();
                tbBC.Focus();
            }
        }

        /// <summary>
        /// Reloads from the database in Proizvođač order and builds the pages again; any column
        /// sort from ReSortInit is replaced.
        /// </summary>
        private void tsmiProizvodjac_Click(object sender, EventArgs e)
        {
            OSelect = 0;
            PopuniInit(OSelect);
            PopuniDT();
        }

        /// <summary>
        /// Same as the Proizvođač item, but ordered by Dobavljač.
        /// </summary>
        private void tsmiDobavljac_Click(object sender, EventArgs e)
        {
            OSelect = 1;
            PopuniInit(OSelect);
            PopuniDT();
        }

        /// <summary>
        /// Header clicks toggle the order: no glyph or ascending gives descending, and descending
        /// gives ascending, so the first click on a column sorts it descending. The grid column
        /// name is passed to Sort, so it must match a dtInit column name.
        /// </summary>
        private void dgSpisak_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            SortOrder sortorder = SortOrder.None;

            if (dg.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection == SortOrder.None || dg.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection == SortOrder.Ascending)
            { sortorder = SortOrder.Descending; }
            else
            { sortorder = SortOrder.Ascending; }

            Sort(dg.Columns[e.ColumnIndex].Name, sortorder);
            // The glyph is set after Sort, so the next click reads the direction just applied.
            dg.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = sortorder;
        }

        /// <summary>
        /// Copies the selected row into the article panel and the quantity editor, recolours the
        /// rows and returns focus to the scan box.
        /// </summary>
        private void dgSpisak_SelectionChanged(object sender, EventArgs e)
        {
            if (dgSpisak.SelectedRows.Count == 1 && dgSpisak.Rows != null)
            {
                tbSifra.Text = dgSpisak.CurrentRow.Cells[0].Value.ToString();
                tbBCA.Text = dgSpisak.CurrentRow.Cells[1].Value.ToString();
                tbArtikal.Text = dgSpisak.CurrentRow.Cells[2].Value.ToString();

                // The quantity cap is the row's Količina, and the value shown is Izdato clamped to
                // it. For example, Količina 6 with Izdato 8 shows 6, and with Izdato 4 shows 4.
                // Maximum is set first so the following Value stays within range.
                nudKolicina.Maximum = int.Parse(dgSpisak.CurrentRow.Cells[3].Value.ToString());
                if (int.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                { nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString()); }
                else
                { nudKolicina.Value = decimal.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()); }
            }

            //Labeliranje redova ovisno o stanju količina
            //Ukoliko je izdato 0 onda ForeColor Red
            //Ukoliko je izdato < količina onda ForeColor Purple
            if (dgSpisak.Rows.Count > 0 && dgSpisak.Rows != null)
            {
                // Recolours the whole visible page after every selection change.
                foreach (DataGridViewRow rw in dgSpisak.Rows)
                {
                    if (Convert.ToInt32(rw.Cells[4].Value) == 0)
                    { rw.DefaultCellStyle.ForeColor = Color.Red; }
                    else if (Convert.ToInt32(rw.Cells[4].Value) < Convert.ToInt32(rw.Cells[3].Value))
                    { rw.DefaultCellStyle.ForeColor = Color.Purple; }
                    else
                    { rw.DefaultCellStyle.ForeColor = Color.DarkGreen; }
                }
            }

            // Focus goes back to tbBC so the next scan lands there.
            tbBC.Focus();
        }

        /// <summary>
        /// Enters edit mode only when exactly one row is selected. The quantity group is enabled,
        /// while navigation, the grid, the scan group and the finish button are disabled until save
        /// or cancel. The quantity text is selected so typed digits replace it.
        /// </summary>
        private void btnIzmijeni_Click(object sender, EventArgs e)
        {
            if (dgSpisak.SelectedRows.Count == 1 && dgSpisak.Rows != null)
            {
                gbEdit.Enabled = true;
                bnSpisak.Enabled = false;
                dgSpisak.Enabled = false;
                gbUnos.Enabled = false;
                btnZavrsi.Enabled = false;
                nudKolicina.Focus();
                nudKolicina.Select(0, nudKolicina.Text.Length);
            }
            else
            { tbBC.Focus(); }
        }

        /// <summary>
        /// Leaves edit mode without saving and puts the quantity back to the current row's Izdato,
        /// clamped to Maximum as in the selection handler.
        /// </summary>
        private void btnOtkazi_Click(object sender, EventArgs e)
        {
            dgSpisak.Update();
            dgSpisak.Refresh();

            gbUnos.Enabled = true;
            btnZavrsi.Enabled = true;
            gbEdit.Enabled = false;
            dgSpisak.Enabled = true;
            if (int.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
            { nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString()); }
            else
            { nudKolicina.Value = decimal.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()); }

            bnSpisak.Enabled = true;
            tbBC.Focus();
        }

        private void nudKolicina_Leave(object sender, EventArgs e)
        {
            // An emptied quantity box is refilled with the current row's Izdato when focus leaves
            // it.
            if (nudKolicina.Text.Trim() == "")
            { nudKolicina.Text = int.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()).ToString(); }
        }

        private void nudKolicina_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the save button, so a second Enter presses it; Keys.Return and
            // Keys.Enter have the same value. Tab is compared with KeyData, so only Tab without
            // modifiers counts.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Enter || e.KeyData == Keys.Tab)
            { btnSpremi.Focus(); }
            else if (e.KeyCode == Keys.Escape)
            {
                // Escape cancels editing, restores the quantity from the current row and also
                // clears the scan box.
                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgSpisak.Enabled = true;
                if (int.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                { nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString()); }
                else
                { nudKolicina.Value = decimal.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()); }
                tbBC.Clear();
                tbBC.Focus();
            }
        }

        private void nudKolicina_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only control keys and digits get through. Any other character, separators included,
            // is marked handled and discarded, so the box only receives whole numbers.
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                if (e.KeyChar != '.' || e.KeyChar != ',')
                { e.Handled = true; }
            }
        }

        private void btnIzmijeni_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape on the edit button resets the edit state the same way as Escape in the
            // quantity box.
            if (e.KeyCode == Keys.Escape)
            {
                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgSpisak.Enabled = true;
                if (int.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                { nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString()); }
                else
                { nudKolicina.Value = decimal.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()); }
                tbBC.Clear();
                tbBC.Focus();
            }
        }

        /// <summary>
        /// Writes a quantity change for article Sif and mirrors it in memory. opc "dodaj" adds dod
        /// to Izdato, and a scan passes 1; "izmijeni" sets Izdato to dod and comes from the editor.
        /// kol and izd are the Količina and Izdato just read from the database. Afterwards it
        /// checks the document totals and offers to finish when nothing is left to issue.
        /// </summary>
        private void DODAJ(string Sif, int kol, int izd, int dod, string opc)
        {
            int sum, izs;
            // The whole write is skipped when an earlier step set Greska; the totals check further
            // down still runs.
            if (Greska == "ne")
            {
                string sqlUpdateDoks = "";

                if (opc == "dodaj")
                {
                    // The update adds @KOL to Izdato and stamps VI with the current local time and
                    // the operator. @SM and @OP go in as parameters, while the numbers are literal
                    // text.
                    sqlUpdateDoks = "declare @BP int set @BP = 1 " +
                "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " " +
                "declare @ZaSkl int set @ZaSkl = " + ZaSkl.ToString() + " " +
                "declare @GK int set @GK = " + DateTime.Now.Year.ToString() + " " +
                "declare @Broj int set @Broj = " + Broj.ToString() + " " +
                "declare @BI int set @BI = " + BI.ToString() + " " +
                "declare @KOL int set @KOL = " + dod.ToString() + " " +
                "declare @VI datetime set @VI = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' " +
                "update BOSkladisteS set Izdato = Izdato + @KOL, VI = @VI, Operater = @OP " +
                "where BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = " +
                DateTime.Now.Year.ToString() + " and OdSkl = @OdSkl and ZaSkl = @ZaSkl and SifraMat = @SM";
                }
                else if (opc == "izmijeni")
                {
                    // Same row, but Izdato is replaced by @KOL instead of increased.
                    sqlUpdateDoks = "declare @BP int set @BP = 1 " +
                "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " " +
                "declare @ZaSkl int set @ZaSkl = " + ZaSkl.ToString() + " " +
                "declare @GK int set @GK = " + DateTime.Now.Year.ToString() + " " +
                "declare @Broj int set @Broj = " + Broj.ToString() + " " +
                "declare @BI int set @BI = " + BI.ToString() + " " +
                "declare @KOL int set @KOL = " + dod.ToString() + " " +
                "declare @VI datetime set @VI = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' " +
                "update BOSkladisteS set Izdato = @KOL, VI = @VI, Operater = @OP " +
                "where BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = " +
                DateTime.Now.Year.ToString() + " and OdSkl = @OdSkl and ZaSkl = @ZaSkl and SifraMat = @SM";
                }

                // Sif and Operater are passed as parameters; a null becomes an empty string.
                SqlCommand sqlUpdateDoksCmd = new SqlCommand(sqlUpdateDoks, konl);
                sqlUpdateDoksCmd.Parameters.AddWithValue("@SM", Sif ?? "");
                sqlUpdateDoksCmd.Parameters.AddWithValue("@OP", Operater ?? "");
                try
                {
                    // Opens only when the connection is not already open. A failure sets Greska
                    // and skips the update, but the close below is still attempted.
                    if (konl.State != ConnectionState.Open)
                    { konl.Open(); };
                }
                catch (Exception)
                {
                    MSG.ShowDialog("Greška pri povezivanju na lokalnu bazu!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                    Greska = "da";
                    tbBC.Clear();
                    tbBC.Focus();
                }
                if (Greska == "ne")
                {
                    // A failed update skips the in-memory changes, so dtInit and the pages keep
                    // values that match the database.
                    try
                    { sqlUpdateDoksCmd.ExecuteNonQuery(); }
                    catch (Exception)
                    {
                        MSG.ShowDialog("Greška pri izvršavanju SQL komande!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                        Greska = "da";
                    }

                    if (Greska == "ne")
                    {
                        try
                        {

                            // In dtInit a row must match both SifraMat and Količina. For example,
                            // a scan with Izdato 2 sets it to 3 under "dodaj", while "izmijeni"
                            // with dod 5 sets it to 5.
                            foreach (DataRow dr in dtInit.Rows)
                            {
                                if ((dr["SifraMat"].ToString() == Sif) && (dr["Količina"].ToString() == kol.ToString()) && opc == "dodaj")
                                {
                                    dr["Izdato"] = izd + dod;
                                }
                                else if ((dr["SifraMat"].ToString() == Sif) && (dr["Količina"].ToString() == kol.ToString()) && opc == "izmijeni")
                                {
                                    dr["Izdato"] = dod;
                                }
                            }
                            // The pages hold separate copies of the rows, so they are updated too.
                            // Here only SifraMat is compared, and Količina is rewritten with kol.
                            foreach (DataTable dt in tabele)
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    if ((dr[0].ToString() == Sif) && (opc == "dodaj"))
                                    {
                                        dr[3] = kol;
                                        dr[4] = izd + dod;
                                    }
                                    else if ((dr[0].ToString() == Sif) && (opc == "izmijeni"))
                                    {
                                        dr[3] = kol;
                                        dr[4] = dod;
                                    }
                                }
                            }
                            // Recolours only the rows of the page currently shown in the grid.
                            foreach (DataGridViewRow rw in dgSpisak.Rows)
                            {
                                if (Convert.ToInt32(rw.Cells[4].Value) == 0)
                                { rw.DefaultCellStyle.ForeColor = Color.Red; }
                                else if (Convert.ToInt32(rw.Cells[4].Value) < Convert.ToInt32(rw.Cells[3].Value))
                                { rw.DefaultCellStyle.ForeColor = Color.Purple; }
                                else
                                { rw.DefaultCellStyle.ForeColor = Color.DarkGreen; }
                            }
                        }
                        catch
                        {
                            MSG.ShowDialog("Greška pri ažuriranju DataTable!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                            Greska = "da";

                        }
                        // Moves to the updated row, switching page if needed, so the new count is
                        // in view.
                        IdiNaRed(Sif);
                    }
                }
                // The connection is closed whether or not the update ran.
                try
                {
                    if (konl.State == ConnectionState.Open)
                    { konl.Close(); }
                }
                catch (Exception)
                {
                    MSG.ShowDialog("Greška pri prekidu veze s lokalnim serverom!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                    Greska = "da";
                    tbBC.Clear();
                    tbBC.Focus();
                }
            }

            // The totals come from dtInit, so they include the change just made. For example,
            // Količina summing to 20 and Izdato to 20 leaves 0 and brings up the completion
            // prompt. With no lines both totals stay 0, and the prompt appears as well.
            sum = 0;
            izs = 0;

            if (dtInit != null && dtInit.Rows.Count > 0)
            {
                sum = Convert.ToInt32(dtInit.Compute("SUM(Količina)", string.Empty));
                izs = Convert.ToInt32(dtInit.Compute("SUM(Izdato)", string.Empty));
            }

            if (sum - izs == 0)
            {
                try
                {
                    // The Deactivate handler is detached while the sound plays and the prompt is
                    // open, so losing focus meanwhile does not turn the form red or beep. Each
                    // branch below attaches it again.
                    this.Deactivate -= TPrijenosnica_Deactivate;
                    Thread zvuk = new Thread(() =>
                    {
                        Svirac.startaj(Resources.tada);
                    });
                    zvuk.Start();
                }
                catch
                {
                    MSG.ShowDialog("Greška, ne mogu naći audio datoteku za završetak!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                    this.Deactivate += TPrijenosnica_Deactivate;
                    tbBC.Clear();
                    tbBC.Focus();
                }

                // A result of 1 goes on to Zavrsi, which runs the network check and asks again
                // with its own prompt. The number shown is OdSkl-BI/year-ZaSkl.
                if (Prompt.ShowDialog("Svi artikli sa dokumenta su izdati!" + Environment.NewLine + "Želite li završiti izdavanje dokumenta broj: " +
                    OdSkl.ToString() + "-" + BI.ToString() + "/" + DateTime.Now.Year.ToString() + "-" + ZaSkl.ToString() + "?", "Da, želim.", "Ne, ne želim.") == 1)
                {
                    this.Deactivate += TPrijenosnica_Deactivate;
                    Zavrsi();
                }
                else
                {
                    this.Deactivate += TPrijenosnica_Deactivate;
                    tbBC.Focus();
                }
            }

            // The scan box is cleared after every call, whether the write succeeded or not.
            tbBC.Clear();
            tbBC.Focus();
        }

        /// <summary>
        /// Saves the edited quantity. It re-reads Količina and Izdato of the article in tbSifra
        /// from the database, checks the new value against both, and calls DODAJ with "izmijeni".
        /// Whatever happens, edit mode is left and focus returns to tbBC.
        /// </summary>
        private void btnSpremi_Click(object sender, EventArgs e)
        {
            // Resets the error flag for this save; DODAJ runs only while the flag stays "ne".
            Greska = "ne";
            string sifr = "";
            int kolicina = 0, izdato = 0;
            string sql = "declare @BP int set @BP = 1 " +
                "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " " +
                "declare @ZaSkl int set @ZaSkl = " + ZaSkl.ToString() + " " +
                "declare @GK int set @GK = " + DateTime.Now.Year.ToString() + " " +
                "declare @Broj int set @Broj = " + Broj.ToString() + " " +
                "declare @BI int set @BI = " + BI.ToString() + " " +
                "SELECT TOP(1) SifraMat, Količina, Izdato FROM BOSkladisteS where BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = @GK " +
                "and OdSkl = @OdSkl and ZaSkl = @ZaSkl and SifraMat = @SM";

            SqlCommand sqlCmd = new SqlCommand(sql, konl);
            // The lookup uses the exact SifraMat from the article panel, which the selection
            // handler or IdiNaRed filled in.
            sqlCmd.Parameters.AddWithValue("@SM", tbSifra.Text.Trim());

            try
            {
                if (konl.State != ConnectionState.Open)
                { konl.Open(); };
            }
            catch (Exception)
            {
                MSG.ShowDialog("Greška pri povezivanju na lokalnu bazu!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                Greska = "da";
                // On an open failure, edit mode is left at once and the lookup is skipped.
                dgSpisak.Update();
                dgSpisak.Refresh();

                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgSpisak.Enabled = true;

                bnSpisak.Enabled = true;
                tbBC.Clear();
                tbBC.Focus();
            }

            // The reader runs only if the connection opened. No row means the article is not on
            // this document, so nothing is saved.
            if (Greska == "ne")
            using (SqlDataReader myReader = sqlCmd.ExecuteReader())
            {
                if (myReader.Read() && Greska == "ne")
                {
                    sifr = myReader["SifraMat"].ToString();
                    // The direct casts require Količina and Izdato to be int values, not NULL.
                    kolicina = (int)myReader["Količina"];
                    izdato = (int)myReader["Izdato"];
                }
                else
                {
                    MSG.ShowDialog("Greška, ili artikal ne postoji na računu pa ga vratite," + Environment.NewLine + "ili artikal/BarCode nije ulistan u bazu pa molim javite komercijalisti!", Resources.nobc, Color.Orange, Resources.Warning64, "Upozorenje!");
                }
            }

            try
            {
                if (konl.State == ConnectionState.Open)
                { konl.Close(); }
            }
            catch (Exception)
            {
                MSG.ShowDialog("Greška pri prekidu veze s lokalnim serverom!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                Greska = "da";
                dgSpisak.Update();
                dgSpisak.Refresh();

                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgSpisak.Enabled = true;

                bnSpisak.Enabled = true;

                tbBC.Clear();
                tbBC.Focus();
            }

            // Continues only when the lookup returned a row and no connection step failed.
            if (sifr != "" && Greska == "ne")
            {
                // Accepts a value that the database Količina still covers. For example, Količina
                // 10 with 7 entered leaves 3 and passes; if the database now holds 6 while 7 is
                // entered, 6 - 7 = -1 and the warning shows. On rejection the value is restored
                // from the grid row.
                if (kolicina - int.Parse(nudKolicina.Value.ToString()) >= 0 && int.Parse(nudKolicina.Value.ToString()) <= int.Parse(nudKolicina.Maximum.ToString()))
                {
                    DODAJ(sifr, kolicina, izdato, int.Parse(nudKolicina.Value.ToString()), "izmijeni");
                }
                else
                {
                    MSG.ShowDialog("Pokušavate izdati više artikala nego je na računu!" + Environment.NewLine + "Vratite višak na policu!",
                        Resources.nobc, Color.DarkRed, Resources.Stop64, "Stop!");
                    if (int.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                    { nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString()); }
                    else
                    { nudKolicina.Value = decimal.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()); }
                }
            }

            // Edit mode ends after every save attempt, whether it succeeded or not.
            dgSpisak.Update();
            dgSpisak.Refresh();

            gbUnos.Enabled = true;
            btnZavrsi.Enabled = true;
            gbEdit.Enabled = false;
            dgSpisak.Enabled = true;

            bnSpisak.Enabled = true;

            tbBC.Clear();
            tbBC.Focus();
        }

        /// <summary>
        /// Shows the on-screen keyboard, then focuses the quantity box while editing and the scan
        /// box otherwise.
        /// </summary>
        private void btnTastatura_Click(object sender, EventArgs e)
        {
            OnScreenKeyboard.Show();
            if (gbEdit.Enabled)
            { nudKolicina.Focus(); }
            else
            { tbBC.Focus(); }
        }

        /// <summary>
        /// Finds article sif in the pages, moves the navigator to its page, then selects and
        /// scrolls to its row. It fills the article panel and the quantity the same way as the
        /// selection handler. The loops do not stop at a hit, so with duplicates the last one wins;
        /// with no hit an error dialog appears.
        /// </summary>
        private void IdiNaRed(string sif)
        {
            int stranica = 0;
            int red = -1;
            foreach (DataTable dt in tabele)
            {
                foreach (DataRow dr1 in dt.Rows)
                {
                    if (dr1[0].ToString() == sif)
                    {
                        red = dt.Rows.IndexOf(dr1);
                        stranica = tabele.IndexOf(dt);
                    }
                }
            }

            if (red != -1)
            {
                // Changing the position fires bs_PositionChanged, which rebinds the grid to that
                // page before the row index is used. When the row is on the current page, the grid
                // already shows it.
                bs.Position = stranica;
                dgSpisak.Rows[red].Selected = true;
                // Scrolls so the selected row is the first one displayed.
                dgSpisak.FirstDisplayedScrollingRowIndex = dgSpisak.SelectedRows[0].Index;
                tbSifra.Text = dgSpisak.Rows[red].Cells[0].Value.ToString();
                tbBCA.Text = dgSpisak.Rows[red].Cells[1].Value.ToString();
                tbArtikal.Text = dgSpisak.Rows[red].Cells[2].Value.ToString();

                nudKolicina.Maximum = int.Parse(dgSpisak.Rows[red].Cells[3].Value.ToString());
                if (int.Parse(dgSpisak.Rows[red].Cells[4].Value.ToString()) > nudKolicina.Maximum)
                { nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString()); }
                else
                { nudKolicina.Value = decimal.Parse(dgSpisak.Rows[red].Cells[4].Value.ToString()); }
            }
            else
            { MSG.ShowDialog("Traženi podatak: " + sif + " ne postoji!", Resources.nobc, Color.Red, Resources.Error64, "Greška!"); }
        }

        /// <summary>
        /// Handles a scan: Enter with non-blank text looks up the article on this document. If any
        /// quantity is still open, one piece is issued through DODAJ.
        /// </summary>
        private void tbBC_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Enter && tbBC.Text.Trim() != "") || (e.KeyCode == Keys.Return && tbBC.Text.Trim() != ""))
            {
                Greska = "ne";
                string sifr = "";
                int kolicina = 0, izdato = 0;

                // Matches an exact SifraMat or any BarCode containing the text. The ORDER BY puts
                // first the rows whose code equals the input, or whose BarCode, with a space in
                // front, contains the input between spaces. Other substring matches come after,
                // and TOP(1) keeps the best.
                string sql = "declare @BP int set @BP = 1 " +
                "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " " +
                "declare @ZaSkl int set @ZaSkl = " + ZaSkl.ToString() + " " +
                "declare @GK int set @GK = " + DateTime.Now.Year.ToString() + " " +
                "declare @Broj int set @Broj = " + Broj.ToString() + " " +
                "declare @BI int set @BI = " + BI.ToString() + " " +
                "SELECT TOP(1) SifraMat, Količina, Izdato FROM BOSkladisteS where BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = @GK " +
                "and OdSkl = @OdSkl and ZaSkl = @ZaSkl and (SifraMat = @SM or BarCode like '%' + @BC + '%') ORDER BY CASE WHEN SifraMat = @SM OR ' ' + BarCode LIKE '% ' + @BC + ' %' THEN 0 ELSE 1 END";

                SqlCommand sqlCmd = new SqlCommand(sql, konl);
                // Both parameters carry the same trimmed text.
                sqlCmd.Parameters.AddWithValue("@SM", tbBC.Text.Trim());
                sqlCmd.Parameters.AddWithValue("@BC", tbBC.Text.Trim());

                try
                {
                    if (konl.State != ConnectionState.Open)
                    { konl.Open(); };
                }
                catch (Exception)
                {
                    MSG.ShowDialog("Greška pri povezivanju na lokalnu bazu!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                    Greska = "da";
                }

                // No reader runs when the connection failed.
                if (Greska == "ne")
                using (SqlDataReader myReader = sqlCmd.ExecuteReader())
                {
                    if (myReader.Read() && Greska == "ne")
                    {
                        sifr = myReader["SifraMat"].ToString();
                        kolicina = (int)myReader["Količina"];
                        izdato = (int)myReader["Izdato"];
                    }
                    else
                    {
                        MSG.ShowDialog("Greška, ili artikal ne postoji na računu pa ga vratite, ili artikal/BarCode nije ulistan u bazu pa molim javite komercijalisti!", Resources.nobc, Color.DarkRed, Resources.Stop64, "Stop!");
                        tbBC.Clear();
                        tbBC.Focus();
                    }
                }

                try
                {
                    if (konl.State == ConnectionState.Open)
                    { konl.Close(); }
                }
                catch (Exception)
                {
                    MSG.ShowDialog("Greška pri prekidu veze s lokalnim serverom!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                    Greska = "da";
                    tbBC.Clear();
                    tbBC.Focus();
                }

                // Continues only with a found article and no failed connection step.
                if (sifr != "" && Greska == "ne")
                {
                    // Checks there is room for one more piece. Količina 5 with Izdato 4 passes (1
                    // > 0 and 0 >= 0) and becomes 5; with Izdato 5 the first test fails, the
                    // warning shows and the grid jumps to that row.
                    if (kolicina - izdato > 0 && kolicina - (izdato + 1) >= 0)
                    { DODAJ(sifr, kolicina, izdato, 1, "dodaj"); }
                    else
                    {
                        MSG.ShowDialog("Pokušavate izdati više artikala nego je na računu!" + Environment.NewLine + "Vratite višak na policu!",
                            Resources.nobc, Color.DarkRed, Resources.Stop64, "Stop!");
                        // Brings the full row into view, showing Izdato already equal to Količina.
                        IdiNaRed(sifr);
                        tbBC.Clear();
                        tbBC.Focus();
                    }
                }

            }
        }

        /// <summary>
        /// Clicks on the grid return focus to the scan box.
        /// </summary>
        private void dgSpisak_MouseDown(object sender, MouseEventArgs e)
        { tbBC.Focus(); }

        private void tmrZavrsi_Tick(object sender, EventArgs e)
        {
            // With the 1000 ms interval set in the designer, the fourth tick after MouseDown
            // reaches 4000, stops the timer and calls Zavrsi. Releasing the button earlier stops
            // the timer in MouseUp.
            Vrijeme += 1000;
            if (Vrijeme == 4000)
            {
                tmrZavrsi.Stop();
                Zavrsi();
            }
        }

        /// <summary>
        /// Runs on a worker thread and checks the remote header before anything is copied. The
        /// header must exist exactly once, and exactly one match must be unposted (Knjižen = 0);
        /// only then does Prebaci replace the remote detail lines. Failures set Greska, which
        /// bgwZavrsi_RunWorkerCompleted reads afterwards.
        /// </summary>
        private void bgwZavrsi_DoWork(object sender, DoWorkEventArgs e)
        {
            int BrojZaglavlja = 0, Neknjizenih = 0;
            string sqlCheckSrv = "", sqlNeknjizen = "";
            SqlCommand sqlCheckSrvCmd, sqlNeknjizenCmd;

            // Opcija picks the header table and its column names; only case 2 also filters on
            // DatumOtprem. With a value outside 1 to 4 both texts stay empty, and the first
            // ExecuteScalar throws into the catch below.
            switch (Opcija)
            {
                case 1:
                    sqlCheckSrv = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM MOTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND " +
                        "ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                    // Same filter plus Knjižen = 0, so a posted header counts 0.
                    sqlNeknjizen = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM MOTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND " +
                        "ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0";
                    break;
                case 2:
                    sqlCheckSrv = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM ROTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND DatumOtprem = @DT AND BrojSklad = @OdSkl AND " +
                        "ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                    sqlNeknjizen = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM ROTPREM WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND DatumOtprem = @DT AND BrojSklad = @OdSkl AND " +
                        "ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0";
                    break;
                case 3:
                    sqlCheckSrv = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojPrimop) FROM MPRIMOP WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND " +
                        "SifSklad2 = @ZaSkl AND BrojPrimop = @BI";
                    sqlNeknjizen = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojPrimop) FROM MPRIMOP WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND " +
                        "SifSklad2 = @ZaSkl AND BrojPrimop = @BI AND Knjižen = 0";
                    break;
                case 4:
                    sqlCheckSrv = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM MOtpremDiskont WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND " +
                        "ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                    sqlNeknjizen = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                        "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                        "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                        "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                        "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                        "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                        "SELECT COUNT(BrojOtprem) FROM MOtpremDiskont WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND " +
                        "ŠifraKom = @ZaSkl AND BrojOtprem = @BI AND Knjižen = 0";
                    break;
            }

            // Both checks run on konr, and @DTD is passed to each in the same way.
            sqlCheckSrvCmd = new SqlCommand(sqlCheckSrv, konr);
            sqlNeknjizenCmd = new SqlCommand(sqlNeknjizen, konr);
            sqlCheckSrvCmd.Parameters.AddWithValue("@DTD", DTD ?? "");
            sqlNeknjizenCmd.Parameters.AddWithValue("@DTD", DTD ?? "");

            try
            { konr.Open(); }
            catch (Exception)
            {
                // An open failure sets Greska; the queries below then fail on the closed
                // connection and report through their own catch.
                Greska = "da";
                MSG.ShowDialog("Desila se greška u povezivanju na udaljeni server!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
            }

            try
            {
                BrojZaglavlja = (int)sqlCheckSrvCmd.ExecuteScalar();

                // The unposted count is read only when exactly one header exists.
                if (BrojZaglavlja == 1)
                { Neknjizenih = (int)sqlNeknjizenCmd.ExecuteScalar(); }
            }
            catch (Exception ex)
            {
                Greska = "da";
                MSG.ShowDialog("Desila se greška u provjeri zaglavlja dokumenta na udaljenom serveru!" + Environment.NewLine +
                    "Dokument nije zaključen, pokušajte ponovo!" + Environment.NewLine + ex, Resources.nobc, Color.Red, Resources.Error64, "Greška!");
            }

            try
            { konr.Close(); }
            catch (Exception)
            {
                Greska = "da";
                MSG.ShowDialog("Desila se greška u prekidu veze s udaljenim serverom!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
            }

            // Evaluated only when the open, both queries and the close all succeeded.
            if (Greska == "ne")
            {
                if (BrojZaglavlja == 1)
                {
                    // The copy proceeds only for one unposted header. A posted header, or a header
                    // count other than 1, stops with a dialog and sets Greska.
                    if (Neknjizenih == 1)
                    { Prebaci(1, BI, DateTime.Now.Year, OdSkl, ZaSkl, Broj); }
                    else
                    {
                        Greska = "da";
                        MSG.ShowDialog("Dokument na udaljenom serveru je knjižen!" + Environment.NewLine + "Javite računovodstvu da rasknjiži isti pa probajte opet!", Resources.nobc, Color.DarkRed, Resources.Stop64, "Stop!");
                    }
                }
                else
                {
                    Greska = "da";
                    MSG.ShowDialog("Dokument ne postoji na udaljenom serveru!" + Environment.NewLine + "Provjerite pa pokušajte ponovo!", Resources.nobc, Color.DarkRed, Resources.Stop64, "Stop!");
                }
            }
        }

        /// <summary>
        /// Runs back on the UI thread after DoWork. If nothing failed, it marks the remote header
        /// 'Završen' in a column chosen by Opcija. It then updates the local BOSkladiste header
        /// with IzdajeSe 0 and Zavrsena 1, shows the final message and closes the form. Any failure
        /// re-enables the controls disabled in Zavrsi and shows a warning.
        /// </summary>
        private void bgwZavrsi_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Greska == "ne")
            {
                string sqlUpdSrv = "";
                // The local header update also matches Datum to @DT, so DTD must equal the
                // document's date for a row to change.
                string sqlUpdLoc = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                    "DECLARE @OdSkl int SET @OdSkl = " + OdSkl.ToString() + Environment.NewLine +
                    "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                    "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                    "DECLARE @Broj int SET @Broj = " + Broj.ToString() + Environment.NewLine +
                    "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                    "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                    "UPDATE BOSkladiste SET IzdajeSe = 0, Zavrsena = 1, Operater = @OP WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND Broj = @Broj AND " +
                    "BrojInt = @BI AND OdSkl = @OdSkl AND ZaSkl = @ZaSkl AND Datum = @DT";

                // The column that receives the mark depends on the table: Napomena for 1 and 4,
                // Narudžba for 2 (also filtered on DatumOtprem) and Opis for 3.
                switch (Opcija)
                {
                    case 1:
                        sqlUpdSrv = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                            "UPDATE MOTPREM SET Napomena = 'Završen' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND " +
                            "ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                        break;
                    case 2:
                        sqlUpdSrv = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                            "UPDATE ROTPREM SET Narudžba = 'Završen' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND " +
                            "ŠifraKom = @ZaSkl AND DatumOtprem = @DT AND BrojOtprem = @BI";
                        break;
                    case 3:
                        sqlUpdSrv = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                            "UPDATE MPRIMOP SET Opis = 'Završen' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND SifSklad1 = @OdSkl AND " +
                            "SifSklad2 = @ZaSkl AND BrojPrimop = @BI";
                        break;
                    case 4:
                        sqlUpdSrv = "DECLARE @BP int SET @BP = 1" + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + SSkl.ToString() + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZaSkl.ToString() + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + DateTime.Now.Year.ToString() + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BI.ToString() + Environment.NewLine +
                            "UPDATE MOtpremDiskont SET Napomena = 'Završen' WHERE BrojPoduzeca = @BP AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND " +
                            "ŠifraKom = @ZaSkl AND BrojOtprem = @BI";
                        break;
                }

                // The remote update uses DTD; only case 2 actually filters on it.
                SqlCommand sqlSrvCmd = new SqlCommand(sqlUpdSrv, konr);
                sqlSrvCmd.Parameters.AddWithValue("@DTD", DTD ?? "");

                try
                { konr.Open(); }
                catch (Exception)
                {
                    Greska = "da";
                    MSG.ShowDialog("Desila se greška u povezivanju na udaljeni server!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                }

                try
                { sqlSrvCmd.ExecuteNonQuery(); }
                catch (Exception)
                {
                    Greska = "da";
                    MSG.ShowDialog("Desila se greška prilikom izmjene zaglavlja na udaljenom serveru!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                }

                try
                { konr.Close(); }
                catch (Exception)
                {
                    Greska = "da";
                    MSG.ShowDialog("Desila se greška pri raskidu veze s udaljenim serverom!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                }

                // The local header is touched only after the remote update succeeded.
                if (Greska == "ne")
                {
                    SqlCommand sqlLocCmd = new SqlCommand(sqlUpdLoc, konl);
                    sqlLocCmd.Parameters.AddWithValue("@OP", Operater ?? "");
                    sqlLocCmd.Parameters.AddWithValue("@DTD", DTD ?? "");

                    try
                    { konl.Open(); }
                    catch (Exception)
                    {
                        Greska = "da";
                        MSG.ShowDialog("Desila se greška u povezivanju na lokalni server!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                    }

                    try
                    { sqlLocCmd.ExecuteNonQuery(); }
                    catch (Exception)
                    {
                        Greska = "da";
                        MSG.ShowDialog("Desila se greška prilikom izmjene zaglavlja na lokalnom serveru!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                    }

                    try
                    { konl.Close(); }
                    catch (Exception)
                    {
                        Greska = "da";
                        MSG.ShowDialog("Desila se greška pri raskidu veze s lokalnim serverom!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                    }

                    if (Greska == "ne")
                    {
                        // Razlike, set by Zavrsi, tells whether the document was closed with open
                        // quantities.
                        MSG.ShowDialog("Gotovo izdavanje robe." + Environment.NewLine + "Razlika " + Razlike + ".", Resources.tada, Color.Blue, Resources.Information64, "Informacija");
                        // Closing runs TPrijenosnica_FormClosed, which reloads the list form.
                        Close();
                    }
                    else
                    {
                        // Entry controls come back only for a document that was open when the form
                        // started; a read-only document keeps them disabled.
                        if (Zavrsena == 0)
                        {
                            gbUnos.Enabled = true;
                            gbEdit.Enabled = false;
                            dgSpisak.Enabled = true;
                            tbBC.Focus();
                        }

                        bnSpisak.Enabled = true;
                        btnZavrsi.Enabled = true;
                        btnIzlaz.Enabled = true;

                        MSG.ShowDialog("Desila se greška, račun nije potvrđen!" + Environment.NewLine + "Pokušajte ponovo!", Resources.nobc, Color.Orange, Resources.Warning64, "Upozorenje!");
                    }
                }
                else
                {
                    // The remote update failed, so the local header is left untouched and the
                    // controls are restored as in the other failure paths.
                    if (Zavrsena == 0)
                    {
                        gbUnos.Enabled = true;
                        gbEdit.Enabled = false;
                        dgSpisak.Enabled = true;
                        tbBC.Focus();
                    }

                    bnSpisak.Enabled = true;
                    btnZavrsi.Enabled = true;
                    btnIzlaz.Enabled = true;

                    MSG.ShowDialog("Desila se greška, račun nije potvrđen!" + Environment.NewLine + "Pokušajte ponovo!", Resources.nobc, Color.Orange, Resources.Warning64, "Upozorenje!");
                }
            }
            else
            {
                // DoWork failed and already showed its dialog, so the controls are restored
                // without an extra warning.
                if (Zavrsena == 0)
                {
                    gbUnos.Enabled = true;
                    gbEdit.Enabled = false;
                    dgSpisak.Enabled = true;
                    tbBC.Focus();
                }

                bnSpisak.Enabled = true;
                btnZavrsi.Enabled = true;
                btnIzlaz.Enabled = true;
            }
        }

        /// <summary>
        /// Starts finishing only after a ping to Prijava.RServer succeeds. It totals Količina and
        /// Izdato over dtInit: nothing issued stops, and more issued than ordered stops. An exact
        /// match or a shortfall asks for confirmation, and the shortfall prompt states the missing
        /// count. On yes it disables all top-level controls and starts bgwZavrsi.
        /// </summary>
        private void Zavrsi()
        {
            PingReply reply = null;
            using (Ping myPing = new Ping())
            {
                // Ping exceptions are swallowed; reply stays null, and the branch at the end
                // reports no connection.
                try { reply = myPing.Send(Prijava.RServer); }
                catch (Exception) { } // bez mreže se ime ne razrješava: nije povezan
            }

            if (reply != null && reply.Status == IPStatus.Success)
            {
                // Greska is reset here and later read by DoWork, Prebaci and the completion
                // handler, so this must happen before RunWorkerAsync.
                Greska = "ne";

                int sum = 0;
                int izs = 0;
                int rzl = 0;

                if (dtInit != null && dtInit.Rows.Count > 0)
                {
                    sum = Convert.ToInt32(dtInit.Compute("SUM(Količina)", string.Empty));
                    izs = Convert.ToInt32(dtInit.Compute("SUM(Izdato)", string.Empty));
                }

                // For example, Količina summing to 20 and Izdato to 17 gives 3, which leads to the
                // shortfall prompt and Razlike "ima". Totals of 20 and 20 give 0 and Razlike
                // "nema".
                rzl = sum - izs;

                if (izs == 0)
                {
                    MSG.ShowDialog("Niste izdali niti jedan artikal!", Resources.nobc, Color.DarkRed, Resources.Stop64, "Stop!");
                    tbBC.Focus();
                    return;
                }

                // The two confirmation paths differ only in the prompt text and the Razlike value.
                if (rzl == 0)
                {
                    if (Prompt.ShowDialog("Želite li završiti izdavanje dokumenta broj: " + OdSkl.ToString() + "-" + BI.ToString() + "/" + DateTime.Now.Year.ToString() + "-" + ZaSkl.ToString() + "?", "Da, želim.", "Ne, ne želim.") == 1)
                    {
                        Razlike = "nema";
                        // Disables every direct child of the form while the worker runs; the
                        // completion handler re-enables the controls it needs.
                        foreach (Control ctrl in this.Controls)
                        {
                            ctrl.Enabled = false;
                        }
                        Control.CheckForIllegalCrossThreadCalls = false;
                        bgwZavrsi.RunWorkerAsync();
                    }
                    else
                    { tbBC.Focus(); }
                }
                else
                {
                    if (rzl < 0)
                    {
                        // More issued than ordered is refused, and the operator is sent back to
                        // correct it.
                        MSG.ShowDialog("Desilo se nemoguće, izdato je više robe nego je traženo!" + Environment.NewLine + "Ispravite i pokušajte opet!", Resources.nobc, Color.DarkRed, Resources.Stop64, "Stop!");
                        tbBC.Focus();
                    }
                    else if (rzl > 0)
                    {
                        if (Prompt.ShowDialog("Dokument koji pokušavate zaključiti nije u potpunosti završen!" + Environment.NewLine +
                            "Isti se razlikuje u: " + rzl.ToString() + " komada." + Environment.NewLine +
                            "Želite li završiti izdavanje dokumenta broj: " + OdSkl.ToString() + "-" + BI.ToString() + "/" + DateTime.Now.Year.ToString() + "-" + ZaSkl.ToString() + "?", "Da, želim.", "Ne, ne želim.") == 1)
                        {
                            Razlike = "ima";
                            foreach (Control ctrl in this.Controls)
                            {
                                ctrl.Enabled = false;
                            }
                            Control.CheckForIllegalCrossThreadCalls = false;
                            bgwZavrsi.RunWorkerAsync();
                        }
                        else
                        { tbBC.Focus(); }
                    }
                }

            }
            else
            {
                // The ping failed or threw: finishing is refused and Greska is set.
                Greska = "da";
                MSG.ShowDialog("Niste povezani sa glavnim serverom!" + Environment.NewLine + "Povežite se pa pokušajte opet!", Resources.nobc, Color.Orange, Resources.Warning64, "Upozorenje!");
                tbBC.Focus();
            }
        }

        /// <summary>
        /// A plain click does not finish; it only refocuses the scan box. Finishing needs a long
        /// press or a right-button release, handled in MouseDown and MouseUp.
        /// </summary>
        private void btnZavrsi_Click(object sender, EventArgs e)
        { tbBC.Focus(); }

        private void btnZavrsi_MouseDown(object sender, MouseEventArgs e)
        {
            // Restarts the hold count on each press.
            Vrijeme = 0;
            tmrZavrsi.Start();
        }

        private void btnZavrsi_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing stops the hold timer. The right button finishes at once; any other button
            // just refocuses the scan box.
            tmrZavrsi.Stop();
            if (e.Button == MouseButtons.Right)
            { Zavrsi(); }
            else
            { tbBC.Focus(); }
        }

        private void Prebaci(int BPr, int BInt, int GKnj, int BSkl, int ZSkl, int BRdok)
        {
            Greska = "ne";
            string SqlSrv = "";
            string SqlLoc = "";
            string Tabela = "";

            // Opcija picks the local column list, the remote delete and the destination table
            // together; a value outside 1 to 4 leaves all three empty.
            switch (Opcija)
            {
                case 1:
                    // The aliases must equal column names in MOTPREMS, since the bulk copy maps
                    // each source column to a destination column of the same name.
                    SqlLoc = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + BSkl + " " + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl + " " + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + GKnj + " " + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BInt + " " + Environment.NewLine +
                            "DECLARE @Broj int SET @Broj = " + BRdok + " " + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "SELECT        BrojPoduzeca, BrojInt AS BrojOtprem, GodinaKnj, OdSkl AS BrojSklad, SifraMat, Izdato AS Količina, JedCijena, Rabat, StopaPP, TBroj AS T_BROJ, TBrojUsl AS T_Usluge, Cijena, Proknjizen, Storniran, Operater, ObračunatiPorez, IspisOpisaArtikla, StopaPU, NabCijena, MT, Oznaka1, Rok_Ozn2, Rabat2, Duzina, Precnik, OpisStavke" + Environment.NewLine +
                            "FROM            BOSkladisteS " + Environment.NewLine +
                            "WHERE(BrojPoduzeca = @BP) AND(BrojInt = @BI) AND(Broj = @Broj) AND(GodinaKnj = @GK) AND(OdSkl = @OdSkl) AND(ZaSkl = @ZaSkl) AND(Izdato > 0)" + Environment.NewLine +
                            "ORDER BY RB";
                    // Deletes all remote lines of the document before the fresh copy. Here @OdSkl
                    // is the local OdSkl passed in by DoWork.
                    SqlSrv = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + BSkl + " " + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl + " " + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + GKnj + " " + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BInt + " " + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DELETE FROM MOTPREMS WHERE BrojPoduzeca = @BP AND BrojOtprem = @BI AND GodinaKnj = @GK AND BrojSklad = @OdSkl";
                    Tabela = "dbo.MOTPREMS";
                    break;
                case 2:
                    // Case 2 also filters both the local read and the remote delete on DatumOtprem
                    // = @DT, and carries RB across as RedniBroj.
                    SqlLoc = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + BSkl + " " + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl + " " + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + GKnj + " " + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BInt + " " + Environment.NewLine +
                            "DECLARE @Broj int SET @Broj = " + BRdok + " " + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "SELECT        BrojPoduzeca, BrojInt AS BrojOtprem, GodinaKnj, OdSkl AS BrojSklad, SifraMat, Izdato AS Količina, JedCijena, Rabat, StopaPP, TBroj, TBrojUsl, Cijena, Proknjizen, Storniran, Operater, ObračunatiPorez, RB AS RedniBroj, DatumOtprem, Porez, PorezNaPotr, IzMM, NabCijena, RUC, Napomena, Rabat2" + Environment.NewLine +
                            "FROM BOSkladisteS" + Environment.NewLine +
                            "WHERE(BrojPoduzeca = @BP) AND(BrojInt = @BI) AND(Broj = @Broj) AND(GodinaKnj = @GK) AND(OdSkl = @OdSkl) AND(ZaSkl = @ZaSkl) AND(Izdato > 0) AND(DatumOtprem = @DT)" + Environment.NewLine +
                            "ORDER BY RB";
                    SqlSrv = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + BSkl + " " + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl + " " + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + GKnj + " " + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BInt + " " + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DELETE FROM ROTPREMS WHERE BrojPoduzeca = @BP AND BrojOtprem = @BI AND GodinaKnj = @GK AND BrojSklad = @OdSkl AND DatumOtprem = @DT";
                    Tabela = "dbo.ROTPREMS";
                    break;
                case 3:
                    // Case 3 targets MPRIMOPS with a shorter column list and BrojPrimop in place
                    // of BrojOtprem.
                    SqlLoc = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + BSkl + " " + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl + " " + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + GKnj + " " + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BInt + " " + Environment.NewLine +
                            "DECLARE @Broj int SET @Broj = " + BRdok + " " + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "SELECT        BrojPoduzeca, BrojInt AS BrojPrimop, GodinaKnj, OdSkl AS BrojSklad, SifraMat, Izdato AS Količina, JedCijena, Proknjizen, Storniran, Operater, NabCijena, Oznaka1, Rok_Ozn2" + Environment.NewLine +
                            "FROM            BOSkladisteS " + Environment.NewLine +
                            "WHERE(BrojPoduzeca = @BP) AND (BrojInt = @BI) AND(Broj = @Broj) AND (GodinaKnj = @GK) AND(OdSkl = @OdSkl) AND (ZaSkl = @ZaSkl) AND(Izdato > 0)" + Environment.NewLine +
                            "ORDER BY RB";
                    SqlSrv = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + BSkl + " " + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl + " " + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + GKnj + " " + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BInt + " " + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DELETE FROM MPRIMOPS WHERE BrojPoduzeca = @BP AND BrojPrimop = @BI AND GodinaKnj = @GK AND BrojSklad = @OdSkl";
                    Tabela = "dbo.MPRIMOPS";
                    break;
                case 4:
                    // Case 4 mirrors case 1 against MOtpremDiskontS, without MT, Rabat2 and the
                    // length and diameter columns.
                    SqlLoc = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + BSkl + " " + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl + " " + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + GKnj + " " + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BInt + " " + Environment.NewLine +
                            "DECLARE @Broj int SET @Broj = " + BRdok + " " + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "SELECT        BrojPoduzeca, BrojInt AS BrojOtprem, GodinaKnj, OdSkl AS BrojSklad, SifraMat, Izdato AS Količina, JedCijena, Rabat, StopaPP, TBroj AS T_BROJ, TBrojUsl AS T_Usluge, Cijena, Proknjizen, Storniran, Operater, ObračunatiPorez, IspisOpisaArtikla, StopaPU, NabCijena, Oznaka1, Rok_Ozn2" + Environment.NewLine +
                            "FROM            BOSkladisteS " + Environment.NewLine +
                            "WHERE(BrojPoduzeca = @BP) AND (BrojInt = @BI) AND(Broj = @Broj) AND (GodinaKnj = @GK) AND(OdSkl = @OdSkl) AND (ZaSkl = @ZaSkl) AND(Izdato > 0)" + Environment.NewLine +
                            "ORDER BY RB";
                    SqlSrv = "DECLARE @BP int set @BP = " + BPr.ToString() + " " + Environment.NewLine +
                            "DECLARE @OdSkl int SET @OdSkl = " + BSkl + " " + Environment.NewLine +
                            "DECLARE @ZaSkl int SET @ZaSkl = " + ZSkl + " " + Environment.NewLine +
                            "DECLARE @GK int SET @GK = " + GKnj + " " + Environment.NewLine +
                            "DECLARE @BI int SET @BI = " + BInt + " " + Environment.NewLine +
                            "DECLARE @DT datetime SET @DT = @DTD" + Environment.NewLine +
                            "DELETE FROM MOtpremDiskontS WHERE BrojPoduzeca = @BP AND BrojOtprem = @BI AND GodinaKnj = @GK AND BrojSklad = @OdSkl";
                    Tabela = "dbo.MOtpremDiskontS";
                    break;
            }

            // The local read runs on konl and the delete on konr; each gets its own @DTD.
            SqlCommand SqlLocCmd = new SqlCommand(SqlLoc, konl);
            SqlCommand SqlSrvCmd = new SqlCommand(SqlSrv, konr);
            SqlLocCmd.Parameters.AddWithValue("@DTD", DTD ?? "");
            SqlSrvCmd.Parameters.AddWithValue("@DTD", DTD ?? "");

            try
            { konl.Open(); }
            catch (Exception)
            {
                Greska = "da";
                MSG.ShowDialog("Desila se greška u povezivanju na lokalni server!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
            }

            // The local reader streams straight into the bulk copy, so konl stays open until the
            // copy has finished.
            using (SqlDataReader SRD = SqlLocCmd.ExecuteReader())
            {
                SqlTransaction transakcija = null;
                try
                { konr.Open(); transakcija = konr.BeginTransaction(); SqlSrvCmd.Transaction = transakcija; } // brisanje i upis zajedno: bez Commit-a zatvaranje veze vraća stare stavke
                catch (Exception)
                {
                    Greska = "da";
                    MSG.ShowDialog("Desila se greška u povezivanju na udaljeni server!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                }

                // The bulk copy joins the same transaction as the delete.
                using (SqlBulkCopy blkCopy = new SqlBulkCopy(konr, SqlBulkCopyOptions.Default, transakcija))
                {
                    blkCopy.DestinationTableName = Tabela;

                    // Maps each source column to a destination column of the same name; a name the
                    // destination lacks makes the copy fail.
                    for (int j = 0; j < SRD.FieldCount; j++)
                    { blkCopy.ColumnMappings.Add(SRD.GetName(j), SRD.GetName(j)); }

                    try
                    {
                        // The delete runs inside the transaction; if it throws, WriteToServer is
                        // skipped.
                        SqlSrvCmd.ExecuteNonQuery();

                        if (Greska == "ne")
                        {
                            try
                            { blkCopy.WriteToServer(SRD); transakcija.Commit(); }
                            catch (Exception ex)
                            {
                                Greska = "da";
                                MSG.ShowDialog("Desila se greška prilikom upisivanja novih podataka!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!" + Environment.NewLine + ex, Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        Greska = "da";
                        MSG.ShowDialog("Desila se greška prilikom brisanja starih podataka!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                    }
                    finally
                    { SRD.Close(); }
                }
            }

            try
            { konr.Close(); }
            catch (Exception)
            {
                Greska = "da";
                MSG.ShowDialog("Desila se greška u raskidu veze s udaljenim serverom!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
            }

            try
            { konl.Close(); }
            catch (Exception)
            {
                Greska = "da";
                MSG.ShowDialog("Desila se greška u raskidu veze s lokalnim serverom!" + Environment.NewLine + "Dokument nije zaključen, pokušajte ponovo!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
            }
        }

        /// <summary>
        /// Picks the largest whole point size from 1 to 100 at which the text, wrapped at the
        /// control's width, still fits its height, and applies it. Sizes are measured in turn: if
        /// 31 is the first one too tall, 30 is used, and if even 100 fits, 100 is kept. Empty text
        /// leaves the font alone.
        /// </summary>
        private void ReSizeText(Control tx)
        {
            if (tx.Text.Length > 0)
            {
                int velicina = 100;
                using (Graphics g = tx.CreateGraphics())
                {

                    for (int i = 1; i <= velicina; i++)
                    {
                        using (Font testFont = new Font(tx.Font.FontFamily, i))
                        {
                            // The measuring box has unbounded height, so the returned height is
                            // how tall the wrapped text would be.
                            SizeF size = TextRenderer.MeasureText(tx.Text, testFont, new Size(tx.Width, Int32.MaxValue), TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);
                            try
                            {
                                if (size.Height > tx.Height)
                                {
                                    velicina = i - 1;
                                    break;
                                }
                            }
                            catch (System.ComponentModel.Win32Exception)
                            {
                                // On a measuring error the size falls back to 20, and the loop
                                // carries on with larger sizes, which can still override it.
                                velicina = 20;
                            }
                        }
                    }
                }
                Font stari = tx.Font;
                // Only the family is kept; the new font uses regular style in points, whatever
                // style the control had before.
                tx.Font = new Font(tx.Font.FontFamily, velicina);
                if (tx.Font != stari) stari.Dispose(); // jednak font kontrola ne preuzima
            }
        }

        private void tbArtikal_TextChanged(object sender, EventArgs e)
        {
            // Article names are refitted whenever their text changes; the size handler below does
            // the same when the box resizes.
            if (tbArtikal.Text.Trim() != "")
            { ReSizeText(tbArtikal); }
        }

        private void tbArtikal_SizeChanged(object sender, EventArgs e)
        {
            if (tbArtikal.Text.Trim() != "")
            { ReSizeText(tbArtikal); }
        }

        private void btnOtkazi_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape on the cancel button does what btnOtkazi_Click does and also clears the scan
            // box.
            if (e.KeyCode == Keys.Escape)
            {
                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgSpisak.Enabled = true;
                if (int.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                { nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString()); }
                else
                { nudKolicina.Value = decimal.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()); }
                bnSpisak.Enabled = true;
                tbBC.Clear();
                tbBC.Focus();
            }
        }

        private void btnSpremi_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape on the save button cancels instead of saving, with the same reset.
            if (e.KeyCode == Keys.Escape)
            {
                gbUnos.Enabled = true;
                btnZavrsi.Enabled = true;
                gbEdit.Enabled = false;
                dgSpisak.Enabled = true;
                if (int.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()) > nudKolicina.Maximum)
                { nudKolicina.Value = decimal.Parse(nudKolicina.Maximum.ToString()); }
                else
                { nudKolicina.Value = decimal.Parse(dgSpisak.CurrentRow.Cells[4].Value.ToString()); }
                bnSpisak.Enabled = true;
                tbBC.Clear();
                tbBC.Focus();
            }
        }

        private void signalIBaterijaToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void tsbtnWiFiBAT_Click(object sender, EventArgs e)
        {
            // Opens the Status window modally from the navigator's WiFi button.
            Status vnStatus = new Status();
            vnStatus.ShowDialog();
        }

        /// <summary>
        /// Finds the best-matching article for a search text, using the same code-or-barcode
        /// ranking as a scan, and moves to its row through IdiNaRed. Nothing is written.
        /// </summary>
        private void Pretraga(string trazenipojam)
        {
            Greska = "ne";
            string sifr = "";
            string sql = "declare @BP int set @BP = 1 " +
                "declare @OdSkl int set @OdSkl = " + OdSkl.ToString() + " " +
                "declare @ZaSkl int set @ZaSkl = " + ZaSkl.ToString() + " " +
                "declare @GK int set @GK = " + DateTime.Now.Year.ToString() + " " +
                "declare @Broj int set @Broj = " + Broj.ToString() + " " +
                "declare @BI int set @BI = " + BI.ToString() + " " +
                "SELECT TOP(1) SifraMat FROM BOSkladisteS where BrojPoduzeca = @BP and BrojInt = @BI and Broj = @Broj and GodinaKnj = @GK " +
                "and OdSkl = @OdSkl and ZaSkl = @ZaSkl and (SifraMat = @SM or BarCode like '%' + @BC + '%') ORDER BY CASE WHEN SifraMat = @SM OR ' ' + BarCode LIKE '% ' + @BC + ' %' THEN 0 ELSE 1 END";

            // Same ranking query as a scan, selecting only SifraMat.
            SqlCommand sqlCmd = new SqlCommand(sql, konl);
            sqlCmd.Parameters.AddWithValue("@SM", trazenipojam ?? "");
            sqlCmd.Parameters.AddWithValue("@BC", trazenipojam ?? "");

            try
            {
                if (konl.State != ConnectionState.Open)
                { konl.Open(); };
            }
            catch (Exception)
            {
                MSG.ShowDialog("Greška pri povezivanju na lokalnu bazu!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                Greska = "da";
            }

            if (Greska == "ne")
            using (SqlDataReader myReader = sqlCmd.ExecuteReader())
            {
                if (myReader.Read() && Greska == "ne")
                { sifr = myReader["SifraMat"].ToString(); }
                else
                { MSG.ShowDialog("Greška, artikal ne postoji u prijemnici!", Resources.nobc, Color.DarkRed, Resources.Stop64, "Stop!"); }
            }

            try
            {
                if (konl.State == ConnectionState.Open)
                { konl.Close(); }
            }
            catch (Exception)
            {
                MSG.ShowDialog("Greška pri prekidu veze s lokalnim serverom!", Resources.nobc, Color.Red, Resources.Error64, "Greška!");
                Greska = "da";
                tbBC.Clear();
                tbBC.Focus();
            }

            // Moves only when a code was found and no step failed.
            if (sifr != "" && Greska == "ne")
            { IdiNaRed(sifr); }
        }

        private void btnPotraga_Click(object sender, EventArgs e)
        {
            // Searches only when the grid has rows. The Deactivate handler is detached while the
            // search dialog is open, so the form does not turn red or beep meanwhile; both
            // outcomes attach it again.
            if (dgSpisak.Rows.Count != 0 && dgSpisak.Rows != null)
            {
                this.Deactivate -= TPrijenosnica_Deactivate;
                int rez = 0;
                string unos = "";

                (rez, unos) = fltPretraga.ShowDialog("Unesite artikal za pretragu...", "Pronađi", "Otkaži");

                // fltPretraga returns a result code and the entered text; a result of 1 runs the
                // search.
                if (rez == 1)
                {
                    Pretraga(unos);
                    this.Deactivate += TPrijenosnica_Deactivate;
                    tbBC.Focus();
                }
                else
                {
                    this.Deactivate += TPrijenosnica_Deactivate;
                    tbBC.Focus();
                }
            }
            else
            { tbBC.Focus(); }
        }
    }
}
