/*
 * Tests the site-hours screens: formObras picks a client and a site, formObrasEmpregados picks an
 * employee by letter or search and lists movements, and formObrasLancar books hours into
 * Movimentos. Dados seeds one company with two-place formats, two clients, three sites and four
 * employees. Movimento writes movements straight to the table. Forms are either opened directly on
 * a shared connection or received through the Formulario callback of Dialogos when a handler opens
 * them. Lista reads a grid through its Browse wrapper, so expectations compare joined text such as
 * E1|E3.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace AllaVo.Tests
{
    public class ObrasTestes
    {
        /// <summary>A company with two clients, three sites and four employees.</summary>
        static void Dados()
        {
            Ambiente.NovaEmpresa();
            // LoadConfiguraEmpresa must follow this insert, so that MainMod holds the two-place
            // formats that produce totals such as 10.00.
            Ambiente.Executa("Insert into Config (NomeEmpresa,DecimaisGeral,DecimaisQuantidade,DecimaisPreco) values ('E',2,2,2)");
            MainMod.LoadConfiguraEmpresa();
            Ambiente.Executa("Insert into Obras (ObraNumero,ObraDescricao,Cliente,ClienteDescricao,ObraDataInicio) values ('O1','Escola Norte','C1','Construtora Alfa','2024-01-10'),('O2','Armazém Sul','C1','Construtora Alfa','2024-02-01'),('O3','Ponte Velha','C2','Beta Obras','2024-03-05')");
            // By description the employees sort as Abílio E1, Ana E3, Bruno E2 and Carlos E4.
            // Several expectations below follow that order.
            Ambiente.Executa("Insert into ObrasEmpregados (Empregado,Descricao) values ('E1','Abílio Costa'),('E2','Bruno Dias'),('E3','Ana Lopes'),('E4','Carlos Reis')");
        }

        static void Movimento(string empregado, string obra, string data, double total)
        {
            // Every seeded movement is for client C1, from 08:00 to 09:00, and not sent. The hour
            // totals below follow the given total, not these times.
            Ambiente.Executa("Insert into Movimentos (cliente,obra,empregado,data,ini,fim,total,enviadoecn) values ('C1',@p0,@p1,@p2,'08:00','09:00',@p3,'N')", obra, empregado, data, total);
        }

        /// <summary>
        /// Shorthand for Ambiente.Campo, which reaches a form's control by its field name.
        /// </summary>
        static T C<T>(object f, string nome)
        {
            return Ambiente.Campo<T>(f, nome);
        }

        /// <summary>The grid's values of one column, row after row, joined by '|'.</summary>
        static string Lista(Form f, string browse, string grid, string coluna)
        {
            List<string> l = new List<string>();
            // Row 0 is skipped as the grid's header row.
            for (int i = 1; i < C<C1FlexGrid>(f, grid).Rows.Count; i++)
            {
                object v = C<Browse>(f, browse).GetValorColuna(coluna, i);
                // Dates keep only month and day so that expectations do not depend on culture, and
                // other values are trimmed.
                l.Add(v is DateTime ? ((DateTime)v).ToString("MM-dd") : v.ToString().Trim());
            }
            return string.Join("|", l);
        }

        static string Empregados(Form f)
        {
            return Lista(f, "m_gridEmpregados", "gridEmpregados", "empregado");
        }

        static void Letra(Form f, string letra)
        {
            // Only the item with the given text is left selected before ItemActivate filters the
            // employee grid.
            foreach (ListViewItem i in C<ListView>(f, "listViewLetras").Items)
                i.Selected = i.Text == letra;
            Ambiente.Invoca(f, "listViewLetras_ItemActivate");
        }

        static formObrasEmpregados AbreEmpregados(SqlCeConnection conn)
        {
            // Opened for client C1 and site O1, Escola Norte.
            formObrasEmpregados f = new formObrasEmpregados(conn, "C1", "O1", "Construtora Alfa", "Escola Norte");
            f.Show();
            return f;
        }

        static formObrasLancar AbreLancar(SqlCeConnection conn, string empregado, DateTime dia)
        {
            formObrasLancar f = new formObrasLancar(conn, "C1", "Construtora Alfa", "O1", "Escola Norte", empregado, "X");
            f.Show();
            C<MonthCalendar>(f, "edatData").SetDate(dia);
            return f;
        }

        static void Horas(Form f, int h1, int m1, int h2, int m2)
        {
            // The date part is fixed; the tests vary only hours and minutes.
            C<DateTimePicker>(f, "edatInicio").Value = new DateTime(2007, 7, 26, h1, m1, 0);
            C<DateTimePicker>(f, "edatFIm").Value = new DateTime(2007, 7, 26, h2, m2, 0);
        }

        static string Totais(Form f)
        {
            // The day, month and site totals, in that order, separated by spaces.
            return C<Label>(f, "lblTotalHoras").Text + " " + C<Label>(f, "lblTotalHorasMes").Text + " " + C<Label>(f, "lblTotalHorasObra").Text;
        }

        static string Negrito(Form f)
        {
            List<string> l = new List<string>();
            // The bold dates are sorted, so the order in which the form marked them does not
            // matter.
            foreach (DateTime d in C<MonthCalendar>(f, "edatData").BoldedDates)
                l.Add(d.ToString("MM-dd"));
            l.Sort();
            return string.Join("|", l);
        }

        static object Conta(string sql, params object[] valores)
        {
            // The argument is a table name with an optional where clause, and count(*) is put in
            // front of it.
            return Ambiente.Escalar("Select count(*) from " + sql, valores);
        }

        [Fact]
        public void LancaHorasDoEmpregadoNaObraEscolhida()
        {
            Dados();
            // Assertions made inside the callback run within a form's handler. Errors are
            // therefore collected and checked once the forms are gone, and each form is closed in
            // any case.
            List<Exception> erros = new List<Exception>();
            string total = null, totais = null, negrito = null, letraA = null, movimentos = null;
            using (Dialogos d = new Dialogos())
            using (formObras o = new formObras())
            {
                // The callback is entered twice: once for formObrasEmpregados, and then, nested
                // inside its Lancar handler, for formObrasLancar.
                d.Formulario = f =>
                {
                    try
                    {
                        if (f is formObrasEmpregados)
                        {
                            Letra(f, "A");
                            letraA = Empregados(f);
                            // Under letter A the rows are E1 then E3, so row 2 picks Ana Lopes.
                            C<C1FlexGrid>(f, "gridEmpregados").Row = 2;
                            Ambiente.Invoca(f, "menuLancar_Click");
                            // The movements tab must show the booking just saved, by employee name
                            // and site description.
                            C<TabControl>(f, "tabControl1").SelectedIndex = 1;
                            movimentos = Lista(f, "m_gridMovimentos", "gridMovimentos", "empregadod") + " " + Lista(f, "m_gridMovimentos", "gridMovimentos", "obradescricao");
                            Ambiente.Invoca(f, "menuFechar_Click");
                        }
                        else
                        {
                            C<MonthCalendar>(f, "edatData").SetDate(new DateTime(2024, 3, 15));
                            // 08:30 to 17:15 is 8 hours 45 minutes, so the total is 8.75.
                            Horas(f, 8, 30, 17, 15);
                            total = C<Valor>(f, "evalTotal").Val.ToString();
                            C<TextBox>(f, "txtObservacoes").Text = "Betonagem";
                            Ambiente.Invoca(f, "menuGravar_Click");
                            // With only this booking, the day, month and site totals all read
                            // 8.75, and only 15 March is bold.
                            totais = Totais(f);
                            negrito = Negrito(f);
                            Ambiente.Invoca(f, "menuCancelar_Click");
                        }
                    }
                    catch (Exception e)
                    {
                        erros.Add(e);
                    }
                    f.Close();
                };
                o.Show();
                // Clients sort by description, Beta Obras C2 before Construtora Alfa C1. The first
                // row's sites show at once, so only O3 is listed.
                Assert.Equal("C2|C1", Lista(o, "m_gridClientes", "gridClientes", "cliente"));
                Assert.Equal("O3", Lista(o, "m_gridObras", "gridObras", "obranumero"));
                // Row 2 picks C1, whose sites sort Armazém Sul O2 before Escola Norte O1. Row 2 of
                // the sites grid is therefore O1.
                C<C1FlexGrid>(o, "gridClientes").Row = 2;
                Assert.Equal("O2|O1", Lista(o, "m_gridObras", "gridObras", "obranumero"));
                C<C1FlexGrid>(o, "gridObras").Row = 2;
                Ambiente.Invoca(o, "menuLancar_Click");
                Assert.Empty(d.Mensagens);
            }
            Assert.Empty(erros);
            Assert.Equal("E1|E3", letraA);
            Assert.Equal("8.75", total);
            Assert.Equal("8.75 8.75 8.75", totais);
            Assert.Equal("03-15", negrito);
            Assert.Equal("Ana Lopes Escola Norte", movimentos);
            // The saved row keeps the times as text, along with the 8.75 total, the note and
            // enviadoecn N.
            Assert.Equal(1, Conta("Movimentos where cliente='C1' and obra='O1' and empregado='E3' and data='2024-03-15' and ini='08:30' and fim='17:15' and total=8.75 and observacoes='Betonagem' and enviadoecn='N'"));
        }

        [Fact]
        public void LargurasDasColunasGuardadasAoFecharELidasAoAbrir()
        {
            Dados();
            using (formObras o = new formObras())
            {
                o.Show();
                // Widths set here must be saved on close and read back on the next open. Columns
                // left untouched come back at 100 and 200.
                C<C1FlexGrid>(o, "gridClientes").Cols["ClienteDescricao"].Width = 150;
                C<C1FlexGrid>(o, "gridObras").Cols["ObraNumero"].Width = 33;
                Ambiente.Invoca(o, "menuFechar_Click");
            }
            using (formObras o = new formObras())
            {
                o.Show();
                Assert.Equal(150, C<C1FlexGrid>(o, "gridClientes").Cols["ClienteDescricao"].Width);
                Assert.Equal(100, C<C1FlexGrid>(o, "gridClientes").Cols["Cliente"].Width);
                Assert.Equal(33, C<C1FlexGrid>(o, "gridObras").Cols["ObraNumero"].Width);
                Assert.Equal(200, C<C1FlexGrid>(o, "gridObras").Cols["ObraDescricao"].Width);
                Ambiente.Invoca(o, "menuFechar_Click");
            }
        }

        [Fact]
        public void GravarRecusaZeroENegativoEAvisaFalhaSemGravar()
        {
            Dados();
            // A second entry of E3 on that day breaks this index, so its insert fails.
            Movimento("E3", "O2", "2024-03-15", 8);
            Ambiente.Executa("Create unique index UmPorDia on Movimentos (empregado,data)");
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB()))
            using (Dialogos d = new Dialogos())
            {
                conn.Open();
                using (formObrasLancar f = AbreLancar(conn, "E3", new DateTime(2024, 3, 15)))
                {
                    // An end before the start leaves the total at zero.
                    Horas(f, 10, 0, 9, 0);
                    // An end before the start leaves a zero total, which is refused with the first
                    // message.
                    Ambiente.Invoca(f, "menuGravar_Click");
                    // A negative total set directly is refused with its own message.
                    C<Valor>(f, "evalTotal").Val = -2;
                    Ambiente.Invoca(f, "menuGravar_Click");
                    Horas(f, 8, 0, 10, 0);
                    C<TextBox>(f, "txtObservacoes").Text = "Betonagem";
                    // The valid two-hour entry hits the unique index. The form then shows a third
                    // message, keeps the note and total, and writes neither Observacoes nor
                    // ObrasEmpregadosHist, so only the seeded movement remains.
                    Ambiente.Invoca(f, "menuGravar_Click");
                    Assert.Equal("Betonagem", C<TextBox>(f, "txtObservacoes").Text);
                    Assert.Equal(2, C<Valor>(f, "evalTotal").Val);
                }
                Assert.Equal(new[] { "Não pode lançar a zero!.", "Não pode lançar negativos!." }, d.Mensagens.GetRange(0, 2));
                Assert.Equal(3, d.Mensagens.Count);
            }
            Assert.Equal(1, Conta("Movimentos"));
            Assert.Equal(0, Conta("Observacoes"));
            Assert.Equal(0, Conta("ObrasEmpregadosHist"));
        }

        [Fact]
        public void TotaisDoDiaMesEObraENegritoSoDoEmpregado()
        {
            Dados();
            // Worked totals for E3 on 15 March 2024. The day sums 8 + 2 = 10. March 2024 adds the
            // 20th's 4 for 14, leaving out E1 and the 2023 row. Site O1 sums 8 + 4 + 1 + 3 = 16
            // across all months and years, leaving out O2's 2.
            Movimento("E3", "O1", "2024-03-15", 8);
            Movimento("E3", "O2", "2024-03-15", 2);
            Movimento("E3", "O1", "2024-03-20", 4);
            Movimento("E3", "O1", "2024-04-02", 1);
            Movimento("E1", "O1", "2024-03-15", 5);
            Movimento("E3", "O1", "2023-03-15", 3);
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB()))
            {
                conn.Open();
                using (formObrasLancar f = AbreLancar(conn, "E3", new DateTime(2024, 3, 15)))
                {
                    Assert.Equal("10.00 14.00 16.00", Totais(f));
                    // Only E3's days in the shown month are bold; the 2023 movement would have
                    // added a second 03-15.
                    Assert.Equal("03-15|03-20", Negrito(f));
                    C<MonthCalendar>(f, "edatData").SetDate(new DateTime(2024, 4, 2));
                    // On 2 April both the day and month totals are 1, while the site total stays
                    // 16.
                    Assert.Equal("1.00 1.00 16.00", Totais(f));
                    Assert.Equal("04-02", Negrito(f));
                }
            }
        }

        [Fact]
        public void ObservacaoEscolhidaOuEscritaFicaNaListaUmaVez()
        {
            Dados();
            Ambiente.Executa("Insert into Observacoes (Observacoes) values ('Cofragem'),('Betonagem')");
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB()))
            {
                conn.Open();
                using (formObrasLancar f = AbreLancar(conn, "E3", new DateTime(2024, 3, 15)))
                {
                    ComboBox lista = C<esel>(f, "eselObservacoes").m_ctrl;
                    TextBox texto = C<TextBox>(f, "txtObservacoes");
                    // Betonagem sorts first, so the list shows it while the note box starts empty.
                    Assert.Equal("Betonagem", lista.Text);
                    Assert.Equal("", texto.Text);
                    // Choosing Cofragem copies it into the note. Once text has been typed,
                    // choosing Betonagem leaves Pintura with its trailing space in place.
                    lista.SelectedIndex = 1;
                    Assert.Equal("Cofragem", texto.Text);
                    texto.Text = "Pintura ";
                    lista.SelectedIndex = 0;
                    Assert.Equal("Pintura ", texto.Text);
                    Horas(f, 8, 0, 9, 0);
                    Ambiente.Invoca(f, "menuGravar_Click");
                    // A successful Gravar clears the note.
                    Assert.Equal("", texto.Text);
                    texto.Text = "Pintura";
                    Horas(f, 10, 0, 12, 0);
                    Ambiente.Invoca(f, "menuGravar_Click");
                    // The two bookings give 1 + 2 = 3 hours on the day.
                    Assert.Equal("3.00", C<Label>(f, "lblTotalHoras").Text);
                }
            }
            // Both movements match Pintura, including the one typed with a trailing space. The
            // note list gains Pintura only once, for three entries in all.
            Assert.Equal(2, Conta("Movimentos where observacoes='Pintura'"));
            Assert.Equal(3, Conta("Observacoes"));
            Assert.Equal(1, Conta("Observacoes where observacoes='Pintura'"));
        }

        [Fact]
        public void LetrasTodosELEOSemRepetidos()
        {
            Dados();
            Movimento("E1", "O1", "2024-03-15", 8);
            Movimento("E2", "O2", "2024-03-15", 8);
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB()))
            {
                conn.Open();
                // Two bookings of E1 on O1 through Gravar, one of E4 on O1.
                foreach (string e in new[] { "E1", "E1", "E4" })
                {
                    using (formObrasLancar f = AbreLancar(conn, e, new DateTime(2024, 3, 16)))
                    {
                        Horas(f, 8, 0, 9, 0);
                        Ambiente.Invoca(f, "menuGravar_Click");
                    }
                }
                // E2 is added to the history for site O2 only.
                Ambiente.Executa("Insert into ObrasEmpregadosHist (Empregado,ObraNumero) values ('E2','O2')");
                using (formObrasEmpregados f = AbreEmpregados(conn))
                {
                    List<string> letras = new List<string>();
                    foreach (ListViewItem i in C<ListView>(f, "listViewLetras").Items)
                        letras.Add(i.Text);
                    Assert.Equal("Todos EL EO A B C", string.Join(" ", letras));
                    Letra(f, "Todos");
                    Assert.Equal("E1|E3|E2|E4", Empregados(f));
                    Letra(f, "B");
                    Assert.Equal("E2", Empregados(f));
                    Letra(f, "EL");
                    // EL holds E1, E2 and E4, with E1 listed once although it was booked twice. E3
                    // has no booking through Gravar and no history row.
                    Assert.Equal("E1|E2|E4", Empregados(f));
                    Letra(f, "EO");
                    // EO keeps only those for site O1, which drops E2 because its history is on
                    // O2.
                    Assert.Equal("E1|E4", Empregados(f));
                }
            }
        }

        [Fact]
        public void PesquisaPorCodigoOuDescricaoEInicio()
        {
            Dados();
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB()))
            using (Dialogos d = new Dialogos())
            {
                conn.Open();
                using (formObrasEmpregados f = AbreEmpregados(conn))
                {
                    TextBox txt = C<TextBox>(f, "txtPesq");
                    // Searching with an empty box only shows the warning.
                    Ambiente.Invoca(f, "butPesquisar_Click_1");
                    Assert.Equal(new[] { "Tem que introduzir digitos no campo de pesquisa!" }, d.Mensagens);
                    // Without the start option, os is found inside Costa and Carlos, which gives
                    // E1 and E4.
                    txt.Text = "os";
                    Ambiente.Invoca(f, "butPesquisar_Click_1");
                    Assert.Equal("E1|E4", Empregados(f));
                    C<CheckBox>(f, "checkSoInicio").Checked = true;
                    // With the start option, b matches Bruno but not Abílio.
                    txt.Text = "b";
                    Ambiente.Invoca(f, "butPesquisar_Click_1");
                    Assert.Equal("E2", Empregados(f));
                    C<RadioButton>(f, "radioCodigo").Checked = true;
                    // By code, no code starts with 3 because all begin with E. With the start
                    // option off, 3 is found inside E3.
                    txt.Text = "3";
                    Ambiente.Invoca(f, "butPesquisar_Click_1");
                    Assert.Equal("", Empregados(f));
                    C<CheckBox>(f, "checkSoInicio").Checked = false;
                    Ambiente.Invoca(f, "butPesquisar_Click_1");
                    Assert.Equal("E3", Empregados(f));
                }
            }
        }

        [Fact]
        public void MovimentosVerSoEEliminarMovimento()
        {
            Dados();
            Movimento("E3", "O1", "2024-03-15", 8);
            Movimento("E3", "O2", "2024-03-16", 2);
            Movimento("E1", "O1", "2024-03-14", 5);
            // The replies are OK for the first warning, then No and Yes for the two deletions.
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB()))
            using (Dialogos d = new Dialogos(DialogResult.OK, DialogResult.No, DialogResult.Yes))
            {
                conn.Open();
                using (formObrasEmpregados f = AbreEmpregados(conn))
                {
                    TabControl tab = C<TabControl>(f, "tabControl1");
                    // Opening the movements tab with no employee picked gives a warning and
                    // returns to the first tab.
                    tab.SelectedIndex = 1;
                    Assert.Equal(new[] { "Não Seleccionou o Empregado!" }, d.Mensagens);
                    Assert.Equal(0, tab.SelectedIndex);
                    Letra(f, "A");
                    C<C1FlexGrid>(f, "gridEmpregados").Row = 2;
                    tab.SelectedIndex = 1;
                    Func<string> datas = () => Lista(f, "m_gridMovimentos", "gridMovimentos", "data");
                    // At first only E3's movements on O1 are shown.
                    Assert.Equal("03-15", datas());
                    // Turning off the site filter adds E3's day on O2. Turning off the employee
                    // filter also adds E1. Turning the site filter back on keeps the O1 movements
                    // of all employees.
                    Ambiente.Invoca(f, "menuVerSoObra_Click");
                    Assert.Equal("03-16|03-15", datas());
                    Ambiente.Invoca(f, "menuVerSoEmpregado_Click");
                    Assert.Equal("03-14|03-16|03-15", datas());
                    Ambiente.Invoca(f, "menuVerSoObra_Click");
                    Assert.Equal("03-14|03-15", datas());
                    // Row 2 is the 15 March movement. The first delete is answered No and changes
                    // nothing; the second is answered Yes and removes the movement from both the
                    // grid and the table.
                    C<C1FlexGrid>(f, "gridMovimentos").Row = 2;
                    Ambiente.Invoca(f, "menuEliminar_Click");
                    Assert.Equal("03-14|03-15", datas());
                    Ambiente.Invoca(f, "menuEliminar_Click");
                    Assert.Equal("03-14", datas());
                }
            }
            Assert.Equal(0, Conta("Movimentos where empregado='E3' and obra='O1'"));
            Assert.Equal(2, Conta("Movimentos"));
        }
    }
}
