namespace AllaVo
{
    partial class formConfigura
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuGravar;
        private System.Windows.Forms.MenuItem menuCancelar;
        private System.Windows.Forms.Label lblSQLServer;
        private System.Windows.Forms.TextBox txtSQLServer;
        private System.Windows.Forms.Label lblSQLLogin;
        private System.Windows.Forms.TextBox txtSQLLogin;
        private System.Windows.Forms.Label lblSQLPassword;
        private System.Windows.Forms.TextBox txtSQLPassword;
        private System.Windows.Forms.Label lblSQLDatabase;
        private System.Windows.Forms.TextBox txtSQLDatabase;
        private System.Windows.Forms.Label lblPathDB;
        private System.Windows.Forms.TextBox txtPathDB;
        private System.Windows.Forms.Label lblVendedor;
        private System.Windows.Forms.TextBox txtVendedor;
        private System.Windows.Forms.Label lblCodigoECNVendedor;
        private System.Windows.Forms.TextBox txtCodigoECNVendedor;
        private System.Windows.Forms.Label lblImprimeComPort;
        private System.Windows.Forms.TextBox txtImprimeComPort;
        private System.Windows.Forms.Label lblImprimeComSpeed;
        private System.Windows.Forms.TextBox txtImprimeComSpeed;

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
            this.menuGravar = new System.Windows.Forms.MenuItem();
            this.menuCancelar = new System.Windows.Forms.MenuItem();
            this.lblSQLServer = new System.Windows.Forms.Label();
            this.txtSQLServer = new System.Windows.Forms.TextBox();
            this.lblSQLLogin = new System.Windows.Forms.Label();
            this.txtSQLLogin = new System.Windows.Forms.TextBox();
            this.lblSQLPassword = new System.Windows.Forms.Label();
            this.txtSQLPassword = new System.Windows.Forms.TextBox();
            this.lblSQLDatabase = new System.Windows.Forms.Label();
            this.txtSQLDatabase = new System.Windows.Forms.TextBox();
            this.lblPathDB = new System.Windows.Forms.Label();
            this.txtPathDB = new System.Windows.Forms.TextBox();
            this.lblVendedor = new System.Windows.Forms.Label();
            this.txtVendedor = new System.Windows.Forms.TextBox();
            this.lblCodigoECNVendedor = new System.Windows.Forms.Label();
            this.txtCodigoECNVendedor = new System.Windows.Forms.TextBox();
            this.lblImprimeComPort = new System.Windows.Forms.Label();
            this.txtImprimeComPort = new System.Windows.Forms.TextBox();
            this.lblImprimeComSpeed = new System.Windows.Forms.Label();
            this.txtImprimeComSpeed = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuGravar);
            this.mainMenu1.MenuItems.Add(this.menuCancelar);
            // 
            // menuGravar
            // 
            this.menuGravar.Text = "Gravar";
            this.menuGravar.Click += new System.EventHandler(this.menuGravar_Click);
            // 
            // menuCancelar
            // 
            this.menuCancelar.Text = "Cancelar";
            this.menuCancelar.Click += new System.EventHandler(this.menuCancelar_Click);
            // 
            // lblSQLServer
            // 
            this.lblSQLServer.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblSQLServer.Location = new System.Drawing.Point(3, 7);
            this.lblSQLServer.Name = "lblSQLServer";
            this.lblSQLServer.Size = new System.Drawing.Size(94, 16);
            this.lblSQLServer.Text = "Servidor SQL";
            // 
            // txtSQLServer
            // 
            this.txtSQLServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSQLServer.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txtSQLServer.Location = new System.Drawing.Point(100, 4);
            this.txtSQLServer.MaxLength = 50;
            this.txtSQLServer.Name = "txtSQLServer";
            this.txtSQLServer.Size = new System.Drawing.Size(137, 21);
            this.txtSQLServer.TabIndex = 0;
            // 
            // lblSQLLogin
            // 
            this.lblSQLLogin.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblSQLLogin.Location = new System.Drawing.Point(3, 33);
            this.lblSQLLogin.Name = "lblSQLLogin";
            this.lblSQLLogin.Size = new System.Drawing.Size(94, 16);
            this.lblSQLLogin.Text = "Login SQL";
            // 
            // txtSQLLogin
            // 
            this.txtSQLLogin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSQLLogin.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txtSQLLogin.Location = new System.Drawing.Point(100, 30);
            this.txtSQLLogin.MaxLength = 50;
            this.txtSQLLogin.Name = "txtSQLLogin";
            this.txtSQLLogin.Size = new System.Drawing.Size(137, 21);
            this.txtSQLLogin.TabIndex = 1;
            // 
            // lblSQLPassword
            // 
            this.lblSQLPassword.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblSQLPassword.Location = new System.Drawing.Point(3, 59);
            this.lblSQLPassword.Name = "lblSQLPassword";
            this.lblSQLPassword.Size = new System.Drawing.Size(94, 16);
            this.lblSQLPassword.Text = "Password SQL";
            // 
            // txtSQLPassword
            // 
            this.txtSQLPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSQLPassword.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txtSQLPassword.Location = new System.Drawing.Point(100, 56);
            this.txtSQLPassword.MaxLength = 100;
            this.txtSQLPassword.Name = "txtSQLPassword";
            this.txtSQLPassword.PasswordChar = '*';
            this.txtSQLPassword.Size = new System.Drawing.Size(137, 21);
            this.txtSQLPassword.TabIndex = 2;
            // 
            // lblSQLDatabase
            // 
            this.lblSQLDatabase.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblSQLDatabase.Location = new System.Drawing.Point(3, 85);
            this.lblSQLDatabase.Name = "lblSQLDatabase";
            this.lblSQLDatabase.Size = new System.Drawing.Size(94, 16);
            this.lblSQLDatabase.Text = "Base de dados SQL";
            // 
            // txtSQLDatabase
            // 
            this.txtSQLDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSQLDatabase.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txtSQLDatabase.Location = new System.Drawing.Point(100, 82);
            this.txtSQLDatabase.MaxLength = 30;
            this.txtSQLDatabase.Name = "txtSQLDatabase";
            this.txtSQLDatabase.Size = new System.Drawing.Size(137, 21);
            this.txtSQLDatabase.TabIndex = 3;
            // 
            // lblPathDB
            // 
            this.lblPathDB.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblPathDB.Location = new System.Drawing.Point(3, 111);
            this.lblPathDB.Name = "lblPathDB";
            this.lblPathDB.Size = new System.Drawing.Size(94, 16);
            this.lblPathDB.Text = "Pasta dos dados";
            // 
            // txtPathDB
            // 
            this.txtPathDB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPathDB.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txtPathDB.Location = new System.Drawing.Point(100, 108);
            this.txtPathDB.MaxLength = 250;
            this.txtPathDB.Name = "txtPathDB";
            this.txtPathDB.Size = new System.Drawing.Size(137, 21);
            this.txtPathDB.TabIndex = 4;
            // 
            // lblVendedor
            // 
            this.lblVendedor.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblVendedor.Location = new System.Drawing.Point(3, 137);
            this.lblVendedor.Name = "lblVendedor";
            this.lblVendedor.Size = new System.Drawing.Size(94, 16);
            this.lblVendedor.Text = "Vendedor";
            // 
            // txtVendedor
            // 
            this.txtVendedor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtVendedor.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txtVendedor.Location = new System.Drawing.Point(100, 134);
            this.txtVendedor.MaxLength = 2;
            this.txtVendedor.Name = "txtVendedor";
            this.txtVendedor.Size = new System.Drawing.Size(137, 21);
            this.txtVendedor.TabIndex = 5;
            // 
            // lblCodigoECNVendedor
            // 
            this.lblCodigoECNVendedor.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblCodigoECNVendedor.Location = new System.Drawing.Point(3, 163);
            this.lblCodigoECNVendedor.Name = "lblCodigoECNVendedor";
            this.lblCodigoECNVendedor.Size = new System.Drawing.Size(94, 16);
            this.lblCodigoECNVendedor.Text = "Vendedor ECN";
            // 
            // txtCodigoECNVendedor
            // 
            this.txtCodigoECNVendedor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCodigoECNVendedor.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txtCodigoECNVendedor.Location = new System.Drawing.Point(100, 160);
            this.txtCodigoECNVendedor.MaxLength = 4;
            this.txtCodigoECNVendedor.Name = "txtCodigoECNVendedor";
            this.txtCodigoECNVendedor.Size = new System.Drawing.Size(137, 21);
            this.txtCodigoECNVendedor.TabIndex = 6;
            // 
            // lblImprimeComPort
            // 
            this.lblImprimeComPort.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblImprimeComPort.Location = new System.Drawing.Point(3, 189);
            this.lblImprimeComPort.Name = "lblImprimeComPort";
            this.lblImprimeComPort.Size = new System.Drawing.Size(94, 16);
            this.lblImprimeComPort.Text = "Porta impressora";
            // 
            // txtImprimeComPort
            // 
            this.txtImprimeComPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtImprimeComPort.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txtImprimeComPort.Location = new System.Drawing.Point(100, 186);
            this.txtImprimeComPort.MaxLength = 5;
            this.txtImprimeComPort.Name = "txtImprimeComPort";
            this.txtImprimeComPort.Size = new System.Drawing.Size(137, 21);
            this.txtImprimeComPort.TabIndex = 7;
            // 
            // lblImprimeComSpeed
            // 
            this.lblImprimeComSpeed.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblImprimeComSpeed.Location = new System.Drawing.Point(3, 215);
            this.lblImprimeComSpeed.Name = "lblImprimeComSpeed";
            this.lblImprimeComSpeed.Size = new System.Drawing.Size(94, 16);
            this.lblImprimeComSpeed.Text = "Velocidade porta";
            // 
            // txtImprimeComSpeed
            // 
            this.txtImprimeComSpeed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtImprimeComSpeed.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txtImprimeComSpeed.Location = new System.Drawing.Point(100, 212);
            this.txtImprimeComSpeed.MaxLength = 6;
            this.txtImprimeComSpeed.Name = "txtImprimeComSpeed";
            this.txtImprimeComSpeed.Size = new System.Drawing.Size(137, 21);
            this.txtImprimeComSpeed.TabIndex = 8;
            // 
            // formConfigura
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.txtImprimeComSpeed);
            this.Controls.Add(this.lblImprimeComSpeed);
            this.Controls.Add(this.txtImprimeComPort);
            this.Controls.Add(this.lblImprimeComPort);
            this.Controls.Add(this.txtCodigoECNVendedor);
            this.Controls.Add(this.lblCodigoECNVendedor);
            this.Controls.Add(this.txtVendedor);
            this.Controls.Add(this.lblVendedor);
            this.Controls.Add(this.txtPathDB);
            this.Controls.Add(this.lblPathDB);
            this.Controls.Add(this.txtSQLDatabase);
            this.Controls.Add(this.lblSQLDatabase);
            this.Controls.Add(this.txtSQLPassword);
            this.Controls.Add(this.lblSQLPassword);
            this.Controls.Add(this.txtSQLLogin);
            this.Controls.Add(this.lblSQLLogin);
            this.Controls.Add(this.txtSQLServer);
            this.Controls.Add(this.lblSQLServer);
            this.Menu = this.mainMenu1;
            this.Name = "formConfigura";
            this.Text = "Configurações";
            this.ResumeLayout(false);

        }
    }
}
