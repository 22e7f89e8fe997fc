// Stand-in for the ECN web service: a small HTTP server on 127.0.0.1 that answers the SOAP 1.1
// calls of AllaVo.pt.jalridor.ws.ECNService and serves the PDA table files under /temp/.
// The program reaches it as a proxy (http_proxy=http://127.0.0.1:<porta>), so requests carry the
// service's own absolute URL.
//
//   mono ECN.exe <porta> <pasta-dados> [<pasta-trabalho>]
//
// <pasta-dados> holds the files ready for the handheld, one per seller and supplier, named
// <CodigoECNVendedor>_<Fornecedor_CodigoECN>.txt (codes without trailing spaces).
// <pasta-trabalho> (default: <pasta-dados>) gets temp/ (copies handed out by TabelasPDAObras)
// and upload/ (files received by MovimentoObras).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace ECN
{
    class Program
    {
        const string NS = "http://ws.ecn-servidor.example/";
        const string NSSoap = "http://schemas.xmlsoap.org/soap/envelope/";

        static string pastaDados;
        static string pastaTemp;
        static string pastaUpload;

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("uso: ECN.exe <porta> <pasta-dados> [<pasta-trabalho>]");
                return 1;
            }
            int porta = int.Parse(args[0], CultureInfo.InvariantCulture);
            pastaDados = Path.GetFullPath(args[1]);
            string trabalho = Path.GetFullPath(args.Length > 2 ? args[2] : args[1]);
            pastaTemp = Path.Combine(trabalho, "temp");
            pastaUpload = Path.Combine(trabalho, "upload");
            Directory.CreateDirectory(pastaTemp);
            Directory.CreateDirectory(pastaUpload);

            TcpListener escuta = new TcpListener(IPAddress.Loopback, porta);
            escuta.Start();
            Console.WriteLine("ECN stand-in listening on http://127.0.0.1:{0}/ (dados: {1}, trabalho: {2})", porta, pastaDados, trabalho);
            while (true)
            {
                TcpClient cliente = escuta.AcceptTcpClient();
                Thread t = new Thread(Atende);
                t.IsBackground = true;
                t.Start(cliente);
            }
        }

        // One request per connection; the answer says Connection: close, and Proxy-Connection: close,
        // the one that Mono's client reads when it goes through a proxy.
        static void Atende(object o)
        {
            using (TcpClient cliente = (TcpClient)o)
            {
                try
                {
                    NetworkStream rede = cliente.GetStream();
                    Stream entrada = new BufferedStream(rede);
                    string linha = LeLinha(entrada);
                    if (string.IsNullOrEmpty(linha))
                        return;
                    string[] partes = linha.Split(' ');
                    if (partes.Length < 3)
                    {
                        Responde(rede, 400, "Bad Request", "text/plain", Encoding.ASCII.GetBytes("pedido invalido"));
                        return;
                    }
                    Dictionary<string, string> cabecalhos = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    while ((linha = LeLinha(entrada)) != null && linha.Length > 0)
                    {
                        int i = linha.IndexOf(':');
                        if (i > 0)
                            cabecalhos[linha.Substring(0, i).Trim()] = linha.Substring(i + 1).Trim();
                    }
                    string valor;
                    if (cabecalhos.TryGetValue("Expect", out valor) && valor.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    {
                        byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                        rede.Write(cont, 0, cont.Length);
                    }
                    byte[] corpo = LeCorpo(entrada, cabecalhos);

                    // Through a proxy the request line holds the absolute URL.
                    string caminho = partes[1];
                    if (caminho.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                        caminho = new Uri(caminho).AbsolutePath;
                    int q = caminho.IndexOf('?');
                    if (q >= 0)
                        caminho = caminho.Substring(0, q);

                    if (partes[0] == "GET" && caminho.StartsWith("/temp/", StringComparison.Ordinal))
                        EnviaTemp(rede, Uri.UnescapeDataString(caminho.Substring(6)));
                    else if (partes[0] == "POST")
                        AtendeSoap(rede, corpo);
                    else
                        Responde(rede, 404, "Not Found", "text/plain", Encoding.ASCII.GetBytes("nao existe"));

                    // Closed gently, so that bytes the client sent after the request don't reset the
                    // connection before it has read the answer.
                    cliente.Client.Shutdown(SocketShutdown.Send);
                    cliente.ReceiveTimeout = 2000;
                    while (rede.Read(new byte[512], 0, 512) > 0)
                    {
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("ECN: {0}", ex.Message);
                }
            }
        }

        static string LeLinha(Stream s)
        {
            MemoryStream b = new MemoryStream();
            int c;
            while ((c = s.ReadByte()) >= 0 && c != '\n')
                b.WriteByte((byte)c);
            if (c < 0 && b.Length == 0)
                return null;
            return Encoding.ASCII.GetString(b.ToArray()).TrimEnd('\r');
        }

        static byte[] LeCorpo(Stream s, Dictionary<string, string> cabecalhos)
        {
            MemoryStream corpo = new MemoryStream();
            string valor;
            if (cabecalhos.TryGetValue("Transfer-Encoding", out valor) && valor.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                while (true)
                {
                    string tamanho = LeLinha(s).Split(';')[0].Trim();
                    int n = int.Parse(tamanho, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    if (n == 0)
                    {
                        while (!string.IsNullOrEmpty(LeLinha(s))) { }
                        break;
                    }
                    Copia(s, corpo, n);
                    LeLinha(s);
                }
            }
            else if (cabecalhos.TryGetValue("Content-Length", out valor))
            {
                Copia(s, corpo, long.Parse(valor, CultureInfo.InvariantCulture));
            }
            return corpo.ToArray();
        }

        static void Copia(Stream s, Stream destino, long n)
        {
            byte[] buf = new byte[8192];
            while (n > 0)
            {
                int lidos = s.Read(buf, 0, (int)Math.Min(buf.Length, n));
                if (lidos <= 0)
                    throw new IOException("ligacao fechada a meio do pedido");
                destino.Write(buf, 0, lidos);
                n -= lidos;
            }
        }

        static void Responde(Stream s, int estado, string texto, string tipo, byte[] corpo)
        {
            string cab = string.Format(CultureInfo.InvariantCulture,
                "HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n",
                estado, texto, tipo, corpo.Length);
            byte[] b = Encoding.ASCII.GetBytes(cab);
            s.Write(b, 0, b.Length);
            s.Write(corpo, 0, corpo.Length);
            s.Flush();
        }

        static void EnviaTemp(Stream s, string nome)
        {
            string ficheiro = NomeValido(nome) ? Path.Combine(pastaTemp, nome) : null;
            if (ficheiro == null || !File.Exists(ficheiro))
            {
                Responde(s, 404, "Not Found", "text/plain", Encoding.ASCII.GetBytes("nao existe"));
                return;
            }
            Responde(s, 200, "OK", "text/plain", File.ReadAllBytes(ficheiro));
        }

        // A SOAP 1.1 document/literal wrapped call: the body's element names the operation and
        // its children are the parameters.
        static void AtendeSoap(Stream s, byte[] corpo)
        {
            string operacao = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(new MemoryStream(corpo));
                XmlNamespaceManager nsm = new XmlNamespaceManager(doc.NameTable);
                nsm.AddNamespace("soap", NSSoap);
                XmlElement pedido = null;
                XmlNode body = doc.SelectSingleNode("/soap:Envelope/soap:Body", nsm);
                if (body != null)
                    foreach (XmlNode n in body.ChildNodes)
                        if (n is XmlElement) { pedido = (XmlElement)n; break; }
                if (pedido == null || pedido.NamespaceURI != NS)
                    throw new ArgumentException("pedido SOAP sem operacao conhecida");
                operacao = pedido.LocalName;

                string resultado;
                switch (operacao)
                {
                    case "verinternet":
                        resultado = "1";
                        break;
                    case "TabelasPDACheckObras":
                        {
                            FileInfo f = FicheiroPronto(Parametro(pedido, "codigoECNVendedor"), Parametro(pedido, "fornecedorCodigoECN"));
                            if (f.Exists)
                            {
                                DateTime t = f.LastWriteTime;
                                t = new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Local);
                                resultado = XmlConvert.ToString(t, XmlDateTimeSerializationMode.Local);
                            }
                            else
                                resultado = "0001-01-01T00:00:00";
                        }
                        break;
                    case "TabelasPDAObras":
                        {
                            FileInfo f = FicheiroPronto(Parametro(pedido, "codigoECNVendedor"), Parametro(pedido, "fornecedorCodigoECN"));
                            resultado = "";
                            if (f.Exists)
                            {
                                string nome = "PDA" + Guid.NewGuid().ToString("N") + ".txt";
                                File.Copy(f.FullName, Path.Combine(pastaTemp, nome));
                                resultado = nome;
                            }
                        }
                        break;
                    case "ETabelasPDA":
                        {
                            string nome = Parametro(pedido, "ficheiro");
                            if (!NomeValido(nome))
                                throw new ArgumentException("nome de ficheiro invalido");
                            File.Delete(Path.Combine(pastaTemp, nome));
                            resultado = null;
                        }
                        break;
                    case "MovimentoObras":
                        {
                            string nome = Parametro(pedido, "ficheiro");
                            if (!NomeValido(nome))
                                throw new ArgumentException("nome de ficheiro invalido");
                            if (File.Exists(Path.Combine(pastaUpload, nome)))
                                throw new IOException("o ficheiro " + nome + " ja foi recebido");
                            byte[] conteudo = Convert.FromBase64String(Parametro(pedido, "conteudo"));
                            using (FileStream fs = new FileStream(Path.Combine(pastaUpload, nome), FileMode.CreateNew))
                                fs.Write(conteudo, 0, conteudo.Length);
                            resultado = conteudo.Length.ToString(CultureInfo.InvariantCulture);
                        }
                        break;
                    default:
                        throw new ArgumentException("operacao desconhecida: " + operacao);
                }

                StringBuilder sb = new StringBuilder();
                sb.Append("<").Append(operacao).Append("Response xmlns=\"").Append(NS).Append("\">");
                if (resultado != null)
                    sb.Append("<").Append(operacao).Append("Result>").Append(SecurityElement.Escape(resultado))
                      .Append("</").Append(operacao).Append("Result>");
                sb.Append("</").Append(operacao).Append("Response>");
                Responde(s, 200, "OK", "text/xml; charset=utf-8", Envelope(sb.ToString()));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("ECN {0}: {1}", operacao, ex.Message);
                string falta = "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>"
                    + SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault>";
                Responde(s, 500, "Internal Server Error", "text/xml; charset=utf-8", Envelope(falta));
            }
        }

        static byte[] Envelope(string conteudo)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<soap:Envelope xmlns:soap=\"" + NSSoap + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">"
                + "<soap:Body>" + conteudo + "</soap:Body></soap:Envelope>";
            return new UTF8Encoding(false).GetBytes(xml);
        }

        static string Parametro(XmlElement pedido, string nome)
        {
            foreach (XmlNode n in pedido.ChildNodes)
                if (n is XmlElement && n.LocalName == nome)
                    return n.InnerText;
            throw new ArgumentException("falta o parametro " + nome);
        }

        // The codes arrive padded to their nchar width (the supplier code keeps its spaces), so
        // trailing spaces are left out of the file name.
        static FileInfo FicheiroPronto(string codigoECNVendedor, string fornecedorCodigoECN)
        {
            string nome = codigoECNVendedor.Trim() + "_" + fornecedorCodigoECN.Trim() + ".txt";
            if (!NomeValido(nome) || codigoECNVendedor.Trim().Length == 0 || fornecedorCodigoECN.Trim().Length == 0)
                throw new ArgumentException("codigo de vendedor ou fornecedor invalido");
            return new FileInfo(Path.Combine(pastaDados, nome));
        }

        static bool NomeValido(string nome)
        {
            return !string.IsNullOrEmpty(nome) && nome != "." && nome != ".."
                && nome.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && nome.IndexOf('/') < 0 && nome.IndexOf('\\') < 0;
        }
    }
}
