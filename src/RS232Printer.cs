/*
 * Composes a printout in memory as a list of space-filled lines of fixed width, then sends it over
 * a serial port. Init must set the width before any write, because every write cuts its line back
 * to that width and CheckLinha creates blank lines of it. L, R and C place text left,
 * right-aligned or centred, and M wraps text over several lines. Writes insert rather than
 * overwrite, pushing later text to the right until the cut. SendToPrinter strips accents, sends
 * each line with a carriage return and empties the buffer.
 */
namespace AllaVo
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using System.IO.Ports;
    
    public class RS232Printer
    {
        /// <summary>
        /// Lines of the page, indexed by printer line; each is kept exactly m_totalcolunas
        /// characters long.
        /// </summary>
        List<string> m_lista;

        private int m_totalcolunas;

        public RS232Printer()
        {
            m_lista = new List<string>();
        }

        public void Init(int Total_Colunas)
        {
            m_totalcolunas = Total_Colunas;
        
        }

        public void L( int linha, int coluna,  string texto)
        {
            CheckLinha(linha);

            string innerlist;
            // Example with width 10: inserting AB at column 2 of a blank line gives two spaces,
            // AB, then eight spaces, which is cut back to ten characters. coluna must not exceed
            // the width or Insert throws.
            innerlist = m_lista[linha].Insert(coluna, texto);
            innerlist = innerlist.Substring(0, m_totalcolunas);
            m_lista[linha] = innerlist;
        }

        public void R(int linha, int coluna, string texto)
        {
            CheckLinha(linha);

            // The text ends just before coluna: it is inserted at coluna minus its length, and
            // text longer than coluna keeps only its last coluna characters. Example: 123.45 with
            // coluna 10 starts at column 4.
            string texto2 = texto.Trim();

            int lg = texto2.Length;

            if (lg > coluna)
            {
                texto2 = texto2.Substring(lg - coluna, coluna);
                lg = texto2.Length;
            }


            string innerlist;
            innerlist = m_lista[linha].Insert(coluna - lg, texto2);
            innerlist = innerlist.Substring(0, m_totalcolunas);
            m_lista[linha] = innerlist;
        }

        public void C(int linha, int col1, int col2, string texto)
        {
            CheckLinha(linha);

            string texto2 = texto.Trim();

            int textlength = texto2.Length;

            // Centres between col1 and col2 using integer halves. With col1 0, col2 40 and the
            // text TOTAL, the text starts at 0 + 20 - 2 = 18.
            int colslarge = (col2 - col1) / 2;

            int textlarge = textlength / 2;

            string innerlist;
            innerlist = m_lista[linha].Insert(col1 + colslarge - textlarge, texto2);
            innerlist = innerlist.Substring(0, m_totalcolunas);
            m_lista[linha] = innerlist;
        }



        /// <summary>
        /// Escreve texto no papel com quebra de linha
        /// </summary>
        /// <param name="linha">Linha de inicio</param>
        /// <param name="coluna">Coluna do Inicio</param>
        /// <param name="texto">texto a escrever</param>
        /// <param name="largura"> Largura de texto onde quebra as linhas</param>
        /// <returns>Linha onde parou de escrever</returns>

        public int M( int linha, int coluna,  string texto, int largura)
        {
            // The return value is linha unchanged when the text fits. When the text wraps, it is
            // the line after the last one written.
            int result_linha = linha;


            int textolength = texto.Length;

            if (textolength <= largura)
            {
                CheckLinha(result_linha);

                string innerlist;
                innerlist = m_lista[result_linha].Insert(coluna, texto);
                innerlist = innerlist.Substring(0, m_totalcolunas);
                m_lista[result_linha] = innerlist;
            }
            else
            {
                char[] delimiter = { ' ' };
                string[] words = texto.Split(delimiter);

                StringBuilder sb = new StringBuilder();

                foreach (string word in words)
                {
                    string palavra = word;
                    
                    // Words are packed greedily, each followed by a space. When the pending line
                    // plus the next word exceeds largura, the line is written and a new one is
                    // begun.
                    if (palavra.Length <= largura)
                    {
                        if ((sb.Length + word.Length) > largura)
                        {
                            CheckLinha(result_linha);

                            string innerlist;
                            innerlist = m_lista[result_linha].Insert(coluna, sb.ToString());
                            innerlist = innerlist.Substring(0, m_totalcolunas);
                            m_lista[result_linha ] = innerlist;

                            result_linha += 1;
                            sb = new StringBuilder();
                        }
                        sb.Append(word);
                        sb.Append(" ");
                    }
                }

                // Flushes the last partial line and counts it in the returned line number.
                if (sb.Length > 0)
                {
                    CheckLinha(result_linha);

                    string innerlist;
                    innerlist = m_lista[result_linha].Insert(coluna, sb.ToString());
                    innerlist = innerlist.Substring(0, m_totalcolunas); ;
                    m_lista[result_linha] = innerlist;
                    result_linha += 1;
                    sb = new StringBuilder();
                }
            }


            return result_linha;
        }

        private void CheckLinha(int linha)
        {
            // Appends blank full-width lines until index linha exists, so lines may be written in
            // any order and any gaps print as blank lines.
            if ((m_lista.Count - 1) < linha)
            {
                while ((m_lista.Count - 1) < linha)
                {
                    m_lista.Add(new String(' ', m_totalcolunas));
                }
            }

        }


        public void SendToPrinter(SerialPort m_port)
        {
            String texto;

            for (int i = 0; i < m_lista.Count; i++)
            {
                texto = TiraAcentos(m_lista[i]);
                m_port.Write(texto);
                // Each line is ended by a carriage return only; the width stays set for the next
                // page.
                m_port.Write("\r");
            }

            m_lista.Clear(); //limpa o texto, para que se possa imprimir outro qualquer
        }

        /// <summary>
        /// Maps accented Portuguese letters to their plain forms, the ordinal marks to '.', and the
        /// euro sign to E before sending.
        /// </summary>
        private string TiraAcentos(string conteudo)
        {
            string dados = "";
            dados = conteudo.Replace('Ã', 'A');
            dados = dados.Replace('ã', 'a');
            dados = dados.Replace('Ç', 'C');
            dados = dados.Replace('ç', 'c');
            dados = dados.Replace('Á', 'A');
            dados = dados.Replace('á', 'a');
            dados = dados.Replace('À', 'A');
            dados = dados.Replace('à', 'a');
            dados = dados.Replace('Â', 'A');
            dados = dados.Replace('â', 'a');
            dados = dados.Replace('È', 'E');
            dados = dados.Replace('è', 'e');
            dados = dados.Replace('ê', 'e');
            dados = dados.Replace('Ê', 'E');
            dados = dados.Replace('É', 'E');
            dados = dados.Replace('é', 'e');
            dados = dados.Replace('Ì', 'I');
            dados = dados.Replace('ì', 'i');
            dados = dados.Replace('Í', 'I');
            dados = dados.Replace('í', 'i');
            dados = dados.Replace('Ù', 'U');
            dados = dados.Replace('ù', 'u');
            dados = dados.Replace('Ú', 'U');
            dados = dados.Replace('ú', 'u');
            dados = dados.Replace('Ó', 'O');
            dados = dados.Replace('ó', 'o');
            dados = dados.Replace('Õ', 'O');
            dados = dados.Replace('õ', 'o');
            dados = dados.Replace('Ô', 'O');
            dados = dados.Replace('ô', 'o');
            dados = dados.Replace('Ò', 'O');
            dados = dados.Replace('ò', 'o');
            dados = dados.Replace('º', '.');
            dados = dados.Replace('ª', '.');
            dados = dados.Replace('€', 'E');
            return dados;
        }

    }

}
