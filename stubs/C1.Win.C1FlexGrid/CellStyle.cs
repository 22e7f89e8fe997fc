// Stand-in for the grid library's cell styles, built on DataGridView: a CellStyle is a view onto
// a DataGridViewCellStyle, so setting a property restyles whatever cells use it.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class CellStyle
    {
        internal readonly DataGridViewCellStyle Estilo;
        private int imageSpacing;

        internal CellStyle(DataGridViewCellStyle estilo)
        {
            Estilo = estilo;
        }

        public Color BackColor
        {
            get { return Estilo.BackColor; }
            set { Estilo.BackColor = value; }
        }

        public Color ForeColor
        {
            get { return Estilo.ForeColor; }
            set { Estilo.ForeColor = value; }
        }

        public Font Font
        {
            get { return Estilo.Font; }
            set { Estilo.Font = value; }
        }

        public TextAlignEnum TextAlign
        {
            get { return Alinhamento.DeGrelha(Estilo.Alignment); }
            set { Estilo.Alignment = Alinhamento.ParaGrelha(value); }
        }

        /// <summary>Kept for image columns; the DataGridView has no such spacing.</summary>
        public int ImageSpacing
        {
            get { return imageSpacing; }
            set { imageSpacing = value; }
        }
    }

    /// <summary>Fixed styles the header row; Add gives a named style for SetCellStyle.</summary>
    public class CellStyleCollection
    {
        private readonly C1FlexGrid grid;
        private readonly Dictionary<string, CellStyle> nomeados = new Dictionary<string, CellStyle>();

        internal CellStyleCollection(C1FlexGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// Each read wraps the DataGridView's column-header default style in a new CellStyle, so
        /// this stub restyles only the header row; C1FlexGrid's Fixed style covers all fixed cells,
        /// fixed columns included.
        /// </summary>
        public CellStyle Fixed
        {
            get { return new CellStyle(grid.ColumnHeadersDefaultCellStyle); }
        }

        public CellStyle Add(string name)
        {
            CellStyle s;
            if (!nomeados.TryGetValue(name, out s))
            {
                s = new CellStyle(new DataGridViewCellStyle());
                nomeados.Add(name, s);
            }
            return s;
        }
    }

    internal static class Alinhamento
    {
        private static readonly DataGridViewContentAlignment[] tabela =
        {
            DataGridViewContentAlignment.TopLeft, DataGridViewContentAlignment.MiddleLeft, DataGridViewContentAlignment.BottomLeft,
            DataGridViewContentAlignment.TopCenter, DataGridViewContentAlignment.MiddleCenter, DataGridViewContentAlignment.BottomCenter,
            DataGridViewContentAlignment.TopRight, DataGridViewContentAlignment.MiddleRight, DataGridViewContentAlignment.BottomRight
        };

        internal static DataGridViewContentAlignment ParaGrelha(TextAlignEnum a)
        {
            return tabela[(int)a];
        }

        internal static TextAlignEnum DeGrelha(DataGridViewContentAlignment a)
        {
            int i = System.Array.IndexOf(tabela, a);
            return i < 0 ? TextAlignEnum.LeftCenter : (TextAlignEnum)i;
        }
    }
}
