// Test helpers: a fresh config database and company for each test (made through formConfigura, as
// the program makes them), reflection on the forms' private handlers and controls, and answers to
// the program's modal dialogs while a handler runs.
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AllaVo.Tests
{
    static class Ambiente
    {
        /// <summary>
        /// Deletes the config database next to AllaVo.exe and makes a new one with one company
        /// whose data folder is a new temporary folder; returns that folder.
        /// </summary>
        public static string NovaEmpresa(string servidor = "SRV", string baseDados = "EMPRESA", string vendedor = "01", string ecn = "", string porta = "")
        {
            ApagaConfig();
            MainMod.ActualizaDBConfig();
            string pasta = NovaPasta();
            CriaEmpresa(servidor, baseDados, vendedor, ecn, porta, pasta);
            MainMod.LoadConfiguraEmpresa();
            return pasta;
        }

        public static void ApagaConfig()
        {
            foreach (string f in Directory.GetFiles(MainMod.getApplicationDir(), "AllaVoConfig.sdf*"))
                File.Delete(f);
        }

        public static string NovaPasta()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "allavo-testes", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        /// <summary>Fills formConfigura("N") and saves it with its own Gravar.</summary>
        public static void CriaEmpresa(string servidor, string baseDados, string vendedor, string ecn, string porta, string pasta)
        {
            using (formConfigura f = new formConfigura("N"))
                PreencheConfigura(f, servidor, baseDados, vendedor, ecn, porta, pasta);
        }

        public static void PreencheConfigura(Form f, string servidor, string baseDados, string vendedor, string ecn, string porta, string pasta)
        {
            Campo<TextBox>(f, "txtSQLServer").Text = servidor;
            Campo<TextBox>(f, "txtSQLLogin").Text = "sa";
            Campo<TextBox>(f, "txtSQLPassword").Text = "x";
            Campo<TextBox>(f, "txtSQLDatabase").Text = baseDados;
            Campo<TextBox>(f, "txtPathDB").Text = pasta;
            Campo<TextBox>(f, "txtVendedor").Text = vendedor;
            Campo<TextBox>(f, "txtCodigoECNVendedor").Text = ecn;
            Campo<TextBox>(f, "txtImprimeComPort").Text = porta;
            Invoca(f, "menuGravar_Click");
        }

        /// <summary>
        /// Runs a test body on a thread of its own, for bodies that end the program's message loop
        /// (Application.Exit ends the loops of the thread that calls it).
        /// </summary>
        public static void NumaThread(Action corpo)
        {
            Exception erro = null;
            Thread t = new Thread(() => { try { corpo(); } catch (Exception e) { erro = e; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            // Mono may leave the body's quit message in this thread's queue, where it would end
            // the next modal dialog at once; it is taken off here.
            Application.DoEvents();
            if (erro != null)
                throw new Exception(erro.Message, erro);
        }

        public static T Campo<T>(object alvo, string nome)
        {
            return (T)alvo.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(alvo);
        }

        /// <summary>Calls a private method; an event handler gets (null, EventArgs.Empty).</summary>
        public static object Invoca(object alvo, string metodo, params object[] args)
        {
            Type t = alvo as Type ?? alvo.GetType();
            MethodInfo m = t.GetMethod(metodo, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            if (args.Length == 0 && m.GetParameters().Length == 2)
                args = new object[] { null, EventArgs.Empty };
            try
            {
                return m.Invoke(alvo is Type ? null : alvo, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Runs SQL with @p0, @p1... on the company database.</summary>
        public static void Executa(string sql, params object[] valores)
        {
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB()))
            {
                conn.Open();
                Comando(conn, sql, valores).ExecuteNonQuery();
            }
        }

        public static object Escalar(string sql, params object[] valores)
        {
            using (SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB()))
            {
                conn.Open();
                return Comando(conn, sql, valores).ExecuteScalar();
            }
        }

        static SqlCeCommand Comando(SqlCeConnection conn, string sql, object[] valores)
        {
            SqlCeCommand cmd = new SqlCeCommand(sql, conn);
            for (int i = 0; i < valores.Length; i++)
                cmd.Parameters.Add(new SqlCeParameter("@p" + i, valores[i]));
            return cmd;
        }
    }

    /// <summary>
    /// A stand-in server of stubs/ (built beside the tests) run with mono on a free port of
    /// 127.0.0.1, ready once it has printed its first line; stopped on Dispose.
    /// </summary>
    sealed class Servico : IDisposable
    {
        public readonly int Porta;
        readonly Process processo;

        public Servico(string exe, params string[] args)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(MainMod.getApplicationDir(), exe) + "\" " + Porta + " \"" + string.Join("\" \"", args) + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            processo = Process.Start(psi);
            if (processo.StandardOutput.ReadLine() == null)
                throw new InvalidOperationException(exe + " did not start");
            processo.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        }

        public void Dispose()
        {
            if (!processo.HasExited)
                processo.Kill();
            processo.WaitForExit();
            processo.Dispose();
        }
    }

    /// <summary>
    /// While it lives, answers each message box with the next answer in line (OK once none is
    /// left) and keeps its text; any other modal form is handed to Formulario.
    /// </summary>
    sealed class Dialogos : IDisposable
    {
        public readonly List<string> Mensagens = new List<string>();
        public Action<Form> Formulario;
        readonly Queue<DialogResult> respostas;
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        readonly Dictionary<Form, DialogResult> vistos = new Dictionary<Form, DialogResult>();

        public Dialogos(params DialogResult[] respostas)
        {
            this.respostas = new Queue<DialogResult>(respostas);
            timer.Interval = 50;
            timer.Tick += Responde;
            timer.Start();
        }

        /// <summary>
        /// A message box is answered again at each tick until it closes: Mono may clear an answer
        /// given while the box is still being shown.
        /// </summary>
        void Responde(object sender, EventArgs e)
        {
            List<Form> abertos = new List<Form>();
            foreach (Form f in Application.OpenForms)
                abertos.Add(f);
            foreach (Form f in abertos)
            {
                if (!f.Modal || !f.Visible)
                    continue;
                FieldInfo texto = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (texto != null)
                {
                    if (!vistos.ContainsKey(f))
                    {
                        Mensagens.Add((string)texto.GetValue(f));
                        vistos[f] = respostas.Count > 0 ? respostas.Dequeue() : DialogResult.OK;
                    }
                    f.DialogResult = vistos[f];
                }
                else if (!vistos.ContainsKey(f))
                {
                    vistos[f] = DialogResult.None;
                    // Handed on after this tick: Mono's timer doesn't tick inside its own tick, so a
                    // message box that the form opens would wait for an answer forever.
                    if (Formulario != null)
                        f.BeginInvoke(Formulario, f);
                }
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
