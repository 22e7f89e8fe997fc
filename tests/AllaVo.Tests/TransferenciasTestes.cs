/*
 * Tests the warehouse transfer screens and their print layout on a local SQL Server Compact
 * company that Empresa builds afresh in each test. formTransferencias finds products by code,
 * letters or text and opens formTransferenciasIns. That form shows stock per warehouse, location
 * and lot, records transfers, and lists or deletes them. formTransferenciasImprimir groups
 * transfers by warehouse pair for printing. The helpers read private controls through
 * Ambiente.Campo and run handlers through Ambiente.Invoca, and Transferencias flattens the
 * TransferenciasArmazens table into a short string. The last test checks RS232Printer's line
 * layout on its own.
 */
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace AllaVo.Tests
{
    public class TransferenciasTestes
    {
        /// <summary>
        /// A company with three products, stock of P001 in A1/L1/LT1 (10) and A2/L2/LT2 (5), the
        /// given warehouses and locations in TransferenciasTabelas.
        /// </summary>
        static void Empresa(string armazens = "A1,A2,A3", string localizacoes = "L1,L2", string porta = "")
        {
            // porta is the company's printer port; only the print test gives one.
            Ambiente.NovaEmpresa(porta: porta);
            Ambiente.Executa("insert into Config (NomeEmpresa,DecimaisQuantidade,DecimaisGeral,DecimaisPreco) values ('Construções Silva',2,2,2)");
            string[] produtos = { "P001", "Areia fina", "P002", "Cimento cola", "P003", "Cal hidráulica" };
            // The array holds code and description pairs, so the loop steps by two.
            for (int i = 0; i < produtos.Length; i += 2)
                Ambiente.Executa("insert into Produtos (Codigo,Descricao,Situacao) values (@p0,@p1,'A')", produtos[i], produtos[i + 1]);
            // In the tests these become the rows of P001's origin grid: row 1 A1/L1/LT1 with 10,
            // row 2 A2/L2/LT2 with 5.
            Existencia("P001", "A1", "L1", "LT1", 10);
            Existencia("P001", "A2", "L2", "LT2", 5);
            Existencia("P002", "A1", "L1", "", 20);
            foreach (string a in armazens.Split(','))
                Ambiente.Executa("insert into TransferenciasTabelas (Tabela,Codigo,Descricao) values ('Armazens',@p0,@p1)", a, "Armazém " + a);
            // An empty localizacoes splits into one empty entry, which is skipped, so the company
            // then has no location at all.
            foreach (string l in localizacoes.Split(','))
                if (l.Length > 0)
                    Ambiente.Executa("insert into TransferenciasTabelas (Tabela,Codigo,Descricao) values ('Localizacao',@p0,@p1)", l, "Prateleira " + l);
            // Loads the company settings after its rows exist, so the forms see them.
            MainMod.LoadConfiguraEmpresa();
        }

        static void Existencia(string produto, string armazem, string localizacao, string lote, double qtd)
        {
            Ambiente.Executa("insert into ArmazensExistencia (Produto,Armazem,Localizacao,Lote,Existencia) values (@p0,@p1,@p2,@p3,@p4)", produto, armazem, localizacao, lote, qtd);
        }

        static void Transferencia(string produto, string origem, string locOrigem, string destino, string locDestino, string lote, double qtd)
        {
            // Produto is bound last as @p5 though it is the method's first argument; the extra
            // arguments must follow the @p numbers.
            Ambiente.Executa("insert into TransferenciasArmazens (Data,ArmazemOrigem,LocalizacaoOrigem,ArmazemDestino,LocalizacaoDestino,Lote,Produto,Quantidade) values ('2024-05-02',@p0,@p1,@p2,@p3,@p4,@p5,@p6)", origem, locOrigem, destino, locDestino, lote, produto, qtd);
        }

        static string Transferencias()
        {
            List<string> l = new List<string>();
            // Reads on its own connection, disposed with the reader, so it sees what the forms
            // saved.
            using (SqlCeConnection c = Ligacao())
            using (SqlCeDataReader r = new SqlCeCommand("select * from TransferenciasArmazens order by NumRegisto", c).ExecuteReader())
                while (r.Read())
                    l.Add(string.Format("{0}/{1}>{2}/{3} {4} {5} {6}", r["ArmazemOrigem"], r["LocalizacaoOrigem"], r["ArmazemDestino"], r["LocalizacaoDestino"], r["Lote"], r["Produto"], MainMod.drdouble(r["Quantidade"])).Replace(" ", "").Replace("LT", " LT"));
            // Records are joined by ";" in NumRegisto order; with none the result is empty.
            return string.Join(";", l);
        }

        static SqlCeConnection Ligacao()
        {
            // Returned open; the caller owns it and disposes it after the forms it was handed to.
            SqlCeConnection c = new SqlCeConnection(MainMod.ConnStrDB());
            c.Open();
            return c;
        }

        static formTransferenciasIns Dialogo(SqlCeConnection c)
        {
            // The insert dialog for P001, working on the caller's connection.
            formTransferenciasIns f = new formTransferenciasIns("P001", "Areia fina", c);
            f.Show();
            return f;
        }

        static double Existe(Form f, int linha)
        {
            // Grid rows count from 1, so row 1 is the first stock line.
            return MainMod.drdouble(Ambiente.Campo<Browse>(f, "m_gridOrigem").GetValorColuna("existencia", linha));
        }

        static string Destinos(Form f)
        {
            // The destination list as one string of "key:key - description;" entries.
            return Ambiente.Campo<esel>(f, "eselArmazemDestino").Lista;
        }

        [Fact]
        public void ProcuraPorCodigoTransfereEGravaComoOUtilizador()
        {
            Empresa();
            using (Dialogos d = new Dialogos(DialogResult.No))
            using (formTransferencias f = new formTransferencias())
            {
                f.Show();
                Ambiente.Campo<RadioButton>(f, "radioCodigo").Checked = true;
                Ambiente.Campo<TextBox>(f, "txtPesq").Text = "001";
                Ambiente.Invoca(f, "butPesquisar_Produtos_Click");
                string produto = null;
                // Runs when the insert dialog opens from the search form; it fills the dialog and
                // saves before control returns.
                d.Formulario = ins =>
                {
                    produto = Ambiente.Campo<Label>(ins, "lblProduto").Text;
                    // Row 2 is A2/L2/LT2 with 5; moving 4 of it to A1/L1 gives the one transfer
                    // checked below.
                    Ambiente.Campo<C1FlexGrid>(ins, "gridOrigem").Row = 2;
                    Ambiente.Campo<esel>(ins, "eselArmazemDestino").Chave = "A1";
                    Ambiente.Campo<esel>(ins, "eselLocalizacaoDestino").Chave = "L1";
                    Ambiente.Campo<Valor>(ins, "evalQuantidade").Val = 4;
                    Ambiente.Invoca(ins, "menuTransferir_Click");
                };
                Ambiente.Invoca(f, "menuTransferir_Click");

                // The label holds the description and then the code, with padding between.
                Assert.Matches(@"^Areia fina\s+P001\s*$", produto);
                Assert.Equal(new[] { "Transferência gravada com sucesso.\rQuer continuar a transferir o mesmo produto?" }, d.Mensagens);
                Assert.Equal("A2/L2>A1/L1 LT2P0014", Transferencias());
            }
        }

        [Fact]
        public void ProcuraPorLetrasPrefixosEDescricao()
        {
            Empresa();
            using (Dialogos d = new Dialogos())
            using (formTransferencias f = new formTransferencias())
            {
                f.Show();
                // One letter per initial of the three descriptions: Areia gives A, and Cal and
                // Cimento give C.
                Assert.Equal("A C", Textos(f, "listViewLetras"));
                Activa(f, "listViewLetras", 1, "listViewLetras_ItemActivate_1");
                // Activating C lists C itself and the two-letter prefixes Ca and Ci.
                Assert.Equal("C Ca Ci", Textos(f, "listViewLetras1"));
                // Ci matches only Cimento cola; activating C (item 0) next matches both C
                // descriptions.
                Activa(f, "listViewLetras1", 2, "listViewLetras1_ItemActivate_1");
                Assert.Equal("Cimento cola", Descricoes(f));
                Activa(f, "listViewLetras1", 0, "listViewLetras1_ItemActivate_1");
                Assert.Equal("Cal hidráulica|Cimento cola", Descricoes(f));

                Ambiente.Campo<TextBox>(f, "txtPesq").Text = "a";
                Ambiente.Invoca(f, "butPesquisar_Produtos_Click");
                // Without checkSoInicio the text may be anywhere, and a occurs in all three
                // descriptions, in either case.
                Assert.Equal("Areia fina|Cal hidráulica|Cimento cola", Descricoes(f));
                Ambiente.Campo<CheckBox>(f, "checkSoInicio").Checked = true;
                Ambiente.Invoca(f, "butPesquisar_Produtos_Click");
                // With checkSoInicio only a description that starts with a, Areia fina, matches.
                Assert.Equal("Areia fina", Descricoes(f));

                Ambiente.Campo<TextBox>(f, "txtPesq").Text = "";
                Ambiente.Invoca(f, "butPesquisar_Produtos_Click");
                // An empty search only shows the warning.
                Assert.Equal(new[] { "Tem que introduzir digitos no campo de pesquisa!" }, d.Mensagens);
            }
        }

        static string Textos(Form f, string lista)
        {
            List<string> t = new List<string>();
            foreach (ListViewItem i in Ambiente.Campo<ListView>(f, lista).Items)
                t.Add(i.Text);
            return string.Join(" ", t);
        }

        /// <summary>Picks one item of the list, as a tap does, and runs its ItemActivate handler.</summary>
        static void Activa(Form f, string lista, int item, string handler)
        {
            foreach (ListViewItem i in Ambiente.Campo<ListView>(f, lista).Items)
                i.Selected = i.Index == item;
            Ambiente.Invoca(f, handler);
        }

        static string Descricoes(Form f)
        {
            Browse b = Ambiente.Campo<Browse>(f, "m_gridProdutos");
            List<string> t = new List<string>();
            // Starts at 1 to skip the grid's header row; descriptions are trimmed of their
            // padding.
            for (int i = 1; i < Ambiente.Campo<C1FlexGrid>(f, "gridProdutos").Rows.Count; i++)
                t.Add(b.GetValorColuna("Descricao", i).ToString().Trim());
            return string.Join("|", t);
        }

        /// <summary>Types the keys into the box with all its text selected, as on entering it.</summary>
        static void Escreve(Valor v, string teclas)
        {
            TextBox t = Ambiente.Campo<TextBox>(v, "txtValor");
            // Selecting all makes the first key replace the text, as when the user enters the box.
            t.SelectAll();
            foreach (char c in teclas)
            {
                KeyPressEventArgs e = new KeyPressEventArgs(c);
                Ambiente.Invoca(v, "txtValor_KeyPress", t, e);
                // A key the handler does not swallow is written over the selection, as the TextBox
                // itself would; this is how "-2" reaches the value -2.
                if (!e.Handled)
                    t.SelectedText = c.ToString();
            }
        }

        [Fact]
        public void ExistenciaDescontaTransferenciasDestinoNaoEAOrigemEQuantidadeLimitada()
        {
            Empresa();
            // A2/L2/LT2 loses 1.5 as origin.
            Transferencia("P001", "A2", "L2", "A1", "L1", "LT2", 1.5);
            // This brings 2 into A2/L2/LT2 as destination, which the stock shown does not add.
            Transferencia("P001", "A3", "L1", "A2", "L2", "LT2", 2);
            // A1/L1/LT1 loses 0.5.
            Transferencia("P001", "A1", "L1", "A2", "L2", "LT1", 0.5);
            // Another product, so P001's stock is untouched.
            Transferencia("P002", "A2", "L2", "A3", "L1", "LT2", 1);
            using (SqlCeConnection c = Ligacao())
            using (Dialogos d = new Dialogos(DialogResult.OK, DialogResult.OK, DialogResult.Yes))
            using (formTransferenciasIns f = new formTransferenciasIns("P001", "Areia fina", c))
            {
                // The first list already gives its key to whoever listens to SelChange.
                esel destino = Ambiente.Campo<esel>(f, "eselArmazemDestino");
                List<string> chaves = new List<string>();
                // Subscribed before Show, so the SelChange raised while the form loads is caught;
                // a failing Chave read is stored as "erro" instead of breaking the handler.
                destino.SelChange += () =>
                {
                    try { chaves.Add(destino.Chave); }
                    catch (System.InvalidCastException) { chaves.Add("erro"); }
                };
                f.Show();
                Assert.Equal("A2", chaves[0]);
                // Row 1: 10 − 0.5 = 9.5; row 2: 5 − 1.5 = 5.5, with the incoming 2 not counted.
                Assert.Equal(9.5, Existe(f, 1));
                Assert.Equal(5.5, Existe(f, 2));
                // The origin row's warehouse is left out: row 1 is in A1, so A2 and A3 are
                // offered; row 2 swaps A1 in for A2.
                Assert.Equal("A2:A2 - Armazém A2;A3:A3 - Armazém A3;", Destinos(f));
                Ambiente.Campo<C1FlexGrid>(f, "gridOrigem").Row = 2;
                Assert.Equal("A1:A1 - Armazém A1;A3:A3 - Armazém A3;", Destinos(f));

                Valor qtd = Ambiente.Campo<Valor>(f, "evalQuantidade");
                // Typed as keys rather than set through Val, so the key handler decides whether
                // the minus sign gets through.
                Escreve(qtd, "-2");
                Assert.Equal(-2, qtd.Val);
                Ambiente.Invoca(f, "menuTransferir_Click");
                // 5.51 is above the 5.5 available, so it is refused and the table still holds only
                // the four seeded rows.
                qtd.Val = 5.51;
                Ambiente.Invoca(f, "menuTransferir_Click");
                Assert.Equal(4, Ambiente.Escalar("select count(*) from TransferenciasArmazens"));
                qtd.Val = 5.5;
                // Exactly the stock is allowed; after saving, the quantity resets to 0 and row 2's
                // stock drops to 0.
                Ambiente.Invoca(f, "menuTransferir_Click");

                Assert.Equal(new[] { "Não pode transferir quantidades menores ou iguais a zero!", "Não pode transferir quantidades superiores à existência!", "Transferência gravada com sucesso.\rQuer continuar a transferir o mesmo produto?" }, d.Mensagens);
                Assert.EndsWith(";A2/L2>A1/L1 LT2P0015.5", Transferencias());
                Assert.Equal(0, qtd.Val);
                Assert.Equal(0, Existe(f, 2));
                Assert.True(f.Visible);
            }
        }

        [Fact]
        public void SemOutroArmazemOuSemLocalizacaoNaoTransfere()
        {
            // Two warehouses and no locations.
            Empresa("A1,A2", "");
            using (SqlCeConnection c = Ligacao())
            using (Dialogos d = new Dialogos())
            {
                // Destination A2 exists but no location does, so the location check refuses.
                using (formTransferenciasIns f = Dialogo(c))
                {
                    Ambiente.Campo<Valor>(f, "evalQuantidade").Val = 1;
                    Ambiente.Invoca(f, "menuTransferir_Click");
                }
                // Only A1, the origin's own warehouse, is left, so no destination remains; this
                // refusal comes while locations are still missing, so the warehouse check runs
                // first.
                Ambiente.Executa("delete from TransferenciasTabelas where Codigo='A2'");
                using (formTransferenciasIns f = Dialogo(c))
                {
                    Ambiente.Campo<Valor>(f, "evalQuantidade").Val = 1;
                    Ambiente.Invoca(f, "menuTransferir_Click");
                }
                Assert.Equal(new[] { "Não pode transferir sem definir a localização", "Não pode transferir sem definir o armazém" }, d.Mensagens);
                Assert.Equal("", Transferencias());
            }
        }

        [Fact]
        public void RegistosListaEEliminaATransferenciaEscolhida()
        {
            Empresa();
            Transferencia("P001", "A1", "L1", "A3", "L1", "LT1", 2.5);
            Transferencia("P001", "A2", "L2", "A1", "L1", "LT2", 4);
            using (SqlCeConnection c = Ligacao())
            using (Dialogos d = new Dialogos(DialogResult.No, DialogResult.Yes))
            using (formTransferenciasIns f = Dialogo(c))
            {
                // The second tab lists recorded transfers and turns the menu item into Eliminar.
                Ambiente.Campo<TabControl>(f, "tabControl1").SelectedIndex = 1;
                Browse registos = Ambiente.Campo<Browse>(f, "m_gridMovimentos");
                C1FlexGrid grid = Ambiente.Campo<C1FlexGrid>(f, "gridMovimentos");
                Assert.Equal("Eliminar", Ambiente.Campo<MenuItem>(f, "menuTransferir").Text);
                // Header plus the two seeded transfers.
                Assert.Equal(3, grid.Rows.Count);
                Assert.Equal("Areia fina", registos.GetValorColuna("produtoDescricao", 1).ToString().Trim());
                // A1/L1/LT1: 10 − 2.5 = 7.5; the other transfer leaves A2.
                Assert.Equal(7.5, Existe(f, 1));

                // No declines the deletion, so both records remain.
                Ambiente.Invoca(f, "menuTransferir_Click");
                Assert.Equal(3, grid.Rows.Count);
                // Yes deletes the selected record, the first one (A1 to A3, 2.5), so A1's stock is
                // back to 10.
                Ambiente.Invoca(f, "menuTransferir_Click");

                Assert.Equal(2, d.Mensagens.Count);
                Assert.Equal(2, grid.Rows.Count);
                Assert.Equal("A2/L2>A1/L1 LT2P0014", Transferencias());
                Assert.Equal(10, Existe(f, 1));
            }
        }

        [Fact]
        public void ImprimirListaOsParesInverteEAvisaSemImpressora()
        {
            // COM9 becomes the company's printer port, so printing is attempted on it.
            Empresa(porta: "COM9");
            Transferencia("P001", "A1", "L1", "A3", "L1", "LT1", 2.5);
            Transferencia("P001", "A2", "L2", "A1", "L1", "LT2", 4);
            // Same pair as the first, A1 to A3, for another product; pairs are grouped, so the
            // grid holds a header and two rows.
            Transferencia("P002", "A1", "L1", "A3", "L1", "", 3);
            using (SqlCeConnection c = Ligacao())
            using (Dialogos d = new Dialogos())
            using (formTransferenciasImprimir f = new formTransferenciasImprimir(c))
            {
                f.Show();
                Browse pares = Ambiente.Campo<Browse>(f, "m_gridImprimir");
                Assert.Equal(3, Ambiente.Campo<C1FlexGrid>(f, "gridImprimir").Rows.Count);
                // Row 2 is the A2 to A1 pair.
                Assert.Equal("A2>A1", pares.GetValorColuna("armazemorigem", 2).ToString().Trim() + ">" + pares.GetValorColuna("armazemdestino", 2).ToString().Trim());
                Ambiente.Invoca(f, "menuInverte_Click");
                // Inverting with nothing ticked ticks both pairs, and the c column reads 1 for
                // each.
                Assert.Equal(new object[] { 1, 1 }, pares.RegistosCheckados("c", "c").ToArray());
                // With a filter, only the rows it shows are inverted.
                pares.Filtra("armazemorigem='A2'");
                Ambiente.Invoca(f, "menuInverte_Click");
                pares.Filtra("");
                // The filtered inversion unticked only A2>A1, so A1>A3 is the one still ticked.
                Assert.Equal("A1", string.Join(",", pares.RegistosCheckados("c", "armazemorigem").ToArray()).Trim());

                Ambiente.Invoca(f, "menuImprimir_Click");
                // Printing on COM9 fails here, and only the error message is shown.
                Assert.Equal(new[] { "Ocorreu um erro ao tentar imprimir o documento!" }, d.Mensagens);
            }
        }

        [Fact]
        public void GuiaDeTransferenciaPaginadaPeloRS232Printer()
        {
            RS232Printer p = new RS232Printer();
            // 47 is the line width; m_lista holds the lines as they are built.
            p.Init(47);
            List<string> linhas = Ambiente.Campo<List<string>>(p, "m_lista");
            p.L(1, 0, "CONSTRUÇÕES CÂMARA");
            // C centres the text between columns 0 and 47: the 40-character title leaves 7 spare,
            // and 3 go before it.
            p.C(2, 0, 47, "<< Transferência de Armazem >> (Vend:01)");
            p.C(3, 0, 47, "Armazém Origem :A2  Armazem Destino:A1");
            p.L(4, 0, new string('=', 47));
            p.L(5, 0, "Produto");
            // R ends the text at the column, so Qty takes columns 22 to 24 and Produto is followed
            // by 15 spaces.
            p.R(5, 25, "Qty");
            p.R(5, 47, "Lote");
            p.L(6, 0, "P001");
            // Right-aligned to column 25, under the Qty heading.
            p.R(6, 25, "1,234.50");
            p.L(6, 37, "LT2");
            p.C(8, 0, 47, "Responsável");

            // Every line is padded to the full 47 columns, written or not.
            Assert.All(linhas, l => Assert.Equal(47, l.Length));
            Assert.Equal(new[] { "", "CONSTRUÇÕES CÂMARA", "   << Transferência de Armazem >> (Vend:01)", "    Armazém Origem :A2  Armazem Destino:A1",
                new string('=', 47), "Produto               Qty                  Lote", "P001             1,234.50            LT2", "", "                  Responsável" },
                linhas.ConvertAll(l => l.TrimEnd()));
            // TiraAcentos turns accented letters into plain ones, Ç to C and Â to A; the trim
            // drops the line's padding.
            Assert.Equal("CONSTRUCOES CAMARA", ((string)Ambiente.Invoca(p, "TiraAcentos", linhas[1])).Trim());
            Assert.Equal("Lampada Armazem Responsavel", ((string)Ambiente.Invoca(p, "TiraAcentos", "Lâmpada Armazém Responsável")));
        }
    }
}
