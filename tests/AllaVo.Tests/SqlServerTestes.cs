using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace AllaVo.Tests
{
    /// <summary>The SQL Server stand-in with the sample company (EMPRESA, seller 01), one for the class.</summary>
    public sealed class ServidorSql : IDisposable
    {
        readonly Servico servico;

        public ServidorSql()
        {
            string amostra = Path.Combine(MainMod.getApplicationDir(), "../../../../../stubs/SqlServer/sample.sql");
            servico = new Servico("SqlServer.exe", Ambiente.NovaPasta(), "--init", "EMPRESA", amostra);
        }

        public string Nome
        {
            get { return "127.0.0.1," + servico.Porta; }
        }

        public void Dispose()
        {
            servico.Dispose();
        }
    }

    /// <summary>Receive and send by SQL Server, through formImportaDados and formExportaDados.</summary>
    public class SqlServerTestes : IClassFixture<ServidorSql>
    {
        /// <summary>
        /// The parameters fill Empregado, Fim, Total, EnviadoECN and GUID in that order, so ("E01",
        /// "12:30", 4.5, "N", "g1") is an unsent 08:00 to 12:30 entry of 4.5 hours with guid g1.
        /// </summary>
        const string Movimento = "insert into Movimentos (Cliente,Obra,Empregado,Data,Ini,Fim,Total,Observacoes,EnviadoECN,GUID) values ('C001','OB001',@p0,'2024-05-02','08:00',@p1,@p2,'nota',@p3,@p4)";
        /// <summary>
        /// One pending local transfer of 3 of P001 from A01/L1 to A02/N1 with no lot.
        /// </summary>
        const string Transferencia = "insert into TransferenciasArmazens (Data,ArmazemOrigem,LocalizacaoOrigem,ArmazemDestino,LocalizacaoDestino,Lote,Produto,Quantidade) values ('2024-05-02','A01','L1','A02','N1','','P001',3)";
        /// <summary>
        /// One counted product, 7 of P002 at A01/L2.
        /// </summary>
        const string Contado = "insert into ProdutosInventario (Produto,Armazem,Localizacao,Quantidade) values ('P002','A01','L2',7)";

        public SqlServerTestes(ServidorSql servidor)
        {
            // xUnit builds this class again for each test, so every test starts from a new local
            // company linked to the shared server; tests needing another server call NovaEmpresa
            // again.
            Ambiente.NovaEmpresa(servidor.Nome, "EMPRESA", "01");
        }

        /// <summary>Shows the form as the menu does (its probe runs when it is shown) and ticks the items.</summary>
        static T Abre<T>(T f, bool obras = false, bool inventario = false, bool transferencias = false) where T : Form
        {
            f.Show();
            // Lets the Show-time work finish, including the probe that fills labelSQL and the
            // record counts, before the test reads them.
            Application.DoEvents();
            Marca(f, obras, inventario, transferencias);
            return f;
        }

        static void Marca(Form f, bool obras, bool inventario, bool transferencias)
        {
            // Every box is set on each call, so Marca also unticks whatever an earlier call
            // ticked.
            Ambiente.Campo<CheckBox>(f, "checkObras").Checked = obras;
            Ambiente.Campo<CheckBox>(f, "checkInventario").Checked = inventario;
            Ambiente.Campo<CheckBox>(f, "checkTransferencias").Checked = transferencias;
        }

        static object Servidor(string sql)
        {
            // Each call opens its own connection with the company's server connection string and
            // closes it on return.
            using (SqlConnection conn = new SqlConnection(MainMod.ConnStrDBSQL()))
            {
                conn.Open();
                // ExecuteScalar gives the first column of the first row, or null when there is
                // none; callers running deletes or alters ignore it.
                return new SqlCommand(sql, conn).ExecuteScalar();
            }
        }

        /// <summary>The server's rows of a select, fields trimmed and joined by spaces, rows by "|".</summary>
        static string Linhas(string sql)
        {
            using (SqlConnection conn = new SqlConnection(MainMod.ConnStrDBSQL()))
            {
                conn.Open();
                SqlDataReader r = new SqlCommand(sql, conn).ExecuteReader();
                string linhas = "";
                // A row's first field gets a "|" only once something is already written, later
                // fields a space; rows (01, g1) and (01, g2) give "01 g1|01 g2".
                while (r.Read())
                    for (int i = 0; i < r.FieldCount; i++)
                        linhas += (i == 0 ? (linhas.Length > 0 ? "|" : "") : " ") + Convert.ToString(r[i], System.Globalization.CultureInfo.InvariantCulture).Trim();
                return linhas;
            }
        }

        static void ApagaRecolhas()
        {
            // Empties the three receiving tables on the shared server, so the send tests see only
            // their own rows.
            Servidor("delete from PDA_ObrasRecolhas; delete from PDA_ProdutosInventarioRecolha; delete from PDA_TransferenciasArmazens");
        }

        static object Local(string sql)
        {
            return Ambiente.Escalar(sql);
        }

        static int Conta(string tabela)
        {
            // The argument is pasted after from, so it may carry a where clause, as Conta("Obras
            // where ...") does.
            return Convert.ToInt32(Ambiente.Escalar("select count(*) from " + tabela));
        }

        [Fact]
        public void ReceberEncheAsTabelasDoVendedorERegistaAHora()
        {
            // The single Yes answers the import confirmation, the first message; the completion
            // notice is the second.
            using (Dialogos d = new Dialogos(DialogResult.Yes))
            using (formImportaDados f = Abre(new formImportaDados(), true, true, true))
            {
                Assert.Equal("Servidor SQL Encontrado", Ambiente.Campo<Label>(f, "labelSQL").Text);
                Ambiente.Invoca(f, "menuIImportar_Click");

                Assert.Equal("Confirma a Importação dos Dados?", d.Mensagens[0]);
                Assert.StartsWith("Importação Terminada!", d.Mensagens[1]);
            }
            // The expected figures are those of sample.sql for seller 01.
            Assert.Equal("Construções Exemplo, Lda", Local("select rtrim(NomeEmpresa) from Config"));
            Assert.Equal(2, Conta("Obras"));
            Assert.Equal(2, Conta("Obras where ObraNumero in ('OB001','OB002')"));
            Assert.Equal(3, Conta("ObrasEmpregados"));
            Assert.Equal(3, Conta("ProdutosInventario"));
            Assert.Equal(10, Conta("ProdutosInventarioTabelas"));
            Assert.Equal(5, Conta("TransferenciasTabelas"));
            Assert.Equal(3, Conta("Produtos"));
            Assert.Equal(4, Conta("ArmazensExistencia"));
            // Reloads the configuration, so the stamp checked is the one the import saved.
            MainMod.LoadConfigura();
            Assert.NotEqual("", MainMod.UltimaImportacao);
        }

        [Fact]
        public void ReceberSoTransferenciasTiraOIvaAosPrecosComIvaIncluido()
        {
            // A local works row that must survive, showing that receiving only transfers leaves
            // Obras alone.
            Ambiente.Executa("insert into Obras (ObraNumero) values ('LOCAL')");
            // Raises P001's fourth price on the server for this test only; the finally block puts
            // 8.61 back for the other tests.
            Servidor("update Produtos set PrecoVenda4=10.01 where Codigo='P001'");
            try
            {
                using (Dialogos d = new Dialogos(DialogResult.Yes))
                using (formImportaDados f = Abre(new formImportaDados(), transferencias: true))
                    Ambiente.Invoca(f, "menuIImportar_Click");
            }
            finally
            {
                Servidor("update Produtos set PrecoVenda4=8.61 where Codigo='P001'");
            }

            // P001 has IvaIncluido 1 and 23% (12,30 11,07 9,84 and now 10,01 on the server), rounded
            // to the company's 2 price decimals; P002 has IvaIncluido 0.
            Assert.Equal(10m, Local("select PrecoVenda1 from Produtos where Codigo='P001'"));
            Assert.Equal(9m, Local("select PrecoVenda2 from Produtos where Codigo='P001'"));
            Assert.Equal(8m, Local("select PrecoVenda3 from Produtos where Codigo='P001'"));
            // 10.01 / 1.23 = 8.138..., which rounds to 8.14.
            Assert.Equal(8.14m, Local("select PrecoVenda4 from Produtos where Codigo='P001'"));
            // P002's prices do not include VAT, so they arrive as they are.
            Assert.Equal(9.5m, Local("select PrecoVenda2 from Produtos where Codigo='P002'"));
            Assert.Equal("LOCAL", Local("select rtrim(ObraNumero) from Obras"));
            // Inventory was not ticked, so none of it is received.
            Assert.Equal(0, Conta("ProdutosInventario"));
        }

        [Fact]
        public void ReceberEEnviarRecusamSemItensOuComRegistosPorEnviar()
        {
            // Local rows of all three kinds are pending, so each import below meets a different
            // check.
            Ambiente.Executa(Movimento, "E01", "12:30", 4.5, "N", "g1");
            Ambiente.Executa(Transferencia);
            Ambiente.Executa(Contado);
            // Four OKs for the three refusals and the inventory warning, then No to the
            // confirmation, so nothing is imported.
            using (Dialogos d = new Dialogos(DialogResult.OK, DialogResult.OK, DialogResult.OK, DialogResult.OK, DialogResult.No))
            using (formImportaDados f = Abre(new formImportaDados()))
            {
                // Nothing is ticked yet, since Abre was given no items.
                Ambiente.Invoca(f, "menuIImportar_Click");
                Marca(f, true, false, false);
                Ambiente.Invoca(f, "menuIImportar_Click");
                Marca(f, false, false, true);
                Ambiente.Invoca(f, "menuIImportar_Click");
                // Hours already sent by ECN don't hold the import; counted inventory only warns.
                Ambiente.Executa("update Movimentos set EnviadoECN='S'");
                Marca(f, true, true, false);
                // Obras and inventory ticked: the sent hours pass, the counted product raises the
                // warning, and the confirmation is declined.
                Ambiente.Invoca(f, "menuIImportar_Click");

                Assert.Equal(new[]
                {
                    "Não pode importar porque não seleccionou nenhum item!",
                    "Não pode importar, porque tem recolha de tempos (obras) ainda por enviar para o SQL Server!",
                    "Não pode importar, porque tem transferências ainda por enviar para o SQL Server!",
                    "Já existem produtos inventariados!\nSe importar, vai perder os dados registados!",
                    "Confirma a Importação dos Dados?",
                }, d.Mensagens);
            }
            // No answers queued; only the no-item refusal is expected.
            using (Dialogos d = new Dialogos())
            using (formExportaDados f = Abre(new formExportaDados()))
            {
                Ambiente.Invoca(f, "menuExportar_Click");
                Assert.Equal(new[] { "Não pode exportar porque não seleccionou nenhum item!" }, d.Mensagens);
            }
            // Every action was refused or declined, so each local row is still there.
            Assert.Equal(1, Conta("Movimentos"));
            Assert.Equal(1, Conta("TransferenciasArmazens"));
            Assert.Equal(1, Conta("ProdutosInventario"));
        }

        [Fact]
        public void SemServidorAsDuasFormasDizemInexistente()
        {
            // Port 0 lets the OS pick a free port; stopping the listener frees it, so the company
            // points at a port with no server on it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Ambiente.NovaEmpresa("127.0.0.1," + porta, "EMPRESA", "01");
            using (formImportaDados f = Abre(new formImportaDados()))
            {
                Assert.Equal("Servidor SQL Inexistente", Ambiente.Campo<Label>(f, "labelSQL").Text);
                // With the probe failing the menu is disabled, so no transfer can start.
                Assert.False(Ambiente.Campo<MenuItem>(f, "menuIImportar").Enabled);
            }
            using (formExportaDados f = Abre(new formExportaDados()))
            {
                Assert.Equal("Servidor SQL Inexistente", Ambiente.Campo<Label>(f, "labelSQL").Text);
                Assert.False(Ambiente.Campo<MenuItem>(f, "menuExportar").Enabled);
            }
        }

        [Fact]
        public void EnviarPassaHorasContagensETransferenciasEEsvaziaAsTabelas()
        {
            // Clears the server side first, since the shared server keeps rows from earlier tests.
            ApagaRecolhas();
            Ambiente.Executa(Movimento, "E01", "12:30", 4.5, "N", "g1");
            // A second entry with total 0, which the send must skip.
            Ambiente.Executa(Movimento, "E02", "08:00", 0, "N", "g2");
            Ambiente.Executa(Contado);
            Ambiente.Executa(Transferencia);
            using (Dialogos d = new Dialogos(DialogResult.Yes))
            using (formExportaDados f = Abre(new formExportaDados(), true, true, true))
            {
                Assert.Equal("Servidor SQL Encontrado", Ambiente.Campo<Label>(f, "labelSQL").Text);
                // The label counts the zero-total entry as well; it is left out only when sending.
                Assert.Equal("2 registos de OBRAS para enviar", Ambiente.Campo<Label>(f, "labelObras").Text);
                Assert.Equal("1 registos de INVENTÁRIO para enviar", Ambiente.Campo<Label>(f, "labelInventario").Text);
                Assert.Equal("1 registos de TRANSFERÊNCIAS para enviar", Ambiente.Campo<Label>(f, "lblTransferencias").Text);
                Ambiente.Invoca(f, "menuExportar_Click");

                Assert.Equal(new[] { "Confirma o Envio dos Movimentos?" }, d.Mensagens);
            }
            // Only the hours with a total go; the local tables are emptied.
            Assert.Equal("01 OB001 E01 2024-05-02 08:00 12:30 nota 4.5000 g1", Linhas("select vendedor,ObraNumero,Empregado,Data,Entrada,Saida,Observa,Quantidade,Guid from PDA_ObrasRecolhas"));
            // Seller 01 is written on every server row; quantities come back with four decimals.
            Assert.Equal("01 7.0000 P002 A01 L2", Linhas("select vendedor,Quantidade,Produto,Armazem,Localizacao from PDA_ProdutosInventarioRecolha"));
            Assert.Equal("01 2024-05-02 3.0000 P001 A01 L1 A02 N1", Linhas("select vendedor,Data,Quantidade,Produto,ArmazemOrigem,LocalizacaoOrigem,ArmazemDestino,LocalizacaoDestino from PDA_TransferenciasArmazens"));
            Assert.Equal(0, Conta("Movimentos"));
            Assert.Equal(0, Conta("ProdutosInventario"));
            Assert.Equal(0, Conta("TransferenciasArmazens"));
            MainMod.LoadConfigura();
            // The export stamp is saved on success; after the failed send below it stays empty.
            Assert.NotEqual("", MainMod.UltimaExportacao);
        }

        [Fact]
        public void EnviarComInsercaoFalhadaDesfazOsDoisLados()
        {
            ApagaRecolhas();
            Ambiente.Executa(Movimento, "E01", "12:30", 4.5, "N", "g1");
            Ambiente.Executa(Contado);
            Ambiente.Executa(Transferencia);
            // The transfers' table goes away on the server (the stand-in's SQLite syntax), so their insert fails last.
            Servidor("alter table PDA_TransferenciasArmazens rename to PDA_Fora");
            try
            {
                using (Dialogos d = new Dialogos(DialogResult.Yes))
                using (formExportaDados f = Abre(new formExportaDados(), true, true, true))
                {
                    Ambiente.Invoca(f, "menuExportar_Click");
                    // The second message is the error, and it names the missing table.
                    Assert.Contains("PDA_TransferenciasArmazens", d.Mensagens[1]);
                }
            }
            finally
            {
                // Restores the name even when an assertion above failed.
                Servidor("alter table PDA_Fora rename to PDA_TransferenciasArmazens");
            }
            // Hours and counts went before the failing transfers, yet the server holds none of
            // them and the local rows stay: both sides are undone.
            Assert.Equal(0, Convert.ToInt32(Servidor("select count(*) from PDA_ObrasRecolhas")));
            Assert.Equal(0, Convert.ToInt32(Servidor("select count(*) from PDA_ProdutosInventarioRecolha")));
            Assert.Equal(1, Conta("Movimentos"));
            Assert.Equal(1, Conta("ProdutosInventario"));
            Assert.Equal(1, Conta("TransferenciasArmazens"));
            MainMod.LoadConfigura();
            Assert.Equal("", MainMod.UltimaExportacao);
        }

        [Fact]
        public void ReceberSemDadosDoServidorParaAoFimDoTempo()
        {
            // Without Empresa the job's last step fails, so PDA_Config never gets the seller's row.
            Servidor("alter table Empresa rename to Empresa_Fora");
            try
            {
                using (Dialogos d = new Dialogos(DialogResult.Yes))
                using (formImportaDados f = Abre(new formImportaDados(), true))
                {
                    // esperamaxima is private, so reflection sets it to 1 to shorten the wait for
                    // the server's seller data.
                    typeof(formImportaDados).GetField("esperamaxima", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(f, 1);
                    Ambiente.Invoca(f, "menuIImportar_Click");
                    // Message 0 is the confirmation; message 1 is the error after the wait runs
                    // out.
                    Assert.Equal("Não foi possível importar a informação porque ocorreu um erro.\nO servidor não preparou os dados do vendedor!", d.Mensagens[1]);
                }
            }
            finally
            {
                Servidor("alter table Empresa_Fora rename to Empresa");
            }
        }

        [Fact]
        public void ServidorQueDesapareceAntesDeConfirmarDaUmaMensagem()
        {
            ServidorSql outro = new ServidorSql();
            Ambiente.NovaEmpresa(outro.Nome, "EMPRESA", "01");
            // Yes confirms the import, OK closes its error, Yes confirms the export; the export's
            // failure is the fourth message.
            using (Dialogos d = new Dialogos(DialogResult.Yes, DialogResult.OK, DialogResult.Yes))
            using (formImportaDados fi = Abre(new formImportaDados(), true))
            using (formExportaDados fe = Abre(new formExportaDados(), true))
            {
                // Stops the server after both forms found it, so their probes passed but the work
                // itself fails.
                outro.Dispose();
                Ambiente.Invoca(fi, "menuIImportar_Click");
                Ambiente.Invoca(fe, "menuExportar_Click");
                Assert.StartsWith("Não foi possível importar a informação porque ocorreu um erro.", d.Mensagens[1]);
                Assert.Equal("Confirma o Envio dos Movimentos?", d.Mensagens[2]);
                Assert.Equal(4, d.Mensagens.Count);
            }
        }

        [Fact]
        public void EnviarHorasQueOServidorRecusaGuardaAsESaltaAsJaEnviadas()
        {
            ApagaRecolhas();
            Ambiente.Executa(Movimento, "E01", "12:30", 4.5, "N", "g1");
            // With the server table renamed the send of hours fails, and the local entry must be
            // kept.
            Servidor("alter table PDA_ObrasRecolhas rename to PDA_Fora");
            try
            {
                using (Dialogos d = new Dialogos(DialogResult.Yes))
                using (formExportaDados f = Abre(new formExportaDados(), true))
                {
                    Ambiente.Invoca(f, "menuExportar_Click");
                    Assert.Contains("PDA_ObrasRecolhas", d.Mensagens[1]);
                }
            }
            finally
            {
                Servidor("alter table PDA_Fora rename to PDA_ObrasRecolhas");
            }
            Assert.Equal(1, Conta("Movimentos"));

            // A row whose guid the server already has (sent before) is skipped and the rest go.
            Servidor("insert into PDA_ObrasRecolhas (vendedor,Guid) values ('01','g1')");
            // g1 is still local after the failed send and g2 is new; the server already has g1, so
            // only g2 should be inserted.
            Ambiente.Executa(Movimento, "E02", "12:00", 4, "N", "g2");
            using (Dialogos d = new Dialogos(DialogResult.Yes))
            using (formExportaDados f = Abre(new formExportaDados(), true))
            {
                Ambiente.Invoca(f, "menuExportar_Click");
                // Only the confirmation is shown; the guid the server already has raises no error.
                Assert.Single(d.Mensagens);
            }
            // The g1 here is the row inserted straight on the server, with no second copy.
            Assert.Equal("g1|g2", Linhas("select Guid from PDA_ObrasRecolhas order by Guid"));
            Assert.Equal(0, Conta("Movimentos"));
        }
    }
}
