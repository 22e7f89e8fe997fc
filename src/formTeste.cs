/*
 * Test form: its menu item shows the Valor control's Val in a message box, Fechar closes the form,
 * and button2 does nothing.
 */
using System;
using System.Windows.Forms;

namespace AllaVo
{
    public partial class formTeste : Form
    {

        public formTeste()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            MessageBox.Show(valor1.Val.ToString());
        }
    }
}
