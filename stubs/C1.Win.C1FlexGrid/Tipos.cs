// Stand-in for the grid library's enums, event arguments and hit-test result, used by the
// C1FlexGrid stand-in built on Windows Forms' DataGridView.
using System;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public enum SelectionModeEnum { Cell, Row }

    public enum AllowDraggingEnum { None }

    public enum AllowFreezingEnum { None }

    public enum AllowMergingEnum { None }

    /// <summary>SingleColumn sorts the view by the clicked header's column.</summary>
    public enum AllowSortingEnum { SingleColumn, None }

    public enum TextAlignEnum
    {
        LeftTop, LeftCenter, LeftBottom,
        CenterTop, CenterCenter, CenterBottom,
        RightTop, RightCenter, RightBottom
    }

    public enum ImageAlignEnum { LeftCenter, CenterCenter, RightCenter }

    /// <summary>Cell is a data cell; anything else, header row included, is None.</summary>
    public enum HitTestTypeEnum { None, Cell }

    /// <summary>Row is in grid numbering, where the fixed header rows come first.</summary>
    public class HitTestInfo
    {
        private int row;
        private int column;
        private HitTestTypeEnum type;

        internal HitTestInfo(int row, int column, HitTestTypeEnum type)
        {
            this.row = row;
            this.column = column;
            this.type = type;
        }

        public int Row { get { return row; } }
        public int Column { get { return column; } }
        public HitTestTypeEnum Type { get { return type; } }
    }

    /// <summary>Raised before the grid handles a mouse press, so the selection has not moved yet.</summary>
    public class BeforeMouseDownEventArgs : MouseEventArgs
    {
        public BeforeMouseDownEventArgs(MouseEventArgs e)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
        }
    }

    public delegate void BeforeMouseDownEventHandler(object sender, BeforeMouseDownEventArgs e);

    /// <summary>Row is a grid row number (fixed rows counted), Col a column index.</summary>
    public class RowColEventArgs : EventArgs
    {
        private int row;
        private int col;

        public RowColEventArgs(int row, int col)
        {
            this.row = row;
            this.col = col;
        }

        public int Row { get { return row; } }
        public int Col { get { return col; } }
    }

    public delegate void RowColEventHandler(object sender, RowColEventArgs e);

    public class SortColEventArgs : EventArgs
    {
        private int col;

        public SortColEventArgs(int col)
        {
            this.col = col;
        }

        public int Col { get { return col; } }
    }

    public delegate void SortColEventHandler(object sender, SortColEventArgs e);
}

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
    public enum BorderStyleEnum { None, FixedSingle }
}
