// Stand-in for the grid library's columns, built on DataGridView: a Column is a
// DataGridViewTextBoxColumn with the extra settings the forms give it. ImageMap and DataMap are
// read by the grid when it paints and formats the column's cells.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class Column : DataGridViewTextBoxColumn
    {
        private Type dataType;
        private CellStyle style;

        public Column()
        {
            SortMode = DataGridViewColumnSortMode.Programmatic;
            CellTemplate = new CelulaTexto();
        }

        public string Caption
        {
            get { return HeaderText; }
            set { HeaderText = value; }
        }

        /// <summary>A width under the DataGridView's minimum (such as 0) is raised to that minimum.</summary>
        public new int Width
        {
            get { return base.Width; }
            set { base.Width = Math.Max(value, MinimumWidth); }
        }

        public Type DataType
        {
            get { return dataType; }
            set
            {
                dataType = value;
                ValueType = value;
            }
        }

        public object UserData { get; set; }

        public TextAlignEnum TextAlign
        {
            get { return Alinhamento.DeGrelha(DefaultCellStyle.Alignment); }
            set { DefaultCellStyle.Alignment = Alinhamento.ParaGrelha(value); }
        }

        public TextAlignEnum TextAlignFixed
        {
            get { return Alinhamento.DeGrelha(HeaderCell.Style.Alignment); }
            set { HeaderCell.Style.Alignment = Alinhamento.ParaGrelha(value); }
        }

        public string Format
        {
            get { return DefaultCellStyle.Format; }
            set { DefaultCellStyle.Format = value; }
        }

        public bool AllowEditing
        {
            get { return !ReadOnly; }
            set { ReadOnly = !value; }
        }

        /// <summary>Cell value to image: a mapped value is painted as its image.</summary>
        public IDictionary ImageMap { get; set; }

        /// <summary>Cell value to display text: a mapped value is shown as its text.</summary>
        public IDictionary DataMap { get; set; }

        public bool ImageAndText { get; set; } = true;

        public ImageAlignEnum ImageAlign { get; set; } = ImageAlignEnum.CenterCenter;

        public CellStyle Style
        {
            get
            {
                if (style == null)
                    style = new CellStyle(DefaultCellStyle);
                return style;
            }
        }

        /// <summary>
        /// Looks a cell value up in a map, first as it is and then by its text, since lists built
        /// from text carry string keys while the table holds numbers. Null when not mapped.
        /// </summary>
        internal static object Mapeia(IDictionary mapa, object valor)
        {
            if (mapa == null || valor == null || valor == DBNull.Value)
                return null;
            if (mapa.Contains(valor))
                return mapa[valor];
            string texto = Convert.ToString(valor);
            foreach (DictionaryEntry de in mapa)
            {
                if (Convert.ToString(de.Key) == texto)
                    return de.Value;
            }
            return null;
        }
    }

    /// <summary>
    /// A text cell that shows its text as stored: Mono's DataGridView reads '&' as a mnemonic
    /// prefix when it paints, so each '&' is doubled for the paint alone.
    /// </summary>
    internal class CelulaTexto : DataGridViewTextBoxCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            string texto = formattedValue as string;
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, texto == null ? formattedValue : texto.Replace("&", "&&"), errorText, cellStyle, advancedBorderStyle, paintParts);
        }
    }

    /// <summary>
    /// The grid's columns, one to one with the DataGridView's columns. Fixed is kept as given:
    /// the grids here have no fixed column.
    /// </summary>
    public class ColumnCollection : IEnumerable
    {
        private readonly C1FlexGrid grid;

        internal ColumnCollection(C1FlexGrid grid)
        {
            this.grid = grid;
        }

        public Column this[int index]
        {
            get { return (Column)grid.Columns[index]; }
        }

        /// <summary>Finds by name, ignoring case; an unknown name throws.</summary>
        public Column this[string name]
        {
            get
            {
                int i = IndexOf(name);
                if (i < 0)
                    throw new ArgumentException("Coluna inexistente: " + name);
                return this[i];
            }
        }

        public int Count
        {
            get { return grid.Columns.Count; }
            set
            {
                while (grid.Columns.Count > value)
                    grid.Columns.RemoveAt(grid.Columns.Count - 1);
                while (grid.Columns.Count < value)
                    grid.Columns.Add(new Column());
            }
        }

        public int Fixed { get; set; }

        public void Remove(int index)
        {
            grid.Columns.RemoveAt(index);
        }

        internal int IndexOf(string name)
        {
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (string.Equals(grid.Columns[i].Name, name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        public IEnumerator GetEnumerator()
        {
            return grid.Columns.GetEnumerator();
        }
    }
}
