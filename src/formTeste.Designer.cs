namespace AllaVo
{
    partial class formTeste
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose() ;
            }
            base.Dispose( disposing ) ;
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.c1MaskedTextBox1 = new C1.Win.C1FlexGrid.C1MaskedTextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
            this.valor1 = new AllaVo.Valor();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // c1MaskedTextBox1
            // 
            this.c1MaskedTextBox1.Location = new System.Drawing.Point(20, 23);
            this.c1MaskedTextBox1.Mask = "!";
            this.c1MaskedTextBox1.Name = "c1MaskedTextBox1";
            this.c1MaskedTextBox1.PlaceHolder = '_';
            this.c1MaskedTextBox1.Size = new System.Drawing.Size(100, 21);
            this.c1MaskedTextBox1.TabIndex = 0;
            this.c1MaskedTextBox1.Text = "!";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(155, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 20);
            this.button1.TabIndex = 1;
            this.button1.Text = "Fechar";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(47, 85);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(72, 20);
            this.button2.TabIndex = 2;
            this.button2.Text = "button2";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(47, 161);
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(56, 22);
            this.numericUpDown1.TabIndex = 3;
            this.numericUpDown1.Value = new decimal( new int[] {
            25,
            0,
            0,
            65536} );
            // 
            // numericUpDown2
            // 
            this.numericUpDown2.Location = new System.Drawing.Point(127, 161);
            this.numericUpDown2.Name = "numericUpDown2";
            this.numericUpDown2.Size = new System.Drawing.Size(100, 22);
            this.numericUpDown2.TabIndex = 4;
            // 
            // valor1
            // 
            this.valor1.Decimais = 2;
            this.valor1.Location = new System.Drawing.Point(20, 50);
            this.valor1.Name = "valor1";
            this.valor1.Size = new System.Drawing.Size(100, 23);
            this.valor1.TabIndex = 5;
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "teste";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // formTeste
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.valor1);
            this.Controls.Add(this.numericUpDown2);
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.c1MaskedTextBox1);
            this.Menu = this.mainMenu1;
            this.Name = "formTeste";
            this.Text = "formTeste";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private C1.Win.C1FlexGrid.C1MaskedTextBox c1MaskedTextBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.NumericUpDown numericUpDown2;
        private Valor valor1;
        private System.Windows.Forms.MenuItem menuItem1;
    }
}
