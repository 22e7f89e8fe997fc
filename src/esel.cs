/*
 * Wraps a docked combo box bound to a key/text table. Assigning Lista decodes the string with
 * Funcoes.ListaToList, refills the table, rebinds and selects the first row. Chave reads or
 * presets the selected key, Texto reads the shown text, and every index change raises SelChange.
 */
using System;

using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace AllaVo
{
    public partial class esel : UserControl
    {
        public esel()
        {
            InitializeComponent();

            // The value column is the primary key, so a decoded list with a repeated key makes
            // Rows.Add throw and stops the load.
            dt = new DataTable();
            dt.Columns.Add(new DataColumn("value", typeof(object)));
            dt.Columns.Add(new DataColumn("text", typeof(string)));
            DataColumn[] c = { dt.Columns[0] };
            dt.PrimaryKey = c;

        }

        private void esel_Click(object sender, EventArgs e)
        {

        }

        public string Chave
        {
            // With no selection, the key last given to the setter is returned, so a preset is
            // reported before any list loads.
            get { int i = comboSel.SelectedIndex;
            if (i >= 0) return (string)comboSel.SelectedValue;
            else return mvChave; }
            set { mvChave = value;
            // An empty key leaves the current selection unchanged.
            if (mvChave.Length > 0) comboSel.SelectedValue = mvChave;}
        }

        public ComboBox m_ctrl
        {
            get { return comboSel; }
        }

        public string Texto
        {
            get { return comboSel.Text; }
        }

        public string Lista
        {
            get { return mvLista; }
            set { mvLista = value;
            LoadLista(); }
        }

        private void esel_Resize(object sender, EventArgs e)
        {
            this.Height = comboSel.Height;
            this.Width = comboSel.Width;
        }

        private void LoadLista()
        {
            // A null or empty list keeps the rows already loaded.
            if (mvLista == null) return;
            if(mvLista.Length==0) return;
            List<struct_Lista> l = Funcoes.ListaToList(mvLista);

            dt.Rows.Clear();
            for (int i = 0; i < l.Count; i++)
            {
                dt.Rows.Add(new object[] { l[i].Value, l[i].Texto });
            }
            comboSel.DisplayMember = "text";
            comboSel.ValueMember = "value";
            comboSel.DataSource = dt;
            comboSel.SelectedIndex = 0;
        }

        private void comboSel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelChange != null)
                SelChange();
        }
        

    }
}
