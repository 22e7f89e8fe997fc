/*
 * Loads one customer row from the local SQL Server Compact database into read-only fields, lowers
 * the stored balance by the sum of that customer's rows in Recibos, and lays the result out as a
 * two-column caption/value sheet in a FlexGrid. LoadCliente must run before ShowFicha, because
 * ShowFicha only reads the fields that LoadCliente fills. ShowFicha keeps the Browse wrapper it
 * creates in g. SaveCols and RestoreCols then use it to persist column widths under a fixed key,
 * and before ShowFicha has run they do nothing.
 */
namespace AllaVo
{
    using System;
    using C1.Win.C1FlexGrid;
    using System.Data.SqlServerCe;
    using System.Data;


    /// <summary>
    /// Holds one customer's sheet. Every property is read-only and only LoadCliente sets the
    /// backing fields, so a fresh instance returns null strings and zero amounts.
    /// </summary>
    public class Cliente
    {


        /// <summary>
        /// Grid wrapper created by ShowFicha. It stays null until then, which is what SaveCols and
        /// RestoreCols test for.
        /// </summary>
        Browse g;

        // Declaraçao de Variaves

        string m_codigo;
        string m_descricao;
        string m_deferencia;
        string m_morada;
        string m_localidade;
        string m_codigopostal;
        string m_contribuinte;
        string m_situacao;
        string m_grupo;
        string m_familia;
        string m_subfamilia;
        string m_telefone;
        string m_telemovel;
        string m_fax;
        string m_email;
        string m_precario;
        double m_limitecredito;
        double m_desconto1;
        double m_desconto2;
        double m_desconto3;
        /// <summary>
        /// Stored balance from Clientes minus the pending receipts, computed in LoadCliente; this
        /// is the value shown as Saldo.
        /// </summary>
        double m_saldo;

        public string Codigo
        {
            get { return m_codigo; }
        }

        public string Descricao
        {
            get { return m_descricao; }
        }

        public string Deferencia
        {
            get { return m_deferencia; }
        }

        public string Morada
        {
            get { return m_morada; }
        }

        public string Localidade
        {
            get { return m_localidade; }
        }

        public string CodigoPostal
        {
            get { return m_codigopostal; }
        }

        public string Contribuinte
        {
            get { return m_contribuinte; }
        }

        public string Situacao
        {
            get { return m_situacao; }
        }

        public string Grupo
        {
            get { return m_grupo; }
        }

        public string Familia
        {
            get { return m_familia; }
        }

        public string SubFamilia
        {
            get { return m_subfamilia; }
        }

        public string Telefone
        {
            get { return m_telefone; }
        }

        public string Telemovel
        {
            get { return m_telemovel; }
        }

        public string Fax
        {
            get { return m_fax; }
        }

        public string Email
        {
            get { return m_email; }
        }

        public string Precario
        {
            get { return m_precario; }
        }

        public double LimiteCredito
        {
            get { return m_limitecredito; }
        }

        public double Desconto1
        {
            get { return m_desconto1; }
        }

        public double Desconto2
        {
            get { return m_desconto2; }
        }

        public double Desconto3
        {
            get { return m_desconto3; }
        }

        public double Saldo
        {
            get { return m_saldo; }
        }
    
        public Cliente()
        {
        }

        /// <summary>
        /// Reads the customer with the given code and then subtracts its receipts. If no row
        /// matches, the fields keep whatever values they already had. The connection is opened and
        /// closed inside the call, so each call stands alone.
        /// </summary>
        public void LoadCliente(string codigo)
        {
            // Nova Instancia SQLCEConnection
            SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB());

            // Abertura do Ligaçao
            conn.Open();
            // SQLCECommand- Passagem de string e Conecçao
            SqlCeCommand sqlcmd = new SqlCeCommand();
            sqlcmd.CommandText = "select * from Clientes where codigo=@codigo " ;
            sqlcmd.Connection = conn;
            // The code is bound as a 10-character NChar parameter rather than concatenated into
            // the SQL text.
            sqlcmd.Parameters.Add("@codigo", SqlDbType.NChar, 10).Value = codigo ;

            // SQLCEDataReader- Passagem de dados
            SqlCeDataReader dr = sqlcmd.ExecuteReader();
            bool encontrado = dr.Read();
            if (encontrado)
            {
                m_codigo = dr["codigo"].ToString().Trim();
                m_descricao = dr["descricao"].ToString().Trim();
                m_deferencia = dr["Deferencia"].ToString().Trim();
                m_morada = dr["Morada"].ToString().Trim();
                m_localidade = dr["Localidade"].ToString().Trim();
                m_codigopostal = dr["CodigoPostal"].ToString().Trim();
                m_contribuinte = dr["Contribuinte"].ToString().Trim();
                m_situacao = dr["Situacao"].ToString().Trim();
                m_telefone = dr["Telefone"].ToString().Trim();
                m_telemovel = dr["Telemovel"].ToString().Trim();
                m_fax = dr["Fax"].ToString().Trim();
                m_email = dr["Email"].ToString().Trim();
                m_precario = dr["Precario"].ToString().Trim();
                // Numeric columns go through drdouble, so a NULL or unparsable value becomes 0
                // instead of throwing.
                m_limitecredito = drdouble( dr["LimiteCredito"]);
                m_desconto1 = drdouble( dr["Desconto1"]);
                m_desconto2 = drdouble( dr["Desconto2"]);
                m_desconto3 = drdouble( dr["Desconto3"]);
                m_saldo = drdouble( dr["Saldo"]);
            }

            //Fecha a leitura antes de ir buscar o saldo de Recibos      
            dr.Close();
            dr.Dispose();

            //Calcula Saldo do Cliente abatendo os recibos pendentes
            sqlcmd.Parameters.Clear();
            // The same command object is reused, so its parameters are cleared first. This query
            // matches on the trimmed code read above, not on the codigo argument, and runs only
            // when a row was read.
            sqlcmd.CommandText = "Select sum(Valor) as Soma from Recibos Where Cliente=@cliente"; ;
            sqlcmd.Parameters.Add("@cliente", System.Data.SqlDbType.NChar, 10).Value = m_codigo;

            // SUM over no matching rows returns NULL, which arrives as DBNull whose ToString is
            // empty, so the length test skips the subtraction; so does an unknown code. Example:
            // a stored Saldo of 500 with receipts of 120 and 80 gives a Saldo of 300.
            Object resultado = encontrado ? sqlcmd.ExecuteScalar() : DBNull.Value;
            if (resultado.ToString().Length > 0)
            {
                double soma = MainMod.SQLToCurr(Convert.ToString(resultado, System.Globalization.CultureInfo.InvariantCulture));
                m_saldo -= soma;
            }

            sqlcmd.Dispose();

            conn.Close();
            conn.Dispose();

        }

        /// <summary>
        /// Converts a reader value to double with double.Parse on its text. Any parse failure,
        /// including the empty text of DBNull, yields 0.
        /// </summary>
        private double drdouble(object value)
        {
            double i = 0;
            try
            {
                i = double.Parse(value.ToString());
            }
            catch (Exception)
            {
                i = 0;
            }

            return i;
        }

        /// <summary>
        /// Rebuilds the grid from scratch: it clears it, defines a Caption and a Value column,
        /// styles them, then appends one row per field in a fixed order. The fields must already be
        /// loaded.
        /// </summary>
        public void ShowFicha(C1FlexGrid grid)
        {
            // Instancia (Browse) intGrade
            g = new Browse(grid);

            // Limpa Grade de Visualizacao dos dados
            g.LimpaGrid();

            // Inicilização das Colunas da Grade
            g.CriaColuna("Pesquisar", "Caption", "L", 70, typeof(string), "", true, true, false, "", false);
            g.CriaColuna("Dados do Cliente", "Value", "L", 150, typeof(string), "", true, true, false, "", false);

            //Propriedades da Grade
            grid.AllowSorting = AllowSortingEnum.None;
            grid.Cols["Caption"].Style.BackColor = System.Drawing.Color.Silver;
            // Tamanho e Tipo do Disclay
            grid.Cols["Caption"].Style.Font = new System.Drawing.Font("Verdana", 8, System.Drawing.FontStyle.Regular);
            // Cor de Fundo do Disclay
            grid.Cols["Caption"].Style.BackColor = System.Drawing.Color.Silver;

            // Informaçoes sobre o Cliente

            CellStyle precoStyle = grid.Styles.Add("pp");
            // The named style pp paints the cell at row 0, column 1 red and bold.
            precoStyle.ForeColor = System.Drawing.Color.Red;
            precoStyle.Font = new System.Drawing.Font("Tahoma", 9, System.Drawing.FontStyle.Bold);
            grid.SetCellStyle(0, 1, precoStyle);

            grid.Rows[0].Height = 20;
            // AdicionaLinha returns the index of the new row. Both SetValorColuna calls of each
            // pair receive it, so the caption and the value land on the same row.
            int l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Código:", l);
            g.SetValorColuna("Value", m_codigo, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Descrição:", l);
            g.SetValorColuna("Value", m_descricao, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Situação:", l);
            // Only the code 1 shows as Activo; any other value, including empty, shows as
            // Inactivo.
            g.SetValorColuna("Value", (m_situacao=="1" ? "Activo" : "Inactivo" ), l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Defer.:", l);
            g.SetValorColuna("Value", m_deferencia, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Morada:", l);
            g.SetValorColuna("Value", m_morada, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Local.:", l);
            g.SetValorColuna("Value", m_localidade, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "C.Postal:", l);
            g.SetValorColuna("Value", m_codigopostal, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Contrib.:", l);
            g.SetValorColuna("Value", m_contribuinte, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Telef.:", l);
            g.SetValorColuna("Value", m_telefone, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Telem.:", l);
            g.SetValorColuna("Value", m_telemovel, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Fax:", l);
            g.SetValorColuna("Value", m_fax, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Email:", l);
            g.SetValorColuna("Value", m_email, l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Lim.Créd.:", l);
            // Credit limit and balance use the configured price format. The three discounts are
            // fixed at two decimals with group separators, so 12.5 shows as 12.50 with the current
            // culture's separator.
            g.SetValorColuna("Value", m_limitecredito.ToString(MainMod.Config_Format_DecimaisPreco ), l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Desc.1:", l);
            g.SetValorColuna("Value", m_desconto1.ToString("#,##0.00" ), l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Desc.2:", l);
            g.SetValorColuna("Value", m_desconto2.ToString("#,##0.00" ), l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Desc.3:", l);
            g.SetValorColuna("Value", m_desconto3.ToString("#,##0.00" ), l);

            l = g.AdicionaLinha();
            g.SetValorColuna("Caption", "Saldo:", l);
            // Shows the net balance computed by LoadCliente, not the raw value stored in Clientes.
            g.SetValorColuna("Value", m_saldo.ToString(MainMod.Config_Format_DecimaisPreco ), l);

        }

        /// <summary>
        /// Stores the current column widths under the key encomendasfichacliente through
        /// connconfigstr. It does nothing until ShowFicha has created g.
        /// </summary>
        public void SaveCols(string connconfigstr)
        {
            if (g != null)
            {
                g.SaveColsWidths(connconfigstr, "encomendasfichacliente");
            }
        }

        /// <summary>
        /// Reapplies the widths saved under the same key, so it must run after ShowFicha to have a
        /// grid to act on.
        /// </summary>
        public void RestoreCols(string connconfigstr)
        {
            if (g != null)
            {
                g.ReadColsWidths(connconfigstr, "encomendasfichacliente");
            }
        }

     
    }
}
