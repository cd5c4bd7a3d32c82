namespace ZendeRio
{
    partial class Dokumenti
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dokumenti));
            this.gbSifarnici = new System.Windows.Forms.GroupBox();
            this.lblRN = new System.Windows.Forms.Label();
            this.tbKupac = new System.Windows.Forms.TextBox();
            this.dtpRN = new System.Windows.Forms.DateTimePicker();
            this.btnOtvori = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.lblSkladiste = new System.Windows.Forms.Label();
            this.cbSkladiste = new System.Windows.Forms.ComboBox();
            this.btnUcitajRacun = new System.Windows.Forms.Button();
            this.tbUcitajRacun = new System.Windows.Forms.TextBox();
            this.gbSpisak = new System.Windows.Forms.GroupBox();
            this.dgSpisak = new System.Windows.Forms.DataGridView();
            this.bgwUcitaj = new System.ComponentModel.BackgroundWorker();
            this.bnSpisak = new System.Windows.Forms.BindingNavigator(this.components);
            this.bindingNavigatorCountItem = new System.Windows.Forms.ToolStripLabel();
            this.btnObrisiDokument = new System.Windows.Forms.ToolStripButton();
            this.tsSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnPocetak = new System.Windows.Forms.ToolStripButton();
            this.btnPrethodni = new System.Windows.Forms.ToolStripButton();
            this.tsSep2 = new System.Windows.Forms.ToolStripSeparator();
            this.bindingNavigatorPositionItem = new System.Windows.Forms.ToolStripTextBox();
            this.tsSep3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnNaredni = new System.Windows.Forms.ToolStripButton();
            this.btnKraj = new System.Windows.Forms.ToolStripButton();
            this.tsSep4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnIzlazak = new System.Windows.Forms.ToolStripButton();
            this.tsbtnWiFiBAT = new System.Windows.Forms.ToolStripButton();
            this.gbSifarnici.SuspendLayout();
            this.gbSpisak.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgSpisak)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bnSpisak)).BeginInit();
            this.bnSpisak.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSifarnici
            // 
            this.gbSifarnici.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbSifarnici.Controls.Add(this.lblRN);
            this.gbSifarnici.Controls.Add(this.tbKupac);
            this.gbSifarnici.Controls.Add(this.dtpRN);
            this.gbSifarnici.Controls.Add(this.btnOtvori);
            this.gbSifarnici.Controls.Add(this.label2);
            this.gbSifarnici.Controls.Add(this.lblSkladiste);
            this.gbSifarnici.Controls.Add(this.cbSkladiste);
            this.gbSifarnici.Controls.Add(this.btnUcitajRacun);
            this.gbSifarnici.Controls.Add(this.tbUcitajRacun);
            this.gbSifarnici.Location = new System.Drawing.Point(18, 11);
            this.gbSifarnici.Name = "gbSifarnici";
            this.gbSifarnici.Size = new System.Drawing.Size(674, 344);
            this.gbSifarnici.TabIndex = 5;
            this.gbSifarnici.TabStop = false;
            // 
            // lblRN
            // 
            this.lblRN.AutoSize = true;
            this.lblRN.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F, System.Drawing.FontStyle.Bold);
            this.lblRN.Location = new System.Drawing.Point(343, 106);
            this.lblRN.Name = "lblRN";
            this.lblRN.Size = new System.Drawing.Size(107, 46);
            this.lblRN.TabIndex = 11;
            this.lblRN.Text = "Rač:";
            // 
            // tbKupac
            // 
            this.tbKupac.Font = new System.Drawing.Font("Microsoft Sans Serif", 40F);
            this.tbKupac.Location = new System.Drawing.Point(162, 91);
            this.tbKupac.Name = "tbKupac";
            this.tbKupac.Size = new System.Drawing.Size(175, 68);
            this.tbKupac.TabIndex = 1;
            this.tbKupac.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbKupac_KeyPress);
            this.tbKupac.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbKupac_KeyUp);
            this.tbKupac.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tbKupac_MouseUp);
            // 
            // dtpRN
            // 
            this.dtpRN.CalendarFont = new System.Drawing.Font("Microsoft Sans Serif", 40F);
            this.dtpRN.Font = new System.Drawing.Font("Microsoft Sans Serif", 40F);
            this.dtpRN.Location = new System.Drawing.Point(6, 173);
            this.dtpRN.Name = "dtpRN";
            this.dtpRN.Size = new System.Drawing.Size(327, 68);
            this.dtpRN.TabIndex = 3;
            // 
            // btnOtvori
            // 
            this.btnOtvori.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOtvori.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F, System.Drawing.FontStyle.Bold);
            this.btnOtvori.Image = global::ZendeRio.Properties.Resources.Edit64;
            this.btnOtvori.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnOtvori.Location = new System.Drawing.Point(6, 252);
            this.btnOtvori.Name = "btnOtvori";
            this.btnOtvori.Size = new System.Drawing.Size(662, 80);
            this.btnOtvori.TabIndex = 5;
            this.btnOtvori.Text = "Otvori dokument";
            this.btnOtvori.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnOtvori.UseVisualStyleBackColor = true;
            this.btnOtvori.Click += new System.EventHandler(this.btnOtvori_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(6, 106);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(150, 46);
            this.label2.TabIndex = 7;
            this.label2.Text = "Kupac:";
            // 
            // lblSkladiste
            // 
            this.lblSkladiste.AutoSize = true;
            this.lblSkladiste.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F, System.Drawing.FontStyle.Bold);
            this.lblSkladiste.Location = new System.Drawing.Point(6, 31);
            this.lblSkladiste.Name = "lblSkladiste";
            this.lblSkladiste.Size = new System.Drawing.Size(149, 46);
            this.lblSkladiste.TabIndex = 6;
            this.lblSkladiste.Text = "Sklad.:";
            this.lblSkladiste.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblSkladiste_MouseUp);
            // 
            // cbSkladiste
            // 
            this.cbSkladiste.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSkladiste.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSkladiste.Font = new System.Drawing.Font("Microsoft Sans Serif", 40F, System.Drawing.FontStyle.Bold);
            this.cbSkladiste.FormattingEnabled = true;
            this.cbSkladiste.IntegralHeight = false;
            this.cbSkladiste.Location = new System.Drawing.Point(161, 16);
            this.cbSkladiste.Name = "cbSkladiste";
            this.cbSkladiste.Size = new System.Drawing.Size(507, 69);
            this.cbSkladiste.TabIndex = 0;
            this.cbSkladiste.SelectedIndexChanged += new System.EventHandler(this.cbSkladiste_SelectedIndexChanged);
            // 
            // btnUcitajRacun
            // 
            this.btnUcitajRacun.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUcitajRacun.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F, System.Drawing.FontStyle.Bold);
            this.btnUcitajRacun.Image = global::ZendeRio.Properties.Resources.Add64;
            this.btnUcitajRacun.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnUcitajRacun.Location = new System.Drawing.Point(339, 166);
            this.btnUcitajRacun.Name = "btnUcitajRacun";
            this.btnUcitajRacun.Size = new System.Drawing.Size(329, 80);
            this.btnUcitajRacun.TabIndex = 4;
            this.btnUcitajRacun.Text = "Učitaj račun";
            this.btnUcitajRacun.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnUcitajRacun.UseVisualStyleBackColor = true;
            this.btnUcitajRacun.Click += new System.EventHandler(this.btnUcitajRacun_Click);
            // 
            // tbUcitajRacun
            // 
            this.tbUcitajRacun.Font = new System.Drawing.Font("Microsoft Sans Serif", 40F);
            this.tbUcitajRacun.Location = new System.Drawing.Point(456, 91);
            this.tbUcitajRacun.Name = "tbUcitajRacun";
            this.tbUcitajRacun.Size = new System.Drawing.Size(212, 68);
            this.tbUcitajRacun.TabIndex = 2;
            this.tbUcitajRacun.TextChanged += new System.EventHandler(this.tbUcitajRacun_TextChanged);
            this.tbUcitajRacun.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbUcitajRacun_KeyPress);
            this.tbUcitajRacun.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbUcitajRacun_KeyUp);
            this.tbUcitajRacun.Leave += new System.EventHandler(this.tbUcitajRacun_Leave);
            this.tbUcitajRacun.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tbUcitajRacun_MouseUp);
            // 
            // gbSpisak
            // 
            this.gbSpisak.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbSpisak.Controls.Add(this.dgSpisak);
            this.gbSpisak.Location = new System.Drawing.Point(12, 361);
            this.gbSpisak.Name = "gbSpisak";
            this.gbSpisak.Size = new System.Drawing.Size(680, 307);
            this.gbSpisak.TabIndex = 5;
            this.gbSpisak.TabStop = false;
            // 
            // dgSpisak
            // 
            this.dgSpisak.AllowUserToAddRows = false;
            this.dgSpisak.AllowUserToDeleteRows = false;
            this.dgSpisak.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgSpisak.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgSpisak.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dgSpisak.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgSpisak.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.NullValue = null;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgSpisak.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgSpisak.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Bold);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.NullValue = null;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgSpisak.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgSpisak.Location = new System.Drawing.Point(6, 9);
            this.dgSpisak.MultiSelect = false;
            this.dgSpisak.Name = "dgSpisak";
            this.dgSpisak.ReadOnly = true;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F);
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            this.dgSpisak.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dgSpisak.RowHeadersVisible = false;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgSpisak.RowsDefaultCellStyle = dataGridViewCellStyle5;
            this.dgSpisak.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgSpisak.Size = new System.Drawing.Size(668, 292);
            this.dgSpisak.TabIndex = 103;
            this.dgSpisak.TabStop = false;
            this.dgSpisak.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgSpisak_ColumnHeaderMouseClick);
            this.dgSpisak.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dgSpisak_MouseUp);
            // 
            // bgwUcitaj
            // 
            this.bgwUcitaj.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwUcitaj_DoWork);
            this.bgwUcitaj.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwUcitaj_RunWorkerCompleted);
            // 
            // bnSpisak
            // 
            this.bnSpisak.AddNewItem = null;
            this.bnSpisak.AutoSize = false;
            this.bnSpisak.CountItem = this.bindingNavigatorCountItem;
            this.bnSpisak.CountItemFormat = "od {0}";
            this.bnSpisak.DeleteItem = null;
            this.bnSpisak.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bnSpisak.Font = new System.Drawing.Font("Segoe UI", 30F, System.Drawing.FontStyle.Bold);
            this.bnSpisak.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnObrisiDokument,
            this.tsSep1,
            this.btnPocetak,
            this.btnPrethodni,
            this.tsSep2,
            this.bindingNavigatorPositionItem,
            this.bindingNavigatorCountItem,
            this.tsSep3,
            this.btnNaredni,
            this.btnKraj,
            this.tsSep4,
            this.btnIzlazak,
            this.tsbtnWiFiBAT});
            this.bnSpisak.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.bnSpisak.Location = new System.Drawing.Point(0, 671);
            this.bnSpisak.MoveFirstItem = this.btnPocetak;
            this.bnSpisak.MoveLastItem = this.btnKraj;
            this.bnSpisak.MoveNextItem = this.btnNaredni;
            this.bnSpisak.MovePreviousItem = this.btnPrethodni;
            this.bnSpisak.Name = "bnSpisak";
            this.bnSpisak.PositionItem = this.bindingNavigatorPositionItem;
            this.bnSpisak.Size = new System.Drawing.Size(704, 90);
            this.bnSpisak.TabIndex = 11;
            this.bnSpisak.Text = "bnSpisak";
            // 
            // bindingNavigatorCountItem
            // 
            this.bindingNavigatorCountItem.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold);
            this.bindingNavigatorCountItem.Name = "bindingNavigatorCountItem";
            this.bindingNavigatorCountItem.Size = new System.Drawing.Size(94, 87);
            this.bindingNavigatorCountItem.Text = "od {0}";
            this.bindingNavigatorCountItem.ToolTipText = "Ukupan broj stranica";
            // 
            // btnObrisiDokument
            // 
            this.btnObrisiDokument.AutoToolTip = false;
            this.btnObrisiDokument.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnObrisiDokument.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold);
            this.btnObrisiDokument.Image = global::ZendeRio.Properties.Resources.Delete64;
            this.btnObrisiDokument.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnObrisiDokument.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnObrisiDokument.Name = "btnObrisiDokument";
            this.btnObrisiDokument.Size = new System.Drawing.Size(68, 87);
            this.btnObrisiDokument.Text = "Obriši";
            this.btnObrisiDokument.Click += new System.EventHandler(this.btnObrisiDokument_Click);
            // 
            // tsSep1
            // 
            this.tsSep1.Margin = new System.Windows.Forms.Padding(7, 0, 0, 0);
            this.tsSep1.Name = "tsSep1";
            this.tsSep1.Size = new System.Drawing.Size(6, 90);
            // 
            // btnPocetak
            // 
            this.btnPocetak.AutoSize = false;
            this.btnPocetak.AutoToolTip = false;
            this.btnPocetak.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnPocetak.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPocetak.Font = new System.Drawing.Font("Segoe UI", 30F, System.Drawing.FontStyle.Bold);
            this.btnPocetak.Image = global::ZendeRio.Properties.Resources.Actions_arrow_left_end_icon;
            this.btnPocetak.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnPocetak.Name = "btnPocetak";
            this.btnPocetak.RightToLeftAutoMirrorImage = true;
            this.btnPocetak.Size = new System.Drawing.Size(64, 64);
            this.btnPocetak.Text = "Move first";
            this.btnPocetak.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPocetak_MouseUp);
            // 
            // btnPrethodni
            // 
            this.btnPrethodni.AutoSize = false;
            this.btnPrethodni.AutoToolTip = false;
            this.btnPrethodni.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnPrethodni.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPrethodni.Font = new System.Drawing.Font("Segoe UI", 30F, System.Drawing.FontStyle.Bold);
            this.btnPrethodni.Image = global::ZendeRio.Properties.Resources.Actions_arrow_left_icon;
            this.btnPrethodni.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnPrethodni.Name = "btnPrethodni";
            this.btnPrethodni.RightToLeftAutoMirrorImage = true;
            this.btnPrethodni.Size = new System.Drawing.Size(64, 64);
            this.btnPrethodni.Text = "Move previous";
            this.btnPrethodni.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPrethodni_MouseUp);
            // 
            // tsSep2
            // 
            this.tsSep2.Name = "tsSep2";
            this.tsSep2.Size = new System.Drawing.Size(6, 90);
            // 
            // bindingNavigatorPositionItem
            // 
            this.bindingNavigatorPositionItem.AccessibleName = "Position";
            this.bindingNavigatorPositionItem.AutoSize = false;
            this.bindingNavigatorPositionItem.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold);
            this.bindingNavigatorPositionItem.Name = "bindingNavigatorPositionItem";
            this.bindingNavigatorPositionItem.ReadOnly = true;
            this.bindingNavigatorPositionItem.Size = new System.Drawing.Size(70, 43);
            this.bindingNavigatorPositionItem.Text = "0";
            this.bindingNavigatorPositionItem.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.bindingNavigatorPositionItem.ToolTipText = "Trenutna stranica";
            // 
            // tsSep3
            // 
            this.tsSep3.Name = "tsSep3";
            this.tsSep3.Size = new System.Drawing.Size(6, 90);
            // 
            // btnNaredni
            // 
            this.btnNaredni.AutoSize = false;
            this.btnNaredni.AutoToolTip = false;
            this.btnNaredni.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnNaredni.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNaredni.Font = new System.Drawing.Font("Segoe UI", 30F, System.Drawing.FontStyle.Bold);
            this.btnNaredni.Image = global::ZendeRio.Properties.Resources.Actions_arrow_right_icon;
            this.btnNaredni.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnNaredni.Name = "btnNaredni";
            this.btnNaredni.RightToLeftAutoMirrorImage = true;
            this.btnNaredni.Size = new System.Drawing.Size(64, 64);
            this.btnNaredni.Text = "Move next";
            this.btnNaredni.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnNaredni_MouseUp);
            // 
            // btnKraj
            // 
            this.btnKraj.AutoSize = false;
            this.btnKraj.AutoToolTip = false;
            this.btnKraj.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnKraj.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnKraj.Font = new System.Drawing.Font("Segoe UI", 30F, System.Drawing.FontStyle.Bold);
            this.btnKraj.Image = global::ZendeRio.Properties.Resources.Actions_arrow_right_end_icon;
            this.btnKraj.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnKraj.Name = "btnKraj";
            this.btnKraj.RightToLeftAutoMirrorImage = true;
            this.btnKraj.Size = new System.Drawing.Size(64, 64);
            this.btnKraj.Text = "Move last";
            this.btnKraj.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnKraj_MouseUp);
            // 
            // tsSep4
            // 
            this.tsSep4.Margin = new System.Windows.Forms.Padding(0, 0, 7, 0);
            this.tsSep4.Name = "tsSep4";
            this.tsSep4.Size = new System.Drawing.Size(6, 90);
            // 
            // btnIzlazak
            // 
            this.btnIzlazak.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnIzlazak.AutoToolTip = false;
            this.btnIzlazak.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold);
            this.btnIzlazak.Image = global::ZendeRio.Properties.Resources.Exit64;
            this.btnIzlazak.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnIzlazak.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnIzlazak.Name = "btnIzlazak";
            this.btnIzlazak.Size = new System.Drawing.Size(68, 87);
            this.btnIzlazak.Click += new System.EventHandler(this.btnIzlazak_Click);
            // 
            // tsbtnWiFiBAT
            // 
            this.tsbtnWiFiBAT.AutoSize = false;
            this.tsbtnWiFiBAT.AutoToolTip = false;
            this.tsbtnWiFiBAT.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tsbtnWiFiBAT.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnWiFiBAT.Font = new System.Drawing.Font("Segoe UI", 30F, System.Drawing.FontStyle.Bold);
            this.tsbtnWiFiBAT.Image = global::ZendeRio.Properties.Resources.WiFi48;
            this.tsbtnWiFiBAT.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtnWiFiBAT.Name = "tsbtnWiFiBAT";
            this.tsbtnWiFiBAT.RightToLeftAutoMirrorImage = true;
            this.tsbtnWiFiBAT.Size = new System.Drawing.Size(64, 64);
            this.tsbtnWiFiBAT.Text = "Move next";
            this.tsbtnWiFiBAT.Click += new System.EventHandler(this.tsbtnWiFiBAT_Click);
            // 
            // Dokumenti
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(704, 761);
            this.Controls.Add(this.bnSpisak);
            this.Controls.Add(this.gbSifarnici);
            this.Controls.Add(this.gbSpisak);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(720, 800);
            this.Name = "Dokumenti";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "brineVex";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Dokumenti_FormClosed);
            this.gbSifarnici.ResumeLayout(false);
            this.gbSifarnici.PerformLayout();
            this.gbSpisak.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgSpisak)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bnSpisak)).EndInit();
            this.bnSpisak.ResumeLayout(false);
            this.bnSpisak.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gbSifarnici;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblSkladiste;
        private System.Windows.Forms.ComboBox cbSkladiste;
        private System.Windows.Forms.Button btnUcitajRacun;
        private System.Windows.Forms.TextBox tbUcitajRacun;
        private System.Windows.Forms.GroupBox gbSpisak;
        private System.ComponentModel.BackgroundWorker bgwUcitaj;
        private System.Windows.Forms.Button btnOtvori;
        private System.Windows.Forms.BindingNavigator bnSpisak;
        private System.Windows.Forms.ToolStripLabel bindingNavigatorCountItem;
        private System.Windows.Forms.ToolStripButton btnObrisiDokument;
        private System.Windows.Forms.ToolStripSeparator tsSep1;
        private System.Windows.Forms.ToolStripButton btnPocetak;
        private System.Windows.Forms.ToolStripButton btnPrethodni;
        private System.Windows.Forms.ToolStripSeparator tsSep2;
        private System.Windows.Forms.ToolStripTextBox bindingNavigatorPositionItem;
        private System.Windows.Forms.ToolStripSeparator tsSep3;
        private System.Windows.Forms.ToolStripButton btnNaredni;
        private System.Windows.Forms.ToolStripButton btnKraj;
        private System.Windows.Forms.ToolStripSeparator tsSep4;
        private System.Windows.Forms.ToolStripButton btnIzlazak;
        private System.Windows.Forms.DataGridView dgSpisak;
        private System.Windows.Forms.DateTimePicker dtpRN;
        private System.Windows.Forms.Label lblRN;
        private System.Windows.Forms.TextBox tbKupac;
        private System.Windows.Forms.ToolStripButton tsbtnWiFiBAT;
    }
}
