// Stand-in for the grid library's rows, built on DataGridView. Grid rows are numbered with the
// Fixed header rows first: the DataGridView's column header plays row 0, and grid row i >= Fixed
// is the DataGridView's row i - Fixed (the view's record at that position when bound).
using System.Data;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class Row
    {
        private readonly C1FlexGrid grid;
        private readonly int index;

        internal Row(C1FlexGrid grid, int index)
        {
            this.grid = grid;
            this.index = index;
        }

        /// <summary>Header rows are never selected.</summary>
        public bool Selected
        {
            get { return index >= grid.Rows.Fixed && Linha.Selected; }
            set
            {
                if (index >= grid.Rows.Fixed)
                    Linha.Selected = value;
            }
        }

        /// <summary>For a header row this is the height of the DataGridView's column header.</summary>
        public int Height
        {
            get { return index < grid.Rows.Fixed ? grid.ColumnHeadersHeight : Linha.Height; }
            set
            {
                if (index < grid.Rows.Fixed)
                    grid.ColumnHeadersHeight = value;
                else
                    Linha.Height = value;
            }
        }

        private DataGridViewRow Linha
        {
            get { return grid.Linhas[index - grid.Rows.Fixed]; }
        }
    }

    public class RowCollection
    {
        private readonly C1FlexGrid grid;
        private int fixas = 1;

        internal RowCollection(C1FlexGrid grid)
        {
            this.grid = grid;
        }

        public Row this[int index]
        {
            get { return new Row(grid, index); }
        }

        /// <summary>The header rows; the DataGridView shows its column header while there is one.</summary>
        public int Fixed
        {
            get { return fixas; }
            set
            {
                fixas = value;
                grid.ColumnHeadersVisible = value > 0;
            }
        }

        /// <summary>Header rows plus data rows. Setting it adds or drops rows of an unbound grid.</summary>
        public int Count
        {
            get { return fixas + grid.Linhas.Count; }
            set
            {
                if (value < fixas)
                    Fixed = value;
                int dados = value - fixas;
                if (grid.DataSource != null)
                    return;
                while (grid.Linhas.Count > dados)
                    grid.Linhas.RemoveAt(grid.Linhas.Count - 1);
                if (grid.Linhas.Count < dados)
                    grid.Linhas.Add(dados - grid.Linhas.Count);
            }
        }

        /// <summary>
        /// Removing a header row lowers Fixed. Removing a bound data row deletes its record from
        /// the view (and so from the table behind it).
        /// </summary>
        public void Remove(int index)
        {
            if (index < fixas)
            {
                Fixed = fixas - 1;
                return;
            }
            DataGridViewRow linha = grid.Linhas[index - fixas];
            DataRowView registo = linha.DataBoundItem as DataRowView;
            if (registo != null)
                registo.Delete();
            else
                grid.Linhas.Remove(linha);
        }
    }
}
