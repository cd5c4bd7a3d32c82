namespace ZendeRio
{
    partial class Prijava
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Prijava));
            this.txtLozinka = new System.Windows.Forms.TextBox();
            this.txtOperater = new System.Windows.Forms.TextBox();
            this.lbOperater = new System.Windows.Forms.Label();
            this.lbLozinka = new System.Windows.Forms.Label();
            this.btnPostavke = new System.Windows.Forms.Button();
            this.btnOperateri = new System.Windows.Forms.Button();
            this.btnOtkaziPrijavu = new System.Windows.Forms.Button();
            this.btnPrijava = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtLozinka
            // 
            this.txtLozinka.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLozinka.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F);
            this.txtLozinka.Location = new System.Drawing.Point(12, 247);
            this.txtLozinka.MaxLength = 30;
            this.txtLozinka.Name = "txtLozinka";
            this.txtLozinka.PasswordChar = '*';
            this.txtLozinka.Size = new System.Drawing.Size(680, 80);
            this.txtLozinka.TabIndex = 1;
            this.txtLozinka.WordWrap = false;
            this.txtLozinka.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtLozinka_KeyDown);
            this.txtLozinka.MouseUp += new System.Windows.Forms.MouseEventHandler(this.txtLozinka_MouseUp);
            // 
            // txtOperater
            // 
            this.txtOperater.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOperater.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtOperater.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F);
            this.txtOperater.Location = new System.Drawing.Point(12, 88);
            this.txtOperater.MaxLength = 30;
            this.txtOperater.Name = "txtOperater";
            this.txtOperater.Size = new System.Drawing.Size(680, 80);
            this.txtOperater.TabIndex = 0;
            this.txtOperater.WordWrap = false;
            this.txtOperater.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtOperater_KeyDown);
            this.txtOperater.MouseUp += new System.Windows.Forms.MouseEventHandler(this.txtOperater_MouseUp);
            this.txtOperater.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtOperater_PreviewKeyDown);
            // 
            // lbOperater
            // 
            this.lbOperater.AutoSize = true;
            this.lbOperater.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F);
            this.lbOperater.Location = new System.Drawing.Point(12, 12);
            this.lbOperater.Name = "lbOperater";
            this.lbOperater.Size = new System.Drawing.Size(304, 73);
            this.lbOperater.TabIndex = 78;
            this.lbOperater.Text = "Operater:";
            // 
            // lbLozinka
            // 
            this.lbLozinka.AutoSize = true;
            this.lbLozinka.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F);
            this.lbLozinka.Location = new System.Drawing.Point(12, 171);
            this.lbLozinka.Name = "lbLozinka";
            this.lbLozinka.Size = new System.Drawing.Size(272, 73);
            this.lbLozinka.TabIndex = 79;
            this.lbLozinka.Text = "Lozinka:";
            // 
            // btnPostavke
            // 
            this.btnPostavke.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnPostavke.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnPostavke.ForeColor = System.Drawing.Color.Green;
            this.btnPostavke.Image = global::ZendeRio.Properties.Resources.Settings96;
            this.btnPostavke.Location = new System.Drawing.Point(12, 668);
            this.btnPostavke.Name = "btnPostavke";
            this.btnPostavke.Size = new System.Drawing.Size(117, 117);
            this.btnPostavke.TabIndex = 81;
            this.btnPostavke.TabStop = false;
            this.btnPostavke.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPostavke.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPostavke.UseVisualStyleBackColor = true;
            this.btnPostavke.Click += new System.EventHandler(this.btnPostavke_Click);
            this.btnPostavke.KeyDown += new System.Windows.Forms.KeyEventHandler(this.btnPostavke_KeyDown);
            // 
            // btnOperateri
            // 
            this.btnOperateri.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOperateri.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnOperateri.ForeColor = System.Drawing.Color.Green;
            this.btnOperateri.Image = global::ZendeRio.Properties.Resources.Users96;
            this.btnOperateri.Location = new System.Drawing.Point(12, 545);
            this.btnOperateri.Name = "btnOperateri";
            this.btnOperateri.Size = new System.Drawing.Size(117, 117);
            this.btnOperateri.TabIndex = 80;
            this.btnOperateri.TabStop = false;
            this.btnOperateri.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnOperateri.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnOperateri.UseVisualStyleBackColor = true;
            this.btnOperateri.Click += new System.EventHandler(this.btnOperateri_Click);
            this.btnOperateri.KeyDown += new System.Windows.Forms.KeyEventHandler(this.btnOperateri_KeyDown);
            // 
            // btnOtkaziPrijavu
            // 
            this.btnOtkaziPrijavu.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOtkaziPrijavu.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F);
            this.btnOtkaziPrijavu.Image = global::ZendeRio.Properties.Resources.Logout64;
            this.btnOtkaziPrijavu.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOtkaziPrijavu.Location = new System.Drawing.Point(135, 668);
            this.btnOtkaziPrijavu.Name = "btnOtkaziPrijavu";
            this.btnOtkaziPrijavu.Size = new System.Drawing.Size(557, 119);
            this.btnOtkaziPrijavu.TabIndex = 3;
            this.btnOtkaziPrijavu.Text = "Izlaz";
            this.btnOtkaziPrijavu.UseVisualStyleBackColor = true;
            this.btnOtkaziPrijavu.Click += new System.EventHandler(this.btnOtkaziPrijavu_Click);
            this.btnOtkaziPrijavu.KeyDown += new System.Windows.Forms.KeyEventHandler(this.btnOtkaziPrijavu_KeyDown);
            // 
            // btnPrijava
            // 
            this.btnPrijava.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrijava.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F);
            this.btnPrijava.Image = global::ZendeRio.Properties.Resources.Login64;
            this.btnPrijava.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPrijava.Location = new System.Drawing.Point(135, 543);
            this.btnPrijava.Name = "btnPrijava";
            this.btnPrijava.Size = new System.Drawing.Size(557, 119);
            this.btnPrijava.TabIndex = 2;
            this.btnPrijava.Text = "Prijava";
            this.btnPrijava.UseVisualStyleBackColor = true;
            this.btnPrijava.Click += new System.EventHandler(this.btnPrijava_Click);
            this.btnPrijava.KeyDown += new System.Windows.Forms.KeyEventHandler(this.btnPrijava_KeyDown);
            // 
            // Prijava
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(704, 799);
            this.Controls.Add(this.btnPostavke);
            this.Controls.Add(this.btnOperateri);
            this.Controls.Add(this.btnOtkaziPrijavu);
            this.Controls.Add(this.btnPrijava);
            this.Controls.Add(this.txtLozinka);
            this.Controls.Add(this.txtOperater);
            this.Controls.Add(this.lbOperater);
            this.Controls.Add(this.lbLozinka);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(720, 663);
            this.Name = "Prijava";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Prijava - skladište";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Prijava_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnOtkaziPrijavu;
        private System.Windows.Forms.Button btnPrijava;
        private System.Windows.Forms.TextBox txtLozinka;
        private System.Windows.Forms.TextBox txtOperater;
        private System.Windows.Forms.Label lbOperater;
        private System.Windows.Forms.Label lbLozinka;
        private System.Windows.Forms.Button btnOperateri;
        private System.Windows.Forms.Button btnPostavke;
    }
}
