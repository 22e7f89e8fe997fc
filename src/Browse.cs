/*
 * Wraps a FlexGrid around a private DataTable, bound through a DataView, so records are added and
 * edited in the table while the grid shows them sorted and filtered through the view. Every record
 * gets a hidden auto-incrementing Row_Index primary key. Methods that take a grid row number read
 * that key from the grid and find the matching DataRow, so they still hit the right record after
 * sorting or filtering. Columns are added one by one with CriaColuna, each carrying a
 * BrowseColsProps in UserData. Checkbox columns hold 1 or 0 and flip on a click, and column widths
 * round-trip through a settings table keyed by a prefix plus the column name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Data.SqlServerCe;
using C1.Win.C1FlexGrid;
using System.Collections;
using System.Collections.Specialized;

namespace AllaVo
{
    /// <summary>
    /// Disposal releases the table and the view; the grid is passed in by the caller and is never
    /// disposed here.
    /// </summary>
    public class Browse : IDisposable
    {
        /// <summary>
        /// Holds the Row_Index key column plus one column per CriaColuna call; all record reads and
        /// writes end up here.
        /// </summary>
        private DataTable dt = null;
        /// <summary>
        /// The grid's only data source, so Sort and RowFilter act here and grid row order can
        /// differ from dt.Rows order.
        /// </summary>
        private DataView view = null;
        private C1FlexGrid grid = null;
        /// <summary>
        /// Maps 1 to the on image and 0 to the off image; it serves as both image map and data map
        /// of checkbox columns.
        /// </summary>
        private ListDictionary listacheck = null;

        // Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The table and view are released only on an explicit Dispose, while the
                // dictionary reference is dropped in both cases.
                dt.Dispose();
                view.Dispose();
            }

            listacheck = null;
        }


        public Browse(C1FlexGrid grd)
        {
            // The int keys 1 and 0 match the values the click handler writes with 1 - value.
            listacheck = new ListDictionary();
            listacheck.Add(1, Properties.Resources.on);
            listacheck.Add(0, Properties.Resources.off);
            

            dt = new DataTable("tabela");
            grid = grd;
            // No fixed header column; the single fixed header row is added later by the first
            // CriaColuna call.
            grid.Cols.Fixed = 0;
            grid.SelectionMode = SelectionModeEnum.Row;
            grid.AllowDragging = AllowDraggingEnum.None;
            grid.AllowFreezing = AllowFreezingEnum.None;
            grid.AllowMerging = AllowMergingEnum.None;
            // Removes every column and row the grid already had, header included, before it is
            // bound to the view.
            this.LimpaGrid0();

            

            // Seed 1 and step 1 number new records 1, 2, 3, and as the unique primary key it lets
            // dt.Rows.Find map a grid row back to its record.
            DataColumn dcID = new DataColumn("Row_Index", typeof(Int32));
            dcID.AutoIncrement = true;
            dcID.AutoIncrementSeed = 1;
            dcID.AutoIncrementStep = 1;
            dcID.Unique = true;
            dt.Columns.Add(dcID);
            DataColumn[] dcKeys = new DataColumn[1];
            dcKeys[0] = dcID;
            dt.PrimaryKey = dcKeys;

            view = new DataView(dt);
            grid.DataSource = view;

            // Binding made the grid generate this column. It is hidden but still gets a default
            // BrowseColsProps, because AutoResizeCols and the click handler cast UserData on every
            // column.
            Column cl = grid.Cols["Row_Index"];
            cl.Name = "Row_Index";
            cl.Caption = "";
            cl.Visible = false;
            cl.Width = 30;
            cl.DataType = typeof(Int32);
            BrowseColsProps bp = new BrowseColsProps();
            cl.UserData = bp;

            grid.BeforeMouseDown += new BeforeMouseDownEventHandler(grid_BeforeMouseDown);
            grid.AfterSort += new SortColEventHandler(grid_AfterSort);
        }

        void grid_AfterSort(object sender, SortColEventArgs e)
        {
        }

        /// <summary>
        /// Deletes every settings row whose key starts with chave, then inserts one row per grid
        /// column, Row_Index included, keyed chave plus the column name. For example, chave
        /// "Clientes" and column "Nome" at width 80 is stored as ("ClientesNome", 80).
        /// </summary>
        public void SaveColsWidths(string connSTR, string chave)
        {
            SqlCeConnection co = new SqlCeConnection(connSTR);
            co.Open();
            SqlCeCommand comando = new SqlCeCommand();
            comando.Connection = co;
            comando.CommandText = "Delete from settings where chave like @chave";
            comando.Parameters.Add(new SqlCeParameter("@chave", chave + "%"));
            comando.ExecuteNonQuery();
            comando.CommandText = "INSERT INTO Settings (chave,intvalue) VALUES (@chave,@intvalue)";
            foreach (Column col in grid.Cols)
            {
                string CH = String.Format("{0}{1}", chave, col.Name);
                // The one command object is reused for every insert, so the previous column's
                // parameters must be cleared first.
                comando.Parameters.Clear();
                comando.Parameters.Add(new SqlCeParameter("@chave", CH));
                comando.Parameters.Add(new SqlCeParameter("@intvalue", col.Width));
                comando.ExecuteNonQuery();
            }
            co.Close();
            co.Dispose();
        }


        /// <summary>
        /// Reads back every key with the chave prefix and applies each stored width to the column
        /// named by the rest of the key. A key whose column no longer exists, or whose value is not
        /// an integer, throws inside the loop and is skipped.
        /// </summary>
        public void ReadColsWidths(string connSTR, string chave)
        {
            SqlCeConnection co = new SqlCeConnection(connSTR);
            co.Open();
            SqlCeCommand comando = new SqlCeCommand();
            comando.Connection = co;
            comando.CommandText = "Select chave,intvalue from settings where chave like @chave order by chave";
            comando.Parameters.Add(new SqlCeParameter("@chave", chave + "%"));
            SqlCeDataReader rdr = comando.ExecuteReader();
            while (rdr.Read())
            {
                string KEY = rdr["chave"].ToString();
                try
                {
                    int VAL = Convert.ToInt32(rdr["intvalue"]);
                    // Stripping the prefix turns "ClientesNome" with chave "Clientes" back into
                    // "Nome".
                    string COLNAME = KEY.Substring(chave.Length);
                    grid.Cols[COLNAME.Trim()].Width = VAL;
                }
                catch
                {
                }
            }
            co.Close();
            co.Dispose();
        }

        private void teste()
        {
        }

        /// <summary>
        /// Runs before the grid handles the click. On a checkbox column below header row 0, it
        /// reads the row's Row_Index and current value and writes 1 - value to the DataRow, so 1
        /// becomes 0 and 0 becomes 1. Writing to the table rather than the cell lets the view
        /// refresh the grid. Any exception, such as an empty cell, is swallowed and the click is
        /// ignored.
        /// </summary>
        void grid_BeforeMouseDown(object sender, BeforeMouseDownEventArgs e)
        {
            try
            {
                HitTestInfo hit = grid.HitTest(e.X, e.Y);
                HitTestTypeEnum ff = hit.Type;
                if (ff == HitTestTypeEnum.None)
                    return;
                string ColName = grid.Cols[hit.Column].Name;
                BrowseColsProps bp = (BrowseColsProps)grid.Cols[hit.Column].UserData;
                if (bp.CheckBox)
                {
                    if (hit.Row > 0)
                    {
                        int ROW_INDEX = (int)grid.GetData(hit.Row, "Row_Index");
                        int ic = Convert.ToInt32(grid.GetData(hit.Row, hit.Column));
                        DataRow dr = dt.Rows.Find(ROW_INDEX);
                        dr[ColName] = 1 - ic;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the column to dt, then rebinds so the grid creates the matching grid column, which
        /// is then styled. Align "R" or "C", in any case, gives right or centre alignment, and
        /// anything else gives left. Lista must not be null, and a non-empty Lista replaces a
        /// checkbox image map with a lookup data map.
        /// </summary>
        public void CriaColuna(string Caption, string FieldName, string Align, int Comprimento, Type tipo, string Formato, bool autosize, bool visible, bool checkbox, string Lista, bool allowedit)
        {
            DataColumn dc = new DataColumn();
            dc.Caption = Caption;
            dc.ColumnName = FieldName;
            dc.DataType = tipo;
            dt.Columns.Add(dc);
            // Reassigning the same view makes the grid regenerate its columns, including the one
            // just added.
            grid.DataSource = view;
            // Only the first CriaColuna call finds the grid empty and creates the one fixed header
            // row.
            if (grid.Rows.Count == 0)
            {
                grid.Rows.Fixed = 1;
                grid.Styles.Fixed.TextAlign = TextAlignEnum.CenterCenter;
            }
            Column cl = grid.Cols[FieldName];
            cl.Caption = Caption;
            cl.Name = FieldName;

            cl.Width = Comprimento;
            cl.DataType = tipo;
            cl.Visible = visible;
            if (Align.ToUpper() == "R")
            {
                cl.TextAlign = TextAlignEnum.RightCenter;
            }
            else if (Align.ToUpper() == "C")
            {
                cl.TextAlign = TextAlignEnum.CenterCenter;
            }
            else
            {
                cl.TextAlign = TextAlignEnum.LeftCenter;
            }
            // Header text is aligned the same way as the column's cells.
            cl.TextAlignFixed = cl.TextAlign;
            cl.Format = Formato;


            BrowseColsProps bp = new BrowseColsProps();
            bp.AutoSize = autosize;
            bp.CheckBox = checkbox;
            cl.UserData = bp;
            cl.AllowEditing = allowedit;

            if (checkbox == true)
            {
                cl.ImageMap = listacheck;
                cl.ImageAndText = false;
                cl.DataMap = listacheck;
                cl.ImageAlign = ImageAlignEnum.CenterCenter;
            }
            if (Lista.Length > 0)
            {
                cl.ImageMap = null;
                cl.ImageAndText = false;
                cl.DataMap = Funcoes.ListaToListDictionary(Lista);
                cl.ImageAlign = ImageAlignEnum.CenterCenter;
            }
            if (tipo == typeof(Image))
            {
                cl.ImageAndText = false;
                cl.ImageAlign = ImageAlignEnum.CenterCenter;
                cl.Style.ImageSpacing = 50;
            }

            dc.Dispose();
            cl = null;
        }

        /// <summary>
        /// Takes a DataView sort expression, for example "Nome DESC".
        /// </summary>
        public void Ordena(string ColumnNameSort)
        {
            view.Sort = ColumnNameSort;
        }

        /// <summary>
        /// An invalid filter expression throws, and that exception is ignored.
        /// </summary>
        public void Filtra(string Filtro)
        {
            try
            {
                view.RowFilter = Filtro;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Index is a grid row number. Moving to row 0 first makes the assignment of Index a change
        /// of row even when Index is already current. Nothing happens when only the header row
        /// exists.
        /// </summary>
        public void SeleccionaItem(int Index)
        {
            if (grid.Rows.Count > 1)
            {
                grid.Row = 0;
                grid.Row = Index;
            }
        }

        /// <summary>
        /// Removes all records but keeps every column, so the grid keeps its layout.
        /// </summary>
        public void LimpaTudo()
        {
            dt.Clear();

        }

        public void LimpaGrid()
        {
            // Removes from the bottom up to row 1, keeping header row 0; going downward keeps the
            // indices still to be removed valid.
            for (int c = grid.Rows.Count - 1; c >= 1; c--)
            {
                grid.Rows.Remove(c);
            }
        }

        private void LimpaGrid0()
        {
            for (int c = grid.Cols.Count - 1; c >= 0; c--)
            {
                grid.Cols.Remove(c);
            }
            for (int c = grid.Rows.Count - 1; c >= 0; c--)
            {
                grid.Rows.Remove(c);
            }
        }

        /// <summary>
        /// Index is a grid row number, where 1 is the first data row and -1 means the current row.
        /// It is translated through Row_Index to the DataRow, so the value is right under any sort
        /// or filter.
        /// </summary>
        public object GetValorColuna(string ColumnName, int Index)
        {
            if (Index == -1)
                Index = grid.Row;
            int ROW_INDEX = (int)grid.GetData(Index, "Row_Index");
            DataRow dr = dt.Rows.Find(ROW_INDEX);
            return dr[ColumnName];
        }

        public void SetValorColuna(string ColumnName, object value, int Index)
        {
            if (Index == -1)
                Index = grid.Row;
            int ROW_INDEX = (int)grid.GetData(Index, "Row_Index");
            DataRow dr = dt.Rows.Find(ROW_INDEX);
            dr[ColumnName] = value;
        }

        /// <summary>
        /// Index is a grid row number, with -1 meaning the current row.
        /// </summary>
        public void EliminaLinha(int Index)
        {
            if (Index == -1)
                Index = grid.Row;
            grid.Rows.Remove(Index);
        }

        /// <summary>
        /// Returns the new record's Row_Index key, not its grid row number; on a fresh table the
        /// first call returns 1.
        /// </summary>
        public int AdicionaLinha()
        {
            DataRow dr = dt.Rows.Add();
            this.AutoResizeCols();
            return (int)dr["Row_Index"];
        }

        /// <summary>
        /// Searches from grid row 1, past the header, and returns a grid row number.
        /// </summary>
        public int Procura(object value, string ColumnName)
        {
            int cl = FindCol(ColumnName);
            return grid.FindRow(value, 1, cl, false);
        }

        /// <summary>
        /// Copies each source row into a clone of dt's schema, taking only columns whose names both
        /// tables share; other columns stay empty. Merge then adds the rows to dt by the Row_Index
        /// key.
        /// </summary>
        public void Carrega(DataTable table)
        {
            dt.Clear();
            DataTable tabela = new DataTable();
            tabela = dt.Clone();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                DataRow r = tabela.Rows.Add();
                for (int c = 0; c < tabela.Columns.Count; c++)
                {
                    string col = tabela.Columns[c].ColumnName;
                    if (table.Columns.Contains(col))
                        r[col] = table.Rows[i][col];
                }
            }
            dt.Merge(tabela);

        }


        public void AutoResizeCols()
        {
            // Only columns flagged AutoSize in their BrowseColsProps are resized to fit their
            // content.
            for (int i = 0; i < grid.Cols.Count; i++)
            {
                Column c = grid.Cols[i];
                BrowseColsProps bp = (BrowseColsProps)c.UserData;
                if (bp.AutoSize)
                    grid.AutoSizeCol(i);
            }

        }

        public void AutoResizeRows()
        {
            grid.AutoSizeRows();
        }

        /// <summary>
        /// Returns the column index, or -1 when the name lookup throws.
        /// </summary>
        private int FindCol(string name)
        {
            try
            {
                Column cl = grid.Cols[name];
                return cl.Index;
            }
            catch
            {
                return -1;
            }
        }

        public void CheckTodosLiga(string ColumnName)
        {
            // Does nothing for a missing or non-checkbox column. It sets 1 on every table record,
            // including records hidden by the filter.
            if (FindCol(ColumnName) >= 0)
            {
                Column cl = grid.Cols[ColumnName];
                BrowseColsProps bp = (BrowseColsProps)cl.UserData;
                if (bp.CheckBox)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        dt.Rows[i][ColumnName] = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Same checks as CheckTodosLiga, writing 0 instead of 1.
        /// </summary>
        public void CheckTodosDesliga(string ColumnName)
        {
            if (FindCol(ColumnName) >= 0)
            {
                Column cl = grid.Cols[ColumnName];
                BrowseColsProps bp = (BrowseColsProps)cl.UserData;
                if (bp.CheckBox)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        dt.Rows[i][ColumnName] = 0;
                    }
                }
            }
        }

        public void CheckTodosInverte(string ColumnName)
        {
            if (FindCol(ColumnName) >= 0)
            {
                Column cl = grid.Cols[ColumnName];
                BrowseColsProps bp = (BrowseColsProps)cl.UserData;
                if (bp.CheckBox)
                {
                    // Here i is a grid row number starting past the header at 1, so only the rows
                    // the filter shows are walked; each value goes through the Row_Index lookup and
                    // is flipped with 1 - value.
                    for (int i = 1; i < grid.Rows.Count; i++)
                    {
                        int val = Convert.ToInt32(GetValorColuna(ColumnName, i));
                        SetValorColuna(ColumnName, 1 - val, i);
                    }
                }
            }
        }

        /// <summary>
        /// Walks every table record regardless of filter. The check column must hold non-null Int32
        /// values for the cast.
        /// </summary>
        public ArrayList RegistosCheckados(string ColumnCheck, string ColumnRet)
        {
            ArrayList res = new ArrayList();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if ((int)dt.Rows[i][ColumnCheck] == 1)
                    res.Add(dt.Rows[i][ColumnRet]);
            }
            return res;
        }

        public void SelTodosLiga()
        {
            // Marks every grid row as selected, header row 0 included.
            for (int i = 0; i < grid.Rows.Count; i++)
                grid.Rows[i].Selected = true;
        }

        public void SelTodosDesliga()
        {
            for (int i = 0; i < grid.Rows.Count; i++)
                grid.Rows[i].Selected = false;
        }

        public void SelTodosInverte()
        {
            for (int i = 0; i < grid.Rows.Count; i++)
                grid.Rows[i].Selected = !grid.Rows[i].Selected;
        }

        /// <summary>
        /// Maps each selected grid row past the header to its record through Row_Index and returns
        /// the ColumnRet values in grid order.
        /// </summary>
        public ArrayList RegistosSeleccionados(string ColumnRet)
        {
            ArrayList res = new ArrayList();
            for (int i = 1; i < grid.Rows.Count; i++)
            {
                
                if (grid.Rows[i].Selected)
                {
                    int ROW_INDEX = (int)grid.GetData(i, "Row_Index");
                    DataRow dr = dt.Rows.Find(ROW_INDEX);
                    res.Add(dr[ColumnRet]);
                }
            }
            return res;
        }

        /// <summary>
        /// Sums only Double columns and otherwise returns 0. Empty cells are skipped. Only rows
        /// present in the grid are summed, so with 2.5, empty and 1.5 the result is 4.0.
        /// </summary>
        public double SomaColuna(string ColumnName)
        {
            double res = 0;
            if (grid.Cols[ColumnName].DataType == typeof(Double))
            {
                for (int c = 1; c < grid.Rows.Count; c++)
                {
                    object val = this.GetValorColuna(ColumnName, c);
                    if(val.ToString().Length>0)
                        res = res + (double)val;
                }
            }
            return res;
        }

    }
}
