/*
 * Drives the ECN receive and send screens end to end. Each test starts a Servico from ECN.exe over
 * a data folder and a working folder, points WebRequest.DefaultWebProxy at its port, seeds a
 * company with Empresa, and opens a screen through Abre. Abre runs the Activated handler, which
 * looks for the service and sets the ECN label. Ficheiro writes the file the service offers and
 * sets its write time; receiving compares that time with the recorded UltimaImportacaoECN. Results
 * are read back with Linhas, Configura and Ambiente.Escalar, while Dialogos answers the questions
 * in order and collects every message shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace AllaVo.Tests
{
    /// <summary>Receive and send by ECN, with the ECN stand-in as the program's proxy.</summary>
    public class EcnTestes
    {
        // A ready file of ECN seller 0001 and supplier 0002: lines A (Config), B (Obras), C (ObrasEmpregados).
        static readonly string A = "A001N111SNN222" + "Vendedor Teste".PadRight(30) + "0002500000000" + "Empresa Teste".PadRight(50) + "NNREC00000000";
        /// <summary>
        /// The records are fixed width, so each PadRight places the next field at its column. The
        /// receive test reads OB1, Obra Um, C1, Cliente Um and both dates back from this line.
        /// </summary>
        static readonly string B = "BOB1       Obra Um".PadRight(61) + "C1".PadRight(10) + "Cliente Um".PadRight(50) + "2025-01-152025-09-30";
        static readonly string C = "CE001" + "Ana Sousa".PadRight(50);
        /// <summary>
        /// A fixed write time lets the tests compare the recorded UltimaImportacaoECN for equality.
        /// </summary>
        static readonly DateTime Hora = new DateTime(2025, 6, 1, 10, 0, 0);

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own two empty folders.
        /// </summary>
        string dados = Ambiente.NovaPasta(), trabalho = Ambiente.NovaPasta();

        /// <summary>Starts the stand-in and makes it the proxy the program's web calls go through.</summary>
        Servico Ecn()
        {
            Servico s = new Servico("ECN.exe", dados, trabalho);
            // Every web request that uses the default proxy now goes to the loopback port of the
            // service just started.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + s.Porta);
            return s;
        }

        string Ficheiro(DateTime hora, params string[] linhas)
        {
            // The name carries seller 0001 and supplier 0002, the same codes Empresa sets up.
            string f = Path.Combine(dados, "0001_0002.txt");
            // Lines are joined with CRLF and the last one is terminated too.
            File.WriteAllText(f, string.Join("\r\n", linhas) + "\r\n");
            // The write time is set after writing, because writing the file would otherwise stamp
            // the current time on it.
            File.SetLastWriteTime(f, hora);
            return f;
        }

        /// <summary>A company with ECN seller 0001 whose Config (as an earlier receive left it) names supplier 0002.</summary>
        static void Empresa()
        {
            Ambiente.NovaEmpresa(servidor: "127.0.0.1,1", ecn: "0001");
            // The old name "Antiga" and supplier 0002 let the failure tests show that Config kept
            // its earlier row.
            Ambiente.Executa("Insert into Config (NomeEmpresa, Fornecedor_CodigoECN) values (@p0, @p1)", "Antiga", "0002");
            MainMod.LoadConfiguraEmpresa();
            // The field is static, so it is reset here. Otherwise a time recorded by an earlier
            // test would make the first receive ask "Já importou".
            MainMod.UltimaImportacaoECN = new DateTime();
        }

        /// <summary>Opens the screen as the menu does and runs its first-activation probe.</summary>
        static T Abre<T>() where T : Form, new()
        {
            T f = new T();
            f.Show();
            // Only formImportaDados gets the import handler's name; any other form gets the export
            // handler's name.
            Ambiente.Invoca(f, f is formImportaDados ? "formImportaDados_Activated" : "formExportaDados_Activated");
            return f;
        }

        static List<string> Clica(Form f, string menu, params DialogResult[] respostas)
        {
            // The Obras part is ticked before every action, so each receive or send covers Obras.
            Ambiente.Campo<CheckBox>(f, "checkObras").Checked = true;
            using (Dialogos d = new Dialogos(respostas))
            {
                Ambiente.Invoca(f, menu);
                // Dialogos gives its answers to the questions in the order they are asked. The
                // returned list holds every message shown during the handler.
                return d.Mensagens;
            }
        }

        static object Configura(string coluna)
        {
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDBConfig()))
            {
                conn.Open();
                // This returns the column of the first Configura row from the config database, not
                // the company one. An unset time reads as DBNull.
                return new SqlCeCommand("Select " + coluna + " from Configura", conn).ExecuteScalar();
            }
        }

        /// <summary>The rows of a select on the company database, trimmed values joined by '|', one line a row.</summary>
        static string Linhas(string sql)
        {
            DataTable t = new DataTable();
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB()))
            {
                conn.Open();
                new SqlCeDataAdapter(new SqlCeCommand(sql, conn)).Fill(t);
            }
            // For example, one row "OB1 ", "Obra Um" becomes "OB1|Obra Um", and a second row
            // follows after a '\n'.
            return string.Join("\n", t.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v => v.ToString().Trim()))));
        }

        static void Movimento(string obra, string enviado, string guid)
        {
            // Client, employee, date, hours, total and notes are the same for every row. They
            // reappear in each line of the sent file, while only the obra, the EnviadoECN flag and
            // the GUID vary.
            Ambiente.Executa("Insert into Movimentos (Cliente,Obra,Empregado,Data,Ini,Fim,Total,Observacoes,EnviadoECN,GUID) values ('C1',@p0,'E001','2025-06-02','08:00','12:30',4.5,'Pintura',@p1,@p2)", obra, enviado, guid);
        }

        [Fact]
        public void ReceberPorEcnEncheConfigObrasEmpregadosRegistaHorasELimpaMovimentos()
        {
            using (Ecn())
            {
                // The first line starts with '#', and the receive still completes.
                Ficheiro(Hora, "# cabeçalho", A, B, C);
                Empresa();
                // This already-sent movement is removed by the receive, as the count of 0 below
                // shows.
                Movimento("OB9", "S", "g");
                using (formImportaDados f = Abre<formImportaDados>())
                {
                    Assert.Equal("ECN Encontrado", Ambiente.Campo<Label>(f, "labelECN").Text);
                    Assert.True(Ambiente.Campo<RadioButton>(f, "radioECN").Checked);
                    // The two messages are the confirmation, answered Yes, and the completion
                    // notice.
                    List<string> m = Clica(f, "menuIImportar_Click", DialogResult.Yes);
                    Assert.Equal(2, m.Count);
                    Assert.StartsWith("Importação Terminada!", m[1]);
                }
                Assert.Equal("Empresa Teste|001|Vendedor Teste|0002|500000000|2|REC", Linhas(
                    "Select NomeEmpresa,Armazem,VendedorNome,Fornecedor_CodigoECN,Fornecedor_Contribuinte,DecimaisPreco,TipoRec from Config"));
                Assert.Equal("OB1|Obra Um|C1|Cliente Um|2025-01-15|2025-09-30", Linhas(
                    "Select ObraNumero,ObraDescricao,Cliente,ClienteDescricao,ObraDataInicio,ObraDataPrevista from Obras"));
                Assert.Equal("E001|Ana Sousa", Linhas("Select Empregado,Descricao from ObrasEmpregados"));
                Assert.Equal(0, Ambiente.Escalar("Select count(*) from Movimentos"));
                // The recorded ECN time is the file's write time. UltimaImportacao is the moment
                // of the receive.
                Assert.Equal(Hora, Configura("UltimaImportacaoECN"));
                Assert.True((DateTime.Now - Convert.ToDateTime(Configura("UltimaImportacao"))).TotalMinutes < 1);
                // The receive leaves nothing in the working folder's temp directory.
                Assert.Empty(Directory.GetFiles(Path.Combine(trabalho, "temp")));
            }
        }

        /// <summary>The server's file time against the one recorded: same or older asks, No leaves all as it was.</summary>
        [Fact]
        public void FicheiroJaRecebidoPerguntaAntesDeReceberDeNovo()
        {
            using (Ecn())
            {
                string ficheiro = Ficheiro(Hora, A, B, C);
                Empresa();
                using (formImportaDados f = Abre<formImportaDados>())
                {
                    // The first receive records Hora, so the same file is treated as already
                    // received afterwards.
                    Clica(f, "menuIImportar_Click", DialogResult.Yes);
                    Ambiente.Executa("Insert into Obras (ObraNumero) values (@p0)", "OB2");

                    // The file time is not newer than the recorded one, so a second question is
                    // asked. Answering No keeps OB1 plus the manually added OB2.
                    List<string> m = Clica(f, "menuIImportar_Click", DialogResult.Yes, DialogResult.No);
                    Assert.Equal(new[] { "Confirma a Importação dos Dados?", "Já importou este ficheiro\nPretende continuar?" }, m);
                    Assert.Equal(2, Ambiente.Escalar("Select count(*) from Obras"));

                    // Answering Yes twice gives three messages, and Obras is replaced by the
                    // file's single OB1.
                    m = Clica(f, "menuIImportar_Click", DialogResult.Yes, DialogResult.Yes);
                    Assert.Equal(3, m.Count);
                    Assert.Equal(1, Ambiente.Escalar("Select count(*) from Obras"));

                    // A write time one minute newer skips the question, so the completion notice
                    // is the second message again.
                    File.SetLastWriteTime(ficheiro, Hora.AddMinutes(1));
                    m = Clica(f, "menuIImportar_Click", DialogResult.Yes);
                    Assert.StartsWith("Importação Terminada!", m[1]);
                    Assert.Equal(Hora.AddMinutes(1), Configura("UltimaImportacaoECN"));
                }
            }
        }

        /// <summary>Config, Obras and ObrasEmpregados change in one transaction: a bad line leaves them as they were.</summary>
        [Fact]
        public void LinhaInvalidaNoFicheiroNaoMudaNada()
        {
            using (Ecn())
            {
                // "BOB2" is a B line cut far short of its fixed width, and the receive fails on
                // it.
                Ficheiro(Hora, A, B, "BOB2");
                Empresa();
                Ambiente.Executa("Insert into Obras (ObraNumero) values (@p0)", "OB0");
                Movimento("OB9", "S", "g");
                using (formImportaDados f = Abre<formImportaDados>())
                    Assert.StartsWith("Não foi possível importar a informação porque ocorreu um erro.", Clica(f, "menuIImportar_Click", DialogResult.Yes)[1]);
                // Config, Obras and the sent movement are all as Empresa and the setup left them,
                // and no ECN time was recorded.
                Assert.Equal("Antiga|0002", Linhas("Select NomeEmpresa,Fornecedor_CodigoECN from Config"));
                Assert.Equal("OB0", Linhas("Select ObraNumero from Obras"));
                Assert.Equal(1, Ambiente.Escalar("Select count(*) from Movimentos"));
                Assert.Equal(DBNull.Value, Configura("UltimaImportacaoECN"));
            }
        }

        /// <summary>A failure after the commit (here the time can't be recorded) is shown; the committed data stays.</summary>
        [Fact]
        public void FalhaDepoisDeGravarDaUmaMensagem()
        {
            using (Ecn())
            {
                Ficheiro(Hora, A, B, C);
                Empresa();
                using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDBConfig()))
                {
                    conn.Open();
                    // Renaming the column makes recording the ECN time fail after the data has
                    // been saved.
                    new SqlCeCommand("alter table Configura rename column UltimaImportacaoECN to Fora", conn).ExecuteNonQuery();
                }
                using (formImportaDados f = Abre<formImportaDados>())
                    Assert.StartsWith("Não foi possível importar a informação porque ocorreu um erro.", Clica(f, "menuIImportar_Click", DialogResult.Yes)[1]);
                // OB1 from the file is present despite the error message.
                Assert.Equal("OB1", Linhas("Select ObraNumero from Obras"));
            }
        }

        [Fact]
        public void EnviarPorEcnCarregaAsHorasPorEnviarEMarcaAsComS()
        {
            using (Ecn())
            {
                Empresa();
                // Two rows flagged N are waiting to be sent. OB0 is flagged S and is neither
                // counted nor sent.
                Movimento("OB1", "N", "g1");
                Movimento("OB0", "S", "g0");
                Movimento("OB2", "N", "g2");
                using (formExportaDados f = Abre<formExportaDados>())
                {
                    Assert.Equal("ECN Encontrado", Ambiente.Campo<Label>(f, "labelECN").Text);
                    Assert.Equal("2 registos de OBRAS para enviar", Ambiente.Campo<Label>(f, "labelObras").Text);
                    // A successful send shows only the confirmation and then recounts, leaving the
                    // label at 0.
                    Assert.Equal(new[] { "Confirma o Envio dos Movimentos?" }, Clica(f, "menuExportar_Click", DialogResult.Yes));
                    Assert.Equal("0 registos de OBRAS para enviar", Ambiente.Campo<Label>(f, "labelObras").Text);
                }
                string[] enviados = Directory.GetFiles(Path.Combine(trabalho, "upload"));
                Assert.Single(enviados);
                // The file name is built from seller 0001 and supplier 0002, followed by twelve
                // digits.
                Assert.Matches(@"^E0001R0002T5017N\d{12}\.ecn$", Path.GetFileName(enviados[0]));
                // {0} is the obra padded to ten characters and {1} is the row's GUID. Each line
                // ends with fixed padding and CRLF.
                string linha = "01{0}E0012025-06-0208:0012:30       4.5" + "Pintura".PadRight(100) + "{1}                                      \r\n";
                // A header with both codes and today's date comes first, then one line per unsent
                // row: OB1 and then OB2, in insertion order.
                Assert.Equal("0001      0002      " + DateTime.Now.ToString("yyyy-MM-dd") + "5017\r\n"
                    + string.Format(linha, "OB1       ", "g1") + string.Format(linha, "OB2       ", "g2"), File.ReadAllText(enviados[0]));
                // The two sent rows are flagged S, joining the one already flagged.
                Assert.Equal(3, Ambiente.Escalar("Select count(*) from Movimentos where EnviadoECN='S'"));
            }
        }

        /// <summary>A failed upload flags nothing, so the rows are sent next time.</summary>
        [Fact]
        public void EnvioFalhadoNaoMarcaAsHoras()
        {
            Empresa();
            Movimento("OB1", "N", "g1");
            // The service is stopped right after the screen finds it, so the export menu is
            // available but the upload fails.
            using (formExportaDados f = Abre<formExportaDados>(Ecn()))
            {
                List<string> m = Clica(f, "menuExportar_Click", DialogResult.Yes);
                Assert.StartsWith("Erro ao enviar os movimentos", m[1]);
                // The label still counts the row, because nothing was flagged.
                Assert.Equal("1 registos de OBRAS para enviar", Ambiente.Campo<Label>(f, "labelObras").Text);
            }
            Assert.Equal("N", Ambiente.Escalar("Select EnviadoECN from Movimentos"));
        }

        /// <summary>The stand-in is stopped once the screen has found it.</summary>
        static T Abre<T>(Servico ecn) where T : Form, new()
        {
            // Disposing the service after the Activated probe leaves the screen believing ECN
            // exists.
            using (ecn)
                return Abre<T>();
        }

        [Fact]
        public void SemCodigosEcnOsDoisEcransDizemNaoConfigurado()
        {
            using (Ecn())
            {
                // This company has no Config row, so no supplier code is set and both screens
                // report ECN as not configured.
                Ambiente.NovaEmpresa(servidor: "127.0.0.1,1", ecn: "0001");
                using (formImportaDados f = Abre<formImportaDados>())
                {
                    Assert.Equal("ECN não configurado", Ambiente.Campo<Label>(f, "labelECN").Text.Trim());
                    Assert.False(Ambiente.Campo<RadioButton>(f, "radioECN").Enabled);
                }
                using (formExportaDados f = Abre<formExportaDados>())
                {
                    Assert.Equal("ECN não configurado", Ambiente.Campo<Label>(f, "labelECN").Text);
                    Assert.False(Ambiente.Campo<RadioButton>(f, "radioECN").Enabled);
                }
            }
        }

        [Fact]
        public void SemServicoEcnOsDoisEcransDizemInexistente()
        {
            // The service starts and is disposed at once, leaving the proxy pointing at a port
            // where no service is running.
            Ecn().Dispose();
            Empresa();
            using (formImportaDados f = Abre<formImportaDados>())
            {
                Assert.Equal("ECN Inexistente", Ambiente.Campo<Label>(f, "labelECN").Text);
                Assert.False(Ambiente.Campo<RadioButton>(f, "radioECN").Enabled);
                // When ECN is missing, the import menu is disabled as well as the radio button.
                Assert.False(Ambiente.Campo<MenuItem>(f, "menuIImportar").Enabled);
            }
            using (formExportaDados f = Abre<formExportaDados>())
            {
                Assert.Equal("ECN Inexistente", Ambiente.Campo<Label>(f, "labelECN").Text);
                Assert.False(Ambiente.Campo<RadioButton>(f, "radioECN").Enabled);
            }
        }
    }
}
