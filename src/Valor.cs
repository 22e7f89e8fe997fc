/*
 * Numeric entry box built on a multiline TextBox. Keystrokes are filtered down to digits, one
 * decimal separator and one leading minus, and the typed text becomes a rounded double only on
 * validation. decValor holds the committed number and strValor holds its last formatted text.
 * Reading Val forces a validation first, while writing Val rounds the value and reformats it.
 * Decimais sets both the rounding places and the displayed fraction.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


namespace AllaVo
{
    public class Valor : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Backing delegate for onValChange. It is raised on every text change with decValor, which
        /// is the last committed value, not the text being typed.
        /// </summary>
        private ValChangeEventHandler onValChangeEvent;
        public event ValChangeEventHandler onValChange
        {
            add { onValChangeEvent += value; }
            remove { onValChangeEvent -= value; }
        }


        //Variáveis de controlo
        private int mvDecimais = 0;
        private double decValor = 0;
        private string strValor ="0";
        // --------------------
    

        // Components 
        #region Códigos gerados pelo Designer de Windows
        private System.Windows.Forms.TextBox txtValor;

        private System.ComponentModel.IContainer components;


        #endregion


        public Valor()
        {

            InitializeComponent();

            txtValor.TextChanged += new EventHandler(txtValor_TextChanged);
        }



        private void txtValor_TextChanged(object sender, EventArgs e)
        {
            if (onValChangeEvent != null)
            {
                onValChangeEvent(decValor);
            }
        }


        private void txtValor_LostFocus(object sender, EventArgs e)
        {
            txtValor.HideSelection = true;

        }

        private void txtValor_GotFocus(object sender, EventArgs e)
        {
            txtValor.HideSelection = false;
            // A zero value leaves the formatted text in place. Otherwise the raw, ungrouped number
            // replaces it so the user edits without separators, and SelectAll lets the first key
            // overwrite it.
            if (decValor != 0)
            {
                txtValor.Text = decValor.ToString();
            }

            txtValor.TextAlign = HorizontalAlignment.Right;
            txtValor.SelectAll();
        }

        private void txtValor_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter is swallowed so the multiline box never gets a line break; Backspace passes
            // straight through.
            if (Convert.ToInt32(e.KeyChar) == (int)Keys.Enter)
            {
                e.Handled = true;
                return;
            }
            //Pequeno truque se for Backspace
            if (Convert.ToInt32(e.KeyChar) == (int)Keys.Back)
            {
                return;
            }

            String strVal;
            char ch;

            ch = e.KeyChar;
            // The current culture's decimal separator is accepted only if the text has none yet.
            if (ch.ToString() ==  System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator )
            {
                if (txtValor.Text.IndexOf(e.KeyChar) >= 0)
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (e.KeyChar == '-')
            {
                if (txtValor.Text.IndexOf(e.KeyChar) >= 0)
                {
                    e.Handled = true;
                    return;
                }
                else
                {
                    // A minus is never typed in place. It is put at the front once and the
                    // keystroke is consumed, so a second press is ignored; the caret or selection
                    // moves one place on with the text, so the next digits land after the minus.
                    int inicio = txtValor.SelectionStart + 1, comprimento = txtValor.SelectionLength;
                    txtValor.Text = (e.KeyChar + txtValor.Text);
                    txtValor.Select(inicio, comprimento);
                    e.Handled = true;
                    return;
                }
            }
            else 
            {

                // Any other key is accepted only if its single character converts to a decimal,
                // which in practice means a digit. The rounded result is discarded; only the
                // exception matters.
                try
                {
                    strVal = e.KeyChar.ToString();
                    // se der erro é porque não é um número válido
                    Convert.ToDouble(Math.Round(Convert.ToDecimal(strVal), this.mvDecimais));
                }
                catch
                {
                    e.Handled = true;
                }

            
            }

           


        }

        //Mostrar o valor após a perca do Foco
        private void ShowValor()
        {
            // Decimais 0 gives whole numbers with group separators, Decimais 1 appends .0, and
            // Decimais 2 appends .#0.
            string valFormat = "###,###,###,###,##0";
            if (mvDecimais > 0)
            {
                string nC = new string('#', mvDecimais - 1);
                valFormat += "." + nC + "0";
            }

            strValor = decValor.ToString(valFormat);
            txtValor.Text = strValor;

        }

 
        /// <summary>
        /// Número de Casas Decimais pretendidas
        /// </summary>
        public int Decimais
        {
            get { return mvDecimais; }
            set { mvDecimais = value; }
        }

        /// <summary>
        /// Valor digitado na Caixa
        /// </summary>
        public double Val
        {
            get
            {
                // Reading Val validates and reformats the box first, so a value that was typed but
                // not yet validated is still returned.
                txtValor_Validated( new object(), new EventArgs());
                return (decValor);
            }
            set
            {
                decValor = Funcoes.ArredondaVal(value, this.mvDecimais);
                ShowValor();
            }
        }

        private void Valor_Click(object sender, EventArgs e)
        {

        }


        void Valor_GotFocus(object sender, EventArgs e)
        {
            txtValor.SelectAll();
        }

        private void txtValor_Validated(object sender, EventArgs e)
        {
            try
            {
                //Verificar se não esta branco
                string strVal = txtValor.Text;
                if (strVal.Length == 0)
                {
                    decValor = 0;
                }
                else
                {
                    // Non-empty text is parsed by MainMod.drdouble and rounded with ArredondaVal
                    // to Decimais places. If this throws, the catch puts back strValor, the last
                    // text ShowValor produced.
                    decValor = Funcoes.ArredondaVal(MainMod.drdouble(strVal), this.mvDecimais);
                }

                //Atribuir o Valor
                ShowValor();
            }
            catch
            {
                txtValor.Text = strValor;
            }
        }




        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region "Código gerado pelo Designer de Windows Forms "


        private void InitializeComponent()
        {
            this.txtValor = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtValor
            // 
            this.txtValor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtValor.HideSelection = false;
            this.txtValor.Location = new System.Drawing.Point(0, 0);
            this.txtValor.Multiline = true;
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(161, 32);
            this.txtValor.TabIndex = 0;
            this.txtValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValor.WordWrap = false;
            this.txtValor.GotFocus += new System.EventHandler(this.txtValor_GotFocus);
            this.txtValor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtValor_KeyPress);
            this.txtValor.Validated += new System.EventHandler(this.txtValor_Validated);
            // 
            // Valor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.txtValor);
            this.Name = "Valor";
            this.Size = new System.Drawing.Size(161, 32);
            this.Click += new System.EventHandler(this.Valor_Click);
            this.GotFocus += new System.EventHandler(this.Valor_GotFocus);
            this.ResumeLayout(false);

        }
        #endregion
 

    }
}
