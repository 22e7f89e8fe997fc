namespace AllaVo
{
    partial class formMenu
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label lblInformacao;
        private System.Windows.Forms.Button butImportar;
        private System.Windows.Forms.Button butObras;
        private System.Windows.Forms.Button butConfigura;
        private System.Windows.Forms.Button butExportar;
        private System.Windows.Forms.MenuItem menuOpcoes;
        private System.Windows.Forms.MenuItem menuManutEmpresas;
        private System.Windows.Forms.MenuItem menuCriarEmpresa;
        private System.Windows.Forms.MenuItem menuEliminarEmpresa;
        private System.Windows.Forms.Button butRecolhaInventario;
        private System.Windows.Forms.Button butTransArmazens;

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
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuOpcoes = new System.Windows.Forms.MenuItem();
            this.menuManutEmpresas = new System.Windows.Forms.MenuItem();
            this.menuCriarEmpresa = new System.Windows.Forms.MenuItem();
            this.menuEliminarEmpresa = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.lblInformacao = new System.Windows.Forms.Label();
            this.butImportar = new System.Windows.Forms.Button();
            this.butObras = new System.Windows.Forms.Button();
            this.butConfigura = new System.Windows.Forms.Button();
            this.butExportar = new System.Windows.Forms.Button();
            this.butRecolhaInventario = new System.Windows.Forms.Button();
            this.butTransArmazens = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuOpcoes);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuOpcoes
            // 
            this.menuOpcoes.MenuItems.Add(this.menuManutEmpresas);
            this.menuOpcoes.Text = "Opções";
            this.menuOpcoes.Popup += new System.EventHandler(this.menuOpcoes_Popup);
            // 
            // menuManutEmpresas
            // 
            this.menuManutEmpresas.MenuItems.Add(this.menuCriarEmpresa);
            this.menuManutEmpresas.MenuItems.Add(this.menuEliminarEmpresa);
            this.menuManutEmpresas.Text = "Manutenção de Empresas";
            // 
            // menuCriarEmpresa
            // 
            this.menuCriarEmpresa.Text = "Criar Empresa";
            this.menuCriarEmpresa.Click += new System.EventHandler(this.menuCriarEmpresa_Click);
            // 
            // menuEliminarEmpresa
            // 
            this.menuEliminarEmpresa.Text = "Eliminar Empresa";
            this.menuEliminarEmpresa.Click += new System.EventHandler(this.menuEliminarEmpresa_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Sair";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // lblInformacao
            // 
            this.lblInformacao.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInformacao.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.lblInformacao.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblInformacao.Location = new System.Drawing.Point(3, 2);
            this.lblInformacao.Name = "lblInformacao";
            this.lblInformacao.Size = new System.Drawing.Size(233, 65);
            this.lblInformacao.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // butImportar
            // 
            this.butImportar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.butImportar.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.butImportar.Location = new System.Drawing.Point(3, 210);
            this.butImportar.Name = "butImportar";
            this.butImportar.Size = new System.Drawing.Size(234, 18);
            this.butImportar.TabIndex = 1;
            this.butImportar.Text = "Receber dados do servidor principal";
            this.butImportar.Click += new System.EventHandler(this.butImportar_Click);
            // 
            // butObras
            // 
            this.butObras.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.butObras.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.butObras.Location = new System.Drawing.Point(3, 150);
            this.butObras.Name = "butObras";
            this.butObras.Size = new System.Drawing.Size(234, 19);
            this.butObras.TabIndex = 0;
            this.butObras.Text = "Recolha de tempos (Obras)";
            this.butObras.Click += new System.EventHandler(this.butObras_Click);
            // 
            // butConfigura
            // 
            this.butConfigura.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.butConfigura.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.butConfigura.Location = new System.Drawing.Point(3, 248);
            this.butConfigura.Name = "butConfigura";
            this.butConfigura.Size = new System.Drawing.Size(234, 18);
            this.butConfigura.TabIndex = 3;
            this.butConfigura.Text = "Configurações diversas";
            this.butConfigura.Click += new System.EventHandler(this.butConfigura_Click);
            // 
            // butExportar
            // 
            this.butExportar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.butExportar.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.butExportar.Location = new System.Drawing.Point(3, 229);
            this.butExportar.Name = "butExportar";
            this.butExportar.Size = new System.Drawing.Size(234, 18);
            this.butExportar.TabIndex = 2;
            this.butExportar.Text = "Enviar movimentos para o servidor";
            this.butExportar.Click += new System.EventHandler(this.butExportar_Click);
            // 
            // butRecolhaInventario
            // 
            this.butRecolhaInventario.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.butRecolhaInventario.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.butRecolhaInventario.Location = new System.Drawing.Point(3, 170);
            this.butRecolhaInventario.Name = "butRecolhaInventario";
            this.butRecolhaInventario.Size = new System.Drawing.Size(234, 19);
            this.butRecolhaInventario.TabIndex = 5;
            this.butRecolhaInventario.Text = "Recolha de Inventário";
            this.butRecolhaInventario.Click += new System.EventHandler(this.butRecolhaInventario_Click);
            // 
            // butTransArmazens
            // 
            this.butTransArmazens.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.butTransArmazens.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.butTransArmazens.Location = new System.Drawing.Point(3, 190);
            this.butTransArmazens.Name = "butTransArmazens";
            this.butTransArmazens.Size = new System.Drawing.Size(234, 19);
            this.butTransArmazens.TabIndex = 7;
            this.butTransArmazens.Text = "Transferências entre armazéns";
            this.butTransArmazens.Click += new System.EventHandler(this.butTransArmazens_Click);
            // 
            // formMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.butTransArmazens);
            this.Controls.Add(this.butRecolhaInventario);
            this.Controls.Add(this.butExportar);
            this.Controls.Add(this.butConfigura);
            this.Controls.Add(this.butObras);
            this.Controls.Add(this.butImportar);
            this.Controls.Add(this.lblInformacao);
            this.Menu = this.mainMenu1;
            this.Name = "formMenu";
            this.Text = "AllaVo";
            this.Load += new System.EventHandler(this.formMenu_Load);
            this.ResumeLayout(false);

        }
    }
}
