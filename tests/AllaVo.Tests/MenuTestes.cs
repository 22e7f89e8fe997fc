/*
 * Drives formMenu through its start-up and menu handlers, with Dialogos intercepting message boxes
 * and child forms. Its Formulario callback fills or cancels each form the menu opens, the
 * DialogResult values given to its constructor are the replies to questions, and Mensagens
 * collects every text shown. Ambiente prepares the config and company databases before each menu
 * is shown, and it reaches private handlers and controls by name. The tests cover the first start,
 * schema rebuilding, an unregistered device, and creating, switching, editing and deleting
 * companies.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AllaVo.Tests
{
    public class MenuTestes
    {
        [Fact]
        public void PrimeiroArranquePedeEmpresaEMostraNoPainel()
        {
            // With no config database, showing the menu opens the company form. The callback fills
            // it with server SRV, database EMPRESA, seller 01 and the new folder.
            Ambiente.ApagaConfig();
            string pasta = Ambiente.NovaPasta();
            using (Dialogos d = new Dialogos())
            using (formMenu menu = new formMenu())
            {
                d.Formulario = f => Ambiente.PreencheConfigura(f, "SRV", "EMPRESA", "01", "", "", pasta);
                menu.Show();

                // After that first start, two files must exist: the config file in the application
                // folder, and the company file named WRM_ plus server and database in the chosen
                // folder.
                Assert.True(File.Exists(Path.Combine(MainMod.getApplicationDir(), "AllaVoConfig.sdf")));
                Assert.True(File.Exists(Path.Combine(pasta, "WRM_SRV_EMPRESA.sdf")));
                string[] info = Ambiente.Campo<Label>(menu, "lblInformacao").Text.Split('\n');
                // The panel's first line joins server and database, and its second line starts
                // with the seller followed by a space. Its last line must parse as a positive
                // number.
                Assert.Equal(new[] { "SRV EMPRESA", "01 " }, info.Take(2));
                Assert.True(int.Parse(info.Last()) > 0);
                Assert.Empty(d.Mensagens);
            }
        }

        [Fact]
        public void CancelarNoPrimeiroArranqueNaoGravaNadaEFecha()
        {
            Ambiente.ApagaConfig();
            Ambiente.NumaThread(() =>
            {
                using (Dialogos d = new Dialogos())
                using (formMenu menu = new formMenu())
                {
                    // The callback cancels the company form instead of filling it. Nothing may
                    // then be saved: no config flag, no WRM_ file, and the menu must be hidden.
                    d.Formulario = f => Ambiente.Invoca(f, "menuCancelar_Click");
                    menu.Show();
                    // DoEvents handles the queued window messages, so the menu has finished
                    // closing before Visible is read.
                    Application.DoEvents();

                    Assert.False(MainMod.existeconfig);
                    Assert.Empty(Directory.GetFiles(MainMod.getApplicationDir(), "WRM_*"));
                    Assert.False(menu.Visible);
                }
            });
        }

        [Fact]
        public void EsquemaRefeitoSoComExecutavelMaisNovoQueABase()
        {
            Ambiente.NovaEmpresa();
            using (formMenu menu = new formMenu())
                menu.Show();
            // After the first show the schema exists. Dropping Observacoes and showing the menu
            // again leaves the table missing while the stored DBDate is not older than the
            // executable.
            Ambiente.Executa("drop table Observacoes");
            using (formMenu menu = new formMenu())
                menu.Show();
            Assert.ThrowsAny<Exception>(() => Ambiente.Escalar("select count(*) from Observacoes"));

            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDBConfig()))
            {
                conn.Open();
                // An old DBDate makes the next show rebuild the schema. This recreates the table
                // empty and stores the executable's creation time as the new DBDate.
                new SqlCeCommand("update Configura set DBDate='2000-01-01'", conn).ExecuteNonQuery();
            }
            using (formMenu menu = new formMenu())
                menu.Show();
            Assert.Equal(0, Ambiente.Escalar("select count(*) from Observacoes"));
            Assert.Equal(File.GetCreationTime(Path.Combine(MainMod.getApplicationDir(), "AllaVo.exe")), MainMod.DBDate);
        }

        [Fact]
        public void EquipamentoNaoRegistadoNaoAbreOsTrabalhos()
        {
            Ambiente.NovaEmpresa();
            // A fresh company is not registered, so CheckAE(true) returns false.
            Assert.False(MainMod.CheckAE(true));
            using (Dialogos d = new Dialogos())
            using (formMenu menu = new formMenu())
            {
                List<Form> abertos = new List<Form>();
                // Every form the menu tries to open is added to abertos, which must stay empty.
                d.Formulario = abertos.Add;
                menu.Show();
                foreach (string botao in new[] { "butImportar_Click", "butExportar_Click", "butObras_Click", "butRecolhaInventario_Click", "butTransArmazens_Click" })
                    Ambiente.Invoca(menu, botao);

                // Each of the five buttons must show the unregistered message exactly once.
                Assert.Equal(5, d.Mensagens.Count(m => m == "Este equipamento não está registado!\nEfectue o registo para que possa trabalhar normalmente!"));
                Assert.Empty(abertos);
            }
        }

        static string Painel(formMenu menu)
        {
            return Ambiente.Campo<Label>(menu, "lblInformacao").Text;
        }

        static List<MenuItem> Empresas(formMenu menu)
        {
            Ambiente.Invoca(menu, "menuOpcoes_Popup");
            // The Popup handler rebuilds the Opcoes menu. Company entries are told apart from the
            // other items by a leading digit, as in 1.SRV DOIS.
            return Ambiente.Campo<MenuItem>(menu, "menuOpcoes").MenuItems.Cast<MenuItem>().Where(m => char.IsDigit(m.Text[0])).ToList();
        }

        [Fact]
        public void CriarEditarEMudarDeEmpresa()
        {
            string pasta = Ambiente.NovaEmpresa("SRV", "UM", "01");
            using (Dialogos d = new Dialogos())
            using (formMenu menu = new formMenu())
            {
                menu.Show();
                // The form opened by Criar empresa is filled with a second database, DOIS, in the
                // same folder.
                d.Formulario = f => Ambiente.PreencheConfigura(f, "SRV", "DOIS", "02", "", "", pasta);
                Ambiente.Invoca(menu, "menuCriarEmpresa_Click");
                Assert.StartsWith("SRV DOIS\n02 ", Painel(menu));
                Assert.True(File.Exists(Path.Combine(pasta, "WRM_SRV_DOIS.sdf")));

                List<MenuItem> itens = Empresas(menu);
                // Entries are numbered in name order, DOIS before UM, and the company in use is
                // checked.
                Assert.Equal(new[] { "1.SRV DOIS", "2.SRV UM" }, itens.Select(m => m.Text));
                Assert.True(itens[0].Checked);

                // Clicking the second entry through m_Click switches the menu to UM.
                Ambiente.Invoca(menu, "m_Click", itens[1], EventArgs.Empty);
                Assert.StartsWith("SRV UM\n01 ", Painel(menu));

                // Editing the current company sets seller 07 and saves. The panel and
                // MainMod.Vendedor follow the change, and no third company appears.
                d.Formulario = f =>
                {
                    Ambiente.Campo<TextBox>(f, "txtVendedor").Text = "07";
                    Ambiente.Invoca(f, "menuGravar_Click");
                };
                Ambiente.Invoca(menu, "butConfigura_Click");
                Assert.StartsWith("SRV UM\n07 ", Painel(menu));
                Assert.Equal("07", MainMod.Vendedor);
                Assert.Equal(2, Empresas(menu).Count);
                Assert.Empty(d.Mensagens);
            }
        }

        [Fact]
        public void EliminarEmpresaApagaOFicheiroSoComDuplaConfirmacao()
        {
            string pasta = Ambiente.NovaEmpresa("SRV", "UM", "01");
            Ambiente.CriaEmpresa("SRV", "DOIS", "02", "", "", pasta);
            using (formMenu menu = new formMenu())
            {
                menu.Show();
                // Answering Yes then No removes the company in use, DOIS here, from the list but
                // keeps its file, and UM takes over.
                using (Dialogos d = new Dialogos(DialogResult.Yes, DialogResult.No))
                {
                    Ambiente.Invoca(menu, "menuEliminarEmpresa_Click");
                    Console.WriteLine("MSG: " + string.Join(" | ", d.Mensagens));
                }
                Assert.True(File.Exists(Path.Combine(pasta, "WRM_SRV_DOIS.sdf")));
                Assert.Equal(new[] { "1.SRV UM" }, Empresas(menu).Select(m => m.Text));
                Assert.StartsWith("SRV UM\n01 ", Painel(menu));

                // With the answers Yes, Yes, OK and Yes, the remaining UM is removed together with
                // its file. With no company left the company form opens; it is filled as TRES,
                // which becomes the only entry.
                using (Dialogos d = new Dialogos(DialogResult.Yes, DialogResult.Yes, DialogResult.OK, DialogResult.Yes))
                {
                    d.Formulario = f => Ambiente.PreencheConfigura(f, "SRV", "TRES", "03", "", "", pasta);
                    Ambiente.Invoca(menu, "menuEliminarEmpresa_Click");
                    Assert.Equal(4, d.Mensagens.Count);
                }
                Assert.False(File.Exists(Path.Combine(pasta, "WRM_SRV_UM.sdf")));
                Assert.Equal(new[] { "1.SRV TRES" }, Empresas(menu).Select(m => m.Text));
                Assert.StartsWith("SRV TRES\n03 ", Painel(menu));
            }
        }
    }
}
