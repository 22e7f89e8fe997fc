using System.IO;
using System.Windows.Forms;
using Xunit;

namespace AllaVo.Tests
{
    public class MenuTestes
    {
        [Fact]
        public void PrimeiroArranquePedeEmpresaEMostraNoPainel()
        {
            Ambiente.ApagaConfig();
            string pasta = Ambiente.NovaPasta();
            using (Dialogos d = new Dialogos())
            using (formMenu menu = new formMenu())
            {
                d.Formulario = f => Ambiente.PreencheConfigura(f, "SRV", "EMPRESA", "01", "", "", pasta);
                menu.Show();

                Assert.True(File.Exists(Path.Combine(MainMod.getApplicationDir(), "AllaVoConfig.sdf")));
                Assert.True(File.Exists(Path.Combine(pasta, "WRM_SRV_EMPRESA.sdf")));
                Assert.StartsWith("SRV EMPRESA\n01 \n", Ambiente.Campo<Label>(menu, "lblInformacao").Text);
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
                    d.Formulario = f => Ambiente.Invoca(f, "menuCancelar_Click");
                    menu.Show();
                    Application.DoEvents();

                    Assert.False(MainMod.existeconfig);
                    Assert.Empty(Directory.GetFiles(MainMod.getApplicationDir(), "WRM_*"));
                    Assert.False(menu.Visible);
                }
            });
        }
    }
}
