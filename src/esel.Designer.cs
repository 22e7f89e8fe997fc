using System;


namespace AllaVo
{
    partial class esel
    {
        /// <summary> 
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Designer de Componentes

        /// <summary> 
        /// Método necessário para suporte ao Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboSel = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // comboSel
            // 
            this.comboSel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboSel.Location = new System.Drawing.Point(0, 0);
            this.comboSel.Name = "comboSel";
            this.comboSel.Size = new System.Drawing.Size(182, 22);
            this.comboSel.TabIndex = 0;
            this.comboSel.SelectedIndexChanged += new System.EventHandler(this.comboSel_SelectedIndexChanged);
            // 
            // esel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.comboSel);
            this.Name = "esel";
            this.Size = new System.Drawing.Size(182, 23);
            this.Click += new System.EventHandler(this.esel_Click);
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.ComboBox comboSel;
        public event SelChangeHandler SelChange;
        private string mvChave = "";
        private string mvLista = "";
        private System.Data.DataTable dt;
    }
}
