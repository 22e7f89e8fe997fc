namespace AllaVo
{
    partial class formImportaDados
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuIImportar;
        private System.Windows.Forms.MenuItem menuCancelar;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblStatus0;
        private System.Windows.Forms.ListBox listStatus;
        private Microsoft.WindowsCE.Forms.Notification notification1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelSQL;
        private System.Windows.Forms.RadioButton radioSQL;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.RadioButton radioECN;
        private System.Windows.Forms.Label labelECN;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.CheckBox checkObras;
        private System.Windows.Forms.CheckBox checkInventario;
        private System.Windows.Forms.CheckBox checkTransferencias;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formImportaDados));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuIImportar = new System.Windows.Forms.MenuItem();
            this.menuCancelar = new System.Windows.Forms.MenuItem();
            this.lblInfo = new System.Windows.Forms.Label();
            this.lblStatus0 = new System.Windows.Forms.Label();
            this.listStatus = new System.Windows.Forms.ListBox();
            this.notification1 = new Microsoft.WindowsCE.Forms.Notification();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelSQL = new System.Windows.Forms.Label();
            this.radioSQL = new System.Windows.Forms.RadioButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.radioECN = new System.Windows.Forms.RadioButton();
            this.labelECN = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.checkObras = new System.Windows.Forms.CheckBox();
            this.checkInventario = new System.Windows.Forms.CheckBox();
            this.checkTransferencias = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuIImportar);
            this.mainMenu1.MenuItems.Add(this.menuCancelar);
            // 
            // menuIImportar
            // 
            this.menuIImportar.Text = "Importar";
            this.menuIImportar.Click += new System.EventHandler(this.menuIImportar_Click);
            // 
            // menuCancelar
            // 
            this.menuCancelar.Text = "Fechar";
            this.menuCancelar.Click += new System.EventHandler(this.menuCancelar_Click);
            // 
            // lblInfo
            // 
            this.lblInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblInfo.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblInfo.ForeColor = System.Drawing.Color.Red;
            this.lblInfo.Location = new System.Drawing.Point(0, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(240, 53);
            this.lblInfo.Text = "label1";
            // 
            // lblStatus0
            // 
            this.lblStatus0.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.lblStatus0.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblStatus0.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblStatus0.Location = new System.Drawing.Point(0, 53);
            this.lblStatus0.Name = "lblStatus0";
            this.lblStatus0.Size = new System.Drawing.Size(240, 15);
            this.lblStatus0.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // listStatus
            // 
            this.listStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listStatus.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.listStatus.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.listStatus.Location = new System.Drawing.Point(0, 71);
            this.listStatus.Name = "listStatus";
            this.listStatus.Size = new System.Drawing.Size(240, 119);
            this.listStatus.TabIndex = 6;
            // 
            // notification1
            // 
            this.notification1.Text = "notification1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.labelSQL);
            this.panel1.Controls.Add(this.radioSQL);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.radioECN);
            this.panel1.Controls.Add(this.labelECN);
            this.panel1.Controls.Add(this.pictureBox2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 220);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 48);
            // 
            // labelSQL
            // 
            this.labelSQL.ForeColor = System.Drawing.Color.Green;
            this.labelSQL.Location = new System.Drawing.Point(52, 25);
            this.labelSQL.Name = "labelSQL";
            this.labelSQL.Size = new System.Drawing.Size(182, 18);
            // 
            // radioSQL
            // 
            this.radioSQL.Enabled = false;
            this.radioSQL.Location = new System.Drawing.Point(4, 22);
            this.radioSQL.Name = "radioSQL";
            this.radioSQL.Size = new System.Drawing.Size(19, 20);
            this.radioSQL.TabIndex = 2;
            this.radioSQL.TabStop = false;
            this.radioSQL.CheckedChanged += new System.EventHandler(this.radioSQL_CheckedChanged);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(29, 24);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(17, 18);
            // 
            // radioECN
            // 
            this.radioECN.Enabled = false;
            this.radioECN.Location = new System.Drawing.Point(4, 4);
            this.radioECN.Name = "radioECN";
            this.radioECN.Size = new System.Drawing.Size(19, 20);
            this.radioECN.TabIndex = 2;
            this.radioECN.TabStop = false;
            this.radioECN.CheckedChanged += new System.EventHandler(this.radioECN_CheckedChanged);
            // 
            // labelECN
            // 
            this.labelECN.ForeColor = System.Drawing.Color.Green;
            this.labelECN.Location = new System.Drawing.Point(52, 6);
            this.labelECN.Name = "labelECN";
            this.labelECN.Size = new System.Drawing.Size(182, 18);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(29, 5);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(17, 18);
            // 
            // checkObras
            // 
            this.checkObras.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.checkObras.Location = new System.Drawing.Point(0, 194);
            this.checkObras.Name = "checkObras";
            this.checkObras.Size = new System.Drawing.Size(57, 20);
            this.checkObras.TabIndex = 9;
            this.checkObras.Text = "Obras";
            // 
            // checkInventario
            // 
            this.checkInventario.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.checkInventario.Location = new System.Drawing.Point(55, 194);
            this.checkInventario.Name = "checkInventario";
            this.checkInventario.Size = new System.Drawing.Size(77, 20);
            this.checkInventario.TabIndex = 10;
            this.checkInventario.Text = "Inventário";
            // 
            // checkTransferencias
            // 
            this.checkTransferencias.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.checkTransferencias.Location = new System.Drawing.Point(138, 194);
            this.checkTransferencias.Name = "checkTransferencias";
            this.checkTransferencias.Size = new System.Drawing.Size(94, 20);
            this.checkTransferencias.TabIndex = 11;
            this.checkTransferencias.Text = "Transferências";
            // 
            // formImportaDados
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.checkTransferencias);
            this.Controls.Add(this.checkInventario);
            this.Controls.Add(this.checkObras);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.listStatus);
            this.Controls.Add(this.lblStatus0);
            this.Controls.Add(this.lblInfo);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "formImportaDados";
            this.Text = "Importação de Dados";
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Activated += new System.EventHandler(this.formImportaDados_Activated);
            this.Shown += new System.EventHandler(this.formImportaDados_Activated);
            this.Load += new System.EventHandler(this.formImportaDados_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
