/*
 * Tests the inventory count screen against a company seeded by Abre. Abre adds lookup rows for
 * warehouses, locations, groups, families and subfamilies, then six products that each differ from
 * P1 in one filter. The tests switch tabs with Separador, pick a first letter and then a
 * two-letter prefix in the two letter lists, and read the product grid's Produto column. Counts
 * are entered by simulated presses on the Mais, Menos and Quantidade cells, and the saved
 * quantities are read straight from produtosinventario. Dialogos, where used, collects every
 * message shown.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace AllaVo.Tests
{
    /// <summary>Inventory count (formInventario), opened directly behind the registration check.</summary>
    public class InventarioTestes
    {
        /// <summary>
        /// A company whose products differ from P1 in one filter each: P2 the location, P3 the
        /// group, P4 the warehouse, P5 the family, B6 the subfamily.
        /// </summary>
        static formInventario Abre()
        {
            Ambiente.NovaEmpresa();
            // Each entry splits on ':' into Tabela, Codigo and Descricao, in parameter order.
            foreach (string t in new[] { "Armazens:A1:Central", "Armazens:A2:Loja", "Localizacao:L1:Frente", "Localizacao:L2:Fundo",
                "GrupoPro:G1:G um", "GrupoPro:G2:G dois", "FamPro:F1:F um", "FamPro:F2:F dois", "SubFamPro:S1:S um", "SubFamPro:S2:S dois" })
                Ambiente.Executa("insert into ProdutosInventarioTabelas (Tabela,Codigo,Descricao) values (@p0,@p1,@p2)", t.Split(':'));
            // The fields are Produto, description, warehouse, location, group, family and
            // subfamily. Descriptions start with A, B or P, and P4 is the only product in
            // warehouse A2.
            foreach (string t in new[] { "P1:Parafuso:A1:L1:G1:F1:S1", "P2:Porca:A1:L2:G1:F1:S1", "P3:Anilha:A1:L1:G2:F1:S1",
                "P4:Prego:A2:L1:G1:F1:S1", "P5:Prensa:A1:L1:G1:F2:S1", "B6:Broca:A1:L1:G1:F1:S2" })
                Ambiente.Executa("insert into ProdutosInventario (Produto,ProdutoDescricao,Armazem,Localizacao,Grupo,Familia,Subfamilia) values (@p0,@p1,@p2,@p3,@p4,@p5,@p6)", t.Split(':'));
            formInventario f = new formInventario();
            f.Show();
            return f;
        }

        static void Separador(formInventario f, int indice)
        {
            // As the tests use it, index 0 holds the filters and the counts, and index 1 the
            // letters and the product search.
            Ambiente.Campo<TabControl>(f, "tabControl1").SelectedIndex = indice;
        }

        static string Letras(formInventario f, string lista)
        {
            return string.Join(",", Ambiente.Campo<ListView>(f, lista).Items.Cast<ListViewItem>().Select(i => i.Text));
        }

        /// <summary>Selects the item with that text and activates it, as a one-click activation does.</summary>
        static void Activa(formInventario f, string lista, string texto)
        {
            foreach (ListViewItem i in Ambiente.Campo<ListView>(f, lista).Items)
                i.Selected = i.Text == texto;
            Ambiente.Invoca(f, lista + "_ItemActivate");
        }

        static C1FlexGrid Grelha(formInventario f)
        {
            return Ambiente.Campo<C1FlexGrid>(f, "gridProdutos");
        }

        static string Produtos(formInventario f)
        {
            C1FlexGrid g = Grelha(f);
            // Rows start at 1, skipping the header row.
            return string.Join(",", Enumerable.Range(1, g.Rows.Count - 1).Select(r => g.GetData(r, "Produto").ToString().Trim()));
        }

        /// <summary>A press on a grid cell: the grid moves there and raises MouseDown.</summary>
        static void Clica(formInventario f, int linha, string coluna)
        {
            C1FlexGrid g = Grelha(f);
            Rectangle r = g.GetCellDisplayRectangle(g.Cols[coluna].Index, linha - g.Rows.Fixed, false);
            // The press lands two pixels inside the cell's top-left corner. Down and Up together
            // make a complete click.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, r.X + 2, r.Y + 2, 0);
            Ambiente.Invoca(g, "OnMouseDown", e);
            Ambiente.Invoca(g, "OnMouseUp", e);
        }

        /// <summary>Types a quantity in the row's cell and leaves the grid.</summary>
        static void Escreve(formInventario f, int linha, string texto)
        {
            Clica(f, linha, "Quantidade");
            // Pressing the Quantidade cell opens its editor, which is what EditingControl refers
            // to here.
            Grelha(f).EditingControl.Text = texto;
            // The grid's LostFocus handler is what saves the typed value.
            Ambiente.Invoca(f, "gridProdutos_LostFocus");
        }

        static object Quantidade(string produto)
        {
            return Ambiente.Escalar("select quantidade from produtosinventario where produto=@p0", produto);
        }

        static string Contagens(formInventario f)
        {
            return Ambiente.Campo<Label>(f, "labelInventariado").Text + "; " + Ambiente.Campo<Label>(f, "labelPorInventariar").Text;
        }

        [Fact]
        public void ContaProdutoPorLetrasComMaisMenosEQuantidadeEscrita()
        {
            using (Dialogos d = new Dialogos())
            using (formInventario f = Abre())
            {
                Assert.Equal("0 registos inventariados; 6 registos por inventariar", Contagens(f));
                Separador(f, 1);
                Assert.Equal("A,B,P", Letras(f, "listViewLetras"));
                Activa(f, "listViewLetras", "P");
                // Parafuso, Porca and Prensa give Pa, Po and Pr. Prego (P4, warehouse A2) is never
                // listed, and P on its own lists all three P products shown.
                Assert.Equal("P,Pa,Po,Pr", Letras(f, "listViewLetras1"));
                Activa(f, "listViewLetras1", "P");
                Assert.Equal("P1,P2,P5", Produtos(f));
                Activa(f, "listViewLetras1", "Pa");
                Assert.Equal("P1", Produtos(f));

                Clica(f, 1, "Mais");
                Clica(f, 1, "Mais");
                Clica(f, 1, "Menos");
                // Two Mais presses and one Menos press from no count give 2 - 1 = 1.
                Assert.Equal(1m, Quantidade("P1"));
                Assert.Equal("Parafuso (P1)", Ambiente.Campo<Label>(f, "lblProduto").Text);

                Activa(f, "listViewLetras1", "Po");
                Escreve(f, 1, "7");
                Assert.Equal(7m, Quantidade("P2"));

                Separador(f, 0);
                // P1 and P2 are now counted, which leaves 4 of the 6.
                Assert.Equal("2 registos inventariados; 4 registos por inventariar", Contagens(f));
                Assert.Empty(d.Mensagens);
            }
        }

        [Fact]
        public void NegativoLimpaAContagem()
        {
            using (formInventario f = Abre())
            {
                Ambiente.Executa("update produtosinventario set quantidade=0");
                Separador(f, 1);
                Activa(f, "listViewLetras", "P");
                Activa(f, "listViewLetras1", "P");

                // Menos on a count of 0 (P1) clears the quantity instead of storing -1. Typing -1
                // for P2 clears it too.
                Clica(f, 1, "Menos");
                Escreve(f, 2, "-1");

                Assert.Equal(DBNull.Value, Quantidade("P1"));
                Assert.Equal(DBNull.Value, Quantidade("P2"));
                Assert.Equal(DBNull.Value, Grelha(f).GetData(2, "Quantidade"));
                // P5 was never touched, so it keeps the 0 set above.
                Assert.Equal(0m, Quantidade("P5"));
            }
        }

        [Fact]
        public void QuantidadeEscritaArredondadaLimitadaEGravadaAoFechar()
        {
            using (Dialogos d = new Dialogos())
            using (formInventario f = Abre())
            {
                MainMod.Config_DecimaisQuantidade = 2;
                Separador(f, 1);
                Activa(f, "listViewLetras", "P");
                Activa(f, "listViewLetras1", "P");

                // The value is written with the current culture's separator. With 2 quantity
                // decimals, 1.234 is saved as 1.23.
                Escreve(f, 1, (1.234).ToString());
                // 3000000000 exceeds int.MaxValue, so it is capped at 2147483647. It is saved as a
                // decimal, held as a double in the grid, and shown once as "Quantidade Inválida!".
                Escreve(f, 2, "3000000000");

                Assert.Equal(1.23m, Quantidade("P1"));
                Assert.Equal((decimal)int.MaxValue, Quantidade("P2"));
                Assert.Equal((double)int.MaxValue, Grelha(f).GetData(2, "Quantidade"));
                Assert.Equal(new[] { "Quantidade Inválida!" }, d.Mensagens);

                // Fechar ends an edit still open, so its quantity is saved too.
                Clica(f, 3, "Quantidade");
                // Row 3 is P5, whose edit is still open when Fechar runs.
                Grelha(f).EditingControl.Text = "4";
                Ambiente.Invoca(f, "menuFechar_Click");
                Assert.Equal(4m, Quantidade("P5"));
                // Fechar hides the form as well as saving.
                Assert.False(f.Visible);
            }
        }

        [Fact]
        public void FiltrosLimitamLetrasEProdutos()
        {
            using (formInventario f = Abre())
            {
                Separador(f, 1);
                Ambiente.Campo<TextBox>(f, "txtPesq").Text = "r";
                Ambiente.Invoca(f, "butPesquisar_Produtos_Click");
                // Broca, Parafuso, Porca and Prensa contain an r and are listed by description.
                // Prego does too, but as P4 it is again absent.
                Assert.Equal("B6,P1,P2,P5", Produtos(f));

                Separador(f, 0);
                foreach (string filtro in new[] { "Localizacao:L1", "Grupo:G1", "Familia:F1", "Subfamilia:S1" })
                    Ambiente.Campo<esel>(f, "esel" + filtro.Split(':')[0]).Chave = filtro.Split(':')[1];
                Separador(f, 1);
                // Location L1, group G1, family F1 and subfamily S1 rule out P2, P3, P5 and B6 in
                // turn, leaving only P1's letter.
                Assert.Equal("P", Letras(f, "listViewLetras"));
                Ambiente.Invoca(f, "butPesquisar_Produtos_Click");
                Assert.Equal("P1", Produtos(f));

                // No product left: the letter list keeps one blank item, which does nothing.
                Separador(f, 0);
                Ambiente.Campo<esel>(f, "eselArmazem").Chave = "A2";
                Ambiente.Campo<esel>(f, "eselGrupo").Chave = "G2";
                Separador(f, 1);
                // No product lies in both A2 and G2: P4 is in G1 and P3 in A1.
                Assert.Equal(" ", Letras(f, "listViewLetras"));
                Activa(f, "listViewLetras", " ");
                // Activating the blank item leaves the search tabs where they were.
                Assert.Equal(1, Ambiente.Campo<TabControl>(f, "tabPesq").SelectedIndex);
            }
        }

        [Fact]
        public void PesquisaPorCodigoOuDescricaoEmQualquerParteOuNoInicio()
        {
            using (Dialogos d = new Dialogos())
            using (formInventario f = Abre())
            {
                Separador(f, 1);
                Ambiente.Invoca(f, "butPesquisar_Produtos_Click");
                // An empty search only warns.
                Assert.Equal(new[] { "Tem que introduzir digitos no campo de pesquisa!" }, d.Mensagens);

                TextBox texto = Ambiente.Campo<TextBox>(f, "txtPesq");
                CheckBox inicio = Ambiente.Campo<CheckBox>(f, "checkSoInicio");
                string[] resultados = new string[4];
                for (int i = 0; i < 4; i++)
                {
                    Ambiente.Campo<RadioButton>(f, i < 2 ? "radioDescricao" : "radioCodigo").Checked = true;
                    // Odd passes tick start-only. Passes 0 and 1 search descriptions for "a";
                    // passes 2 and 3 search codes for "6".
                    inicio.Checked = i % 2 == 1;
                    texto.Text = i < 2 ? "a" : "6";
                    Ambiente.Invoca(f, "butPesquisar_Produtos_Click");
                    resultados[i] = Produtos(f);
                }
                // "a" anywhere matches all five listed products in description order. Only Anilha
                // starts with it, so the case is ignored. B6 contains a 6, but no code starts with
                // one.
                Assert.Equal(new[] { "P3,B6,P1,P2,P5", "P3", "B6", "" }, resultados);
            }
        }
    }
}
