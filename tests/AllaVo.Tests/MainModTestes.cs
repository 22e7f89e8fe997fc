/*
 * Tests MainMod against the config and company databases that Ambiente sets up. The tests cover
 * choosing which company to load from the Configura table, building number formats from a
 * company's Config row, creating a table through SQLCE, writing an amount in words under pt-PT,
 * and counting inventory rows. Configura writes straight to the config database with positional @p
 * parameters. MainMod's decimal counts are static and outlive each test instance, so Dispose sets
 * them back to 2 once each test has run.
 */
using System;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Threading;
using Xunit;

namespace AllaVo.Tests
{
    /// <summary>The settings loads and the inventory counts of MainMod.</summary>
    public class MainModTestes : IDisposable
    {
        static void Configura(string sql, params object[] valores)
        {
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDBConfig()))
            {
                conn.Open();
                SqlCeCommand cmd = new SqlCeCommand(sql, conn);
                for (int i = 0; i < valores.Length; i++)
                    cmd.Parameters.Add(new SqlCeParameter("@p" + i, valores[i]));
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>The decimal counts are left as the program starts them.</summary>
        public void Dispose()
        {
            MainMod.Config_DecimaisGeral = MainMod.Config_DecimaisQuantidade = MainMod.Config_DecimaisPreco = 2;
        }

        [Fact]
        public void LoadConfiguraUsaAEmpresaActivaOuAPrimeiraPorNomeQueMarcaActiva()
        {
            Ambiente.NovaEmpresa("S1", "DB1");
            Ambiente.CriaEmpresa("S2", "DB2", "02", "", "", Ambiente.NovaPasta());
            // S1 is made the only active row but is named Zeta, which sorts after S2's Alfa.
            // Loading S1 therefore shows that the active flag wins over name order.
            Configura("update Configura set Activo=(case when SQLServer='S1' then '1' else '0' end), NomeEmpresa=(case when SQLServer='S1' then 'Zeta' else 'Alfa' end)");

            MainMod.LoadConfigura();
            Assert.Equal("S1", MainMod.SQLServer);

            // With no active row the load falls back to the first company by name, Alfa on S2,
            // which gives server S2, database DB2 and seller 02.
            Configura("update Configura set Activo='0'");
            MainMod.LoadConfigura();
            Assert.Equal("S2 DB2 02", MainMod.SQLServer + " " + MainMod.SQLDatabase + " " + MainMod.Vendedor);
            Assert.True(MainMod.existeconfig);
            MainMod.LoadConfiguraEmpresa();
            Assert.True(MainMod.existeconfig);
            // Renaming S1 to Aaa would put it first by name. S2 still loading shows that the
            // previous load marked S2 as active.
            Configura("update Configura set NomeEmpresa='Aaa' where SQLServer='S1'");
            MainMod.LoadConfigura();
            Assert.Equal("S2", MainMod.SQLServer);
        }

        [Fact]
        public void LoadConfiguraEmpresaFazOsFormatosDasCasasDecimais()
        {
            Ambiente.NovaEmpresa();
            // DecimaisGeral 0, DecimaisQuantidade 3 and DecimaisPreco 2 drive the three formats
            // checked below.
            Ambiente.Executa("insert into Config (NomeEmpresa,VendedorNome,DecimaisGeral,DecimaisQuantidade,DecimaisPreco) values ('Empresa','Ana',0,3,2)");

            MainMod.LoadConfiguraEmpresa();

            Assert.Equal("Empresa Ana 3", MainMod.NomeEmpresa + " " + MainMod.VendedorNome + " " + MainMod.Config_DecimaisQuantidade);
            // With zero places the format ends in a bare point.
            Assert.Equal("#,###,###,##0.", MainMod.Config_Format_DecimaisGeral);
            Assert.Equal("#,###,###,##0.000", MainMod.Config_Format_DecimaisQuantidade);
            Assert.Equal("#,###,###,##0.00€", MainMod.Config_Format_DecimaisPreco);
            // Under the invariant culture, 1234.5 with no decimal places rounds to 1235. The
            // trailing point prints nothing, so the result reads 1,235.
            Assert.Equal("1,235", (1234.5).ToString(MainMod.Config_Format_DecimaisGeral, System.Globalization.CultureInfo.InvariantCulture));

            // Without decimal counts the formats stay; without a row the names are cleared too.
            Ambiente.Executa("update Config set NomeEmpresa='Outra', DecimaisGeral=null");
            MainMod.LoadConfiguraEmpresa();
            Assert.Equal("Outra #,###,###,##0.000", MainMod.NomeEmpresa + " " + MainMod.Config_Format_DecimaisQuantidade);
            Ambiente.Executa("delete from Config");
            MainMod.LoadConfiguraEmpresa();
            Assert.Equal(" 3", MainMod.NomeEmpresa + " " + MainMod.Config_DecimaisQuantidade);
        }

        [Fact]
        public void CriarTabelaNaoAvisaDoDataSysQueJaTem()
        {
            Ambiente.NovaEmpresa();
            SQLCE sqlce = new SQLCE();
            sqlce.OpenConnection(MainMod.ConnStrDB());
            using (Dialogos d = new Dialogos())
            {
                // On a fresh company database, CreateTable for Nova with false as its second
                // argument returns true, and Dialogos records no message.
                Assert.True(sqlce.CreateTable("Nova", false));
                Assert.Empty(d.Mensagens);
            }
            sqlce.CloseConnection();
        }

        [Fact]
        public void ExtensoEscreveOValorPorExtensoNumaCulturaComVirgula()
        {
            CultureInfo antes = Thread.CurrentThread.CurrentCulture;
            // pt-PT uses a comma as its decimal separator. The previous culture is kept so that
            // finally can restore it for later tests on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-PT");
            try
            {
                Assert.Equal("Mil Duzentos e Trinta e Quatro Euros e Cinquenta Cêntimos", Funcoes.extenso(1234.5, "EUROS", "M"));
                // With 001 thousands, only the thousands' 1 reads Mil.
                Assert.Equal("Um Milhão Mil Um Euros e Um Cêntimo", Funcoes.extenso(1001001.01, "EUROS", "M"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = antes;
            }
        }

        [Fact]
        public void ContagensDoInventarioSeparamContadosDeNulos()
        {
            Ambiente.NovaEmpresa();
            // Three rows for one product, with quantities null, zero and 2.5.
            foreach (object q in new object[] { DBNull.Value, 0, 2.5 })
                Ambiente.Executa("insert into ProdutosInventario (Produto,Quantidade) values ('P',@p0)", q);

            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB()))
            {
                conn.Open();
                // Zero counts as counted, so 0 and 2.5 give 2 inventoried rows, and only the null
                // row is left to count.
                Assert.Equal(2, MainMod.ContaInventariados(conn));
                Assert.Equal(1, MainMod.ContaPorInventariar(conn));
            }
        }
    }
}
