/*
 * Tests the client search screen and the client sheet against a fresh company database. Every test
 * first calls Clientes, so each one starts from the same four clients with their receipts, account
 * movements and hours. The helpers then drive the search form through its controls and named
 * handlers, and read back either the grid's Codigo column or the sheet's caption-to-value pairs.
 * The letter list groups clients by the first letter of the description: Câmara, Daniel, Hotel and
 * Hospital give "C D H".
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace AllaVo.Tests
{
    public class ClientesTestes
    {
        /// <summary>
        /// A company with four clients: C001 with two receipts and account movements, C002 with
        /// hours, C003 with nothing, D010 with account movements.
        /// </summary>
        static void Clientes()
        {
            Ambiente.NovaEmpresa();
            // Config holds two decimals for price, quantity and general values. It is loaded
            // before any sheet is built, which is why the sheet shows "12,50" and "300,00€" with
            // two places.
            Ambiente.Executa("insert into Config (DecimaisPreco,DecimaisQuantidade,DecimaisGeral) values (2,2,2)");
            MainMod.LoadConfiguraEmpresa();
            // C001 is saved with a balance of 500 and has receipts of 120 + 80 = 200 (below). Its
            // sheet and Cliente.Saldo therefore read 300.
            Ambiente.Executa("insert into Clientes (Codigo,Descricao,Situacao,Morada,Saldo,Desconto1) values ('C001',@p0,'1','Rua A',500,12.5)", "Câmara Municipal");
            // Situacao '0' is what the sheet shows as "Inactivo" and what the search form hands
            // back as "0".
            Ambiente.Executa("insert into Clientes (Codigo,Descricao,Situacao,Saldo) values ('C002',@p0,'0',100)", "Hotel Atlântico");
            Ambiente.Executa("insert into Clientes (Codigo,Descricao,Situacao) values ('C003','Hospital Central','1')");
            Ambiente.Executa("insert into Clientes (Codigo,Descricao,Situacao) values ('D010','Daniel Sousa','1')");
            Ambiente.Executa("insert into Recibos (Cliente,Valor) values ('C001',120)");
            Ambiente.Executa("insert into Recibos (Cliente,Valor) values ('C001',80)");
            Ambiente.Executa("insert into MovCliente (Cliente) values ('C001')");
            Ambiente.Executa("insert into MovCliente (Cliente) values ('D010')");
            // This hours row is the only Movimentos row, so C002 alone is listed when the hours
            // box is ticked.
            Ambiente.Executa("insert into Movimentos (Cliente,Obra,Empregado,Data,Total) values ('C002','O1','E1','2024-01-02',4)");
        }

        static string Letras(Form f)
        {
            List<string> l = new List<string>();
            foreach (ListViewItem i in Ambiente.Campo<ListView>(f, "listViewLetras").Items)
                l.Add(i.Text);
            return string.Join(" ", l);
        }

        static void Letra(Form f, string letra)
        {
            // Every item is set, so only the matching one stays selected when the ItemActivate
            // handler reads the selection.
            foreach (ListViewItem i in Ambiente.Campo<ListView>(f, "listViewLetras").Items)
                i.Selected = i.Text == letra;
            Ambiente.Invoca(f, "listViewLetras_ItemActivate");
        }

        static void Pesquisa(Form f, string texto, bool codigo = false, bool soInicio = false)
        {
            // Both radio buttons are set explicitly, so a search by description after one by code
            // doesn't leave the code button checked.
            Ambiente.Campo<RadioButton>(f, "radioCodigo").Checked = codigo;
            Ambiente.Campo<RadioButton>(f, "radioDescricao").Checked = !codigo;
            Ambiente.Campo<CheckBox>(f, "checkSoInicio").Checked = soInicio;
            Ambiente.Campo<TextBox>(f, "txtPesq").Text = texto;
            Ambiente.Invoca(f, "butPesquisar_Click");
        }

        /// <summary>The codes the grid lists, in its order.</summary>
        static string Lista(Form f)
        {
            C1FlexGrid g = Ambiente.Campo<C1FlexGrid>(f, "gridPesquisa");
            List<string> l = new List<string>();
            // Row 0 is the grid's header, so data starts at row 1. Values are trimmed so padded
            // codes compare with plain ones.
            for (int r = 1; r < g.Rows.Count; r++)
                l.Add(g.GetData(r, "Codigo").ToString().Trim());
            return string.Join(",", l);
        }

        static Dictionary<string, string> Ficha(string codigo)
        {
            Cliente c = new Cliente();
            c.LoadCliente(codigo);
            Dictionary<string, string> d = new Dictionary<string, string>();
            using (Form f = new Form())
            {
                C1FlexGrid g = new C1FlexGrid();
                f.Controls.Add(g);
                // The host form is shown before ShowFicha fills the grid it is given. It is
                // disposed once the captions and values have been copied out.
                f.Show();
                c.ShowFicha(g);
                // Each caption becomes a key. If a caption repeated, the later row's value would
                // replace the earlier one.
                for (int r = 1; r < g.Rows.Count; r++)
                    d[g.GetData(r, "Caption").ToString()] = g.GetData(r, "Value").ToString();
            }
            return d;
        }

        [Fact]
        public void PesquisaPorLetraDevolveOClienteEscolhido()
        {
            Clientes();
            using (formPesquisaClientes f = new formPesquisaClientes())
            {
                f.Show();
                Assert.Equal("C D H", Letras(f));

                Letra(f, "H");
                // Hospital Central sorts before Hotel Atlântico, so row 1 is C003 and row 2 is
                // C002.
                Assert.Equal("C003,C002", Lista(f));
                Ambiente.Campo<C1FlexGrid>(f, "gridPesquisa").Row = 2;
                Ambiente.Invoca(f, "menuSeleccionar_Click");

                Assert.Equal(DialogResult.OK, f.DialogResult);
                Assert.Equal("C002", f.Codigo.Trim());
                Assert.Equal("Hotel Atlântico", f.Descricao.Trim());
                // The form returns Situacao as stored ("0"), not as the sheet words it.
                Assert.Equal("0", f.Situacao);
            }
        }

        [Fact]
        public void FichaMostraOSaldoMenosOsRecibos()
        {
            Clientes();
            // The sheet as a Portuguese device shows it: the receipts' sum must not be read in the
            // culture's number format.
            CultureInfo antes = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-PT");
            try
            {
                Dictionary<string, string> d = Ficha("C001");
                Assert.Equal("C001", d["Código:"]);
                Assert.Equal("Câmara Municipal", d["Descrição:"]);
                Assert.Equal("Activo", d["Situação:"]);
                Assert.Equal("Rua A", d["Morada:"]);
                Assert.Equal("12,50", d["Desc.1:"]);
                // The receipts' 200 is taken from the stored 500, and the amount is written with
                // the pt-PT decimal comma.
                Assert.Equal("300,00€", d["Saldo:"]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = antes;
            }
        }

        [Fact]
        public void FichaSemRecibosMostraOSaldoGuardadoEInactivo()
        {
            Clientes();
            Dictionary<string, string> d = Ficha("C002");
            Assert.Equal("Inactivo", d["Situação:"]);
            // C002 has no receipts, so the stored 100 is shown as is.
            Assert.Equal("100.00€", d["Saldo:"]);
        }

        [Fact]
        public void CodigoInexistenteDeixaAFichaComoEstava()
        {
            Clientes();
            Cliente c = new Cliente();
            // A fresh Cliente loading an unknown code keeps Codigo null.
            c.LoadCliente("X999");
            Assert.Null(c.Codigo);

            c.LoadCliente("C001");
            c.LoadCliente("X999");
            // After C001 (500 - 200 = 300), loading the unknown X999 leaves both the code and the
            // computed balance untouched.
            Assert.Equal("C001 300", c.Codigo + " " + c.Saldo);
        }

        [Fact]
        public void PesquisaPorCodigoOuDescricaoEmQualquerPosicaoOuNoInicio()
        {
            Clientes();
            using (formPesquisaClientes f = new formPesquisaClientes())
            {
                f.Show();
                Pesquisa(f, "00", codigo: true);
                // "00" anywhere in the code matches C001, C003 and C002, listed in description
                // order. D010 has no "00" in it.
                Assert.Equal("C001,C003,C002", Lista(f));
                Pesquisa(f, "00", codigo: true, soInicio: true);
                // With start-only ticked, no code begins with "00", so the grid is empty.
                Assert.Equal("", Lista(f));
                // Lower-case "HOT" still finds Hotel Atlântico, so the description match ignores
                // case.
                Pesquisa(f, "HOT");
                Assert.Equal("C002", Lista(f));
            }
        }

        [Fact]
        public void PesquisaVaziaESeleccaoSemClienteAvisamEFicamAbertas()
        {
            Clientes();
            using (Dialogos d = new Dialogos())
            using (formPesquisaClientes f = new formPesquisaClientes())
            {
                f.Show();
                Pesquisa(f, "");
                Ambiente.Invoca(f, "menuSeleccionar_Click");

                // The empty search warns first. Selecting with no row then warns a second time,
                // and neither warning closes the form.
                Assert.Equal(new[] { "Tem que introduzir digitos no campo de pesquisa!", "Não seleccionou nenhum cliente!" }, d.Mensagens);
                Assert.Equal(DialogResult.None, f.DialogResult);
                Assert.Null(f.Codigo);
            }
        }

        [Fact]
        public void CaixaMostraSoClientesComHorasOuComRecibos()
        {
            Clientes();
            using (formPesquisaClientes f = new formPesquisaClientes())
            {
                // The first form lists by hours; the second, opened with true, lists for receipts.
                f.Show();
                // Ticked over an empty grid (as a click does: Mono's Checked raises no
                // CheckStateChanged), the box searches at once.
                Ambiente.Campo<CheckBox>(f, "checkSoClientesEncomendas").CheckState = CheckState.Checked;
                Assert.Equal("C002", Lista(f));
            }
            using (formPesquisaClientes f = new formPesquisaClientes(true))
            {
                f.Show();
                // For receipts, the letters and the unticked lists come from the clients with
                // account movements.
                Assert.Equal("C D", Letras(f));
                Letra(f, "C");
                Assert.Equal("C001", Lista(f));
                Letra(f, "D");
                Assert.Equal("D010", Lista(f));

                // Ticked over a loaded grid it leaves it; an empty search then lists those with
                // receipts.
                Ambiente.Campo<CheckBox>(f, "checkSoClientesEncomendas").CheckState = CheckState.Checked;
                // D010, which has no receipts, stays in the grid because the tick alone doesn't
                // reload it.
                Assert.Equal("D010", Lista(f));
                Pesquisa(f, "");
                // C001 is the only client with receipts.
                Assert.Equal("C001", Lista(f));
            }
        }
    }
}
