/*
 * Shared helpers that parse semicolon-separated value:text lists into struct_Lista pairs or a
 * ListDictionary, spell a money amount out in Portuguese words, and round with exact halves sent
 * upward. The list parsers silently skip malformed entries. extenso works on a fixed 12-character
 * text image of the amount and appends words digit by digit. ArredondaVal is used by the Valor
 * entry box for every committed value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;




namespace AllaVo
{
    /// <summary>
    /// A value/text pair as produced by ListaToList; Value holds the part before the colon as a
    /// string.
    /// </summary>
    public struct struct_Lista
    {
        private object objValue;


        public object Value
        {
            set { objValue = value; }
            get { return (objValue); }
        }

        private string stexto;

        public string Texto
        {
            set { stexto = value; }
            get { return stexto; }

        }


    } 


    public static class Funcoes
    {
       
        //--------------------------------------- Staticas--------------------------------------------------

        #region Válidação - Dados

        public static List<struct_Lista> ListaToList(string Lista)
        {
            // Example: 1:Activo;2:Inactivo yields two pairs. An entry without a colon throws on
            // cA1[1] and is dropped by the empty catch, and text after a second colon is ignored.
            // A trailing semicolon gives an empty entry, which is dropped too.
            List<struct_Lista> l1 = new List<struct_Lista>();

            string sC = Lista;
            struct_Lista st1;
            string[] cA1;
            int nA;

            string[] cA;

            cA = sC.Split(';');
            for (nA = 0; nA <= cA.GetLength(0) - 1; nA++)
            {
                if (cA.Length > 0)
                {
                    try
                    {
                        cA1 = cA[nA].Split(':');
                        st1 = new struct_Lista();
                        st1.Value = cA1[0];
                        st1.Texto = cA1[1];

                        l1.Add(st1);
                    }

                    catch
                    {
                    }

                }
            }


            return l1;
        }

    
        /// <summary>
        /// Same parsing, but into a ListDictionary keyed by the text before the colon. A repeated
        /// key makes Add throw, which the catch swallows, so the first occurrence wins.
        /// </summary>
        public static ListDictionary ListaToListDictionary(string Lista)
        {
            ListDictionary l1 = new ListDictionary();
            
            string sC = Lista;
            
            string[] cA;
            int nA;

            string[] cA1;

            cA = sC.Split(';');
            for (nA = 0; nA <= cA.GetLength(0) - 1; nA++)
            {
                if (cA.Length > 0)
                {
                    try
                    {
                        cA1 = cA[nA].Split(':');
                        l1.Add(cA1[0], cA1[1]);
                  }

                    catch
                    {
                    }
                }
            }

            return l1;
        }


        /// <summary>
        /// Spells an amount out in Portuguese, with currency words chosen by Cambio (DOLARES, EUROS
        /// or ESCUDOS). Unit words take the gender given by Sexo: M means masculine and anything
        /// else feminine. An empty Cambio returns an empty string, and any other unknown Cambio
        /// still spells the number but adds no currency words.
        /// </summary>
        public static string extenso(double Var0, string Cambio, string Sexo)
        {
            string Funcao = "";

            string[] Und;
            string[] Dez;
            string[] Cen;
            string[] Onze;

            System.Text.StringBuilder s1;
            System.Text.StringBuilder s2;
            System.Text.StringBuilder n;

            int Flag = 0;
            string Var1 = "";
            int DecOcorrencia = 0;
            string Centavo = "";

            string TxDigit = "";
            string Cent = "";
            string Cents = "";

            string Dolar = "";
            string Dolars = "";
            string Zero = "";


            s1 = new StringBuilder();
            s1.Append("");
            s2 = new StringBuilder();
            s2.Append("");
            n = new StringBuilder("");
            n.Append("");

            //Variável de Moeda
            switch (Cambio)
            {
                case "DOLARES":
                    Cent = " Cêntimo";
                    Cents = " Cêntimos";
                    Dolar = " Dollar";
                    Dolars = " Dollars";
                    Zero = " Zero " + Zero;
                    break;

                case "EUROS":
                    Cent = " Cêntimo";
                    Cents = " Cêntimos";
                    Dolar = " Euro";
                    Dolars = " Euros";
                    Zero = " Zero " + Zero;
                    break;

                case "ESCUDOS":
                    Cent = " Centavo";
                    Cents = " Centavos";
                    Dolar = " Escudo";
                    Dolars = " Escudos";
                    Zero = " Zero " + Zero;
                    break;
            }




            //variável para função
            if (Cambio == "")
            {
                return Funcao;
            }



            //Unidades
            if (Sexo == "M")
            {
                Und = new string[10] { "Um", "Dois", "Três", "Quatro", "Cinco", "Seis", "Sete", "Oito", "Nove", "Zero" };
            }
            else
            {
                Und = new string[10] { "Uma", "Duas", "Três", "Quatro", "Cinco", "Seis", "Sete", "Oito", "Nove", "Zero" };
            }


            //Dezenas
            Dez = new string[9] { "Dez", "Vinte", "Trinta", "Quarenta", "Cinquenta", "Sessenta", "Setenta", "Oitenta", "Noventa" };
            // Centenas
            Cen = new string[9] { "Cento", "Duzentos", "Trezentos", "Quatrocentos", "Quinhentos", "Seiscentos", "Setecentos", "Oitocentos", "Novecentos" };
            // Onze holds the words for 11 to 19, indexed by the units digit minus 1. It is used
            // when a tens digit is 1 and the units digit is not 0.
            Onze = new string[10] { "Onze", "Doze", "Treze", "Catorze", "Quinze", "Dezasseis", "Dezassete", "Dezoito", "Dezanove", "Dez" };



            n.Append("");
            // Builds a fixed image of the amount. The text of Var0 is brought to two decimals,
            // padded with 0 or cut but never rounded, then left-padded with spaces to 12
            // characters. Positions 0-2 are millions, 3-5 thousands, 6-8 units, 9 the point and
            // 10-11 cents. Example: a text of 1234.5 becomes five spaces followed by 1234.50.
            Var1 = Var0.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Var1 = Var1.Trim();
            DecOcorrencia = Var1.IndexOf(".");
            if (DecOcorrencia < 0)
            {
                Var1 += ".00";
            }
            DecOcorrencia = Var1.IndexOf(".");
            int Casas = Var1.Length - DecOcorrencia - 1;
            if (Casas == 1)
            {
                Var1 += "0";
            }
            if (Casas > 2)
            {
                Var1 = Var1.Substring(0, Var1.IndexOf(".") + 3);
            }
            int Contador = Var1.Length;
            for (int i = 0; i < 12 - Contador; i++)
            {
                TxDigit += " ";
            }
            TxDigit += Var1;
            Var1 = TxDigit;
            Funcao = TxDigit;
            Flag = 0;
            // Walks the 12 positions left to right, and each digit appends its word. Setting Flag
            // to 1 suppresses the suffix or connector that would otherwise follow that digit, and
            // Flag is reset after every digit.
            for (int x = 0; x <= 11; x++)
            {
                if ((Var1.Substring(x, 1) != " ") && (Var1.Substring(x, 1) != "."))
                {
                    switch (x)
                    {
                        // Centena
                        case 0:
                        case 3:
                        case 6:

                            // A hundreds digit of 1 reads Cento when the next two digits are not
                            // 00 and Cem when they are. In the units group, Cem is preceded by e
                            // if any higher digits exist.
                            if (Var1.Substring(x, 1) == "1")
                            {
                                if (Var1.Substring(x + 1, 2) != "00")
                                {
                                    s1.Append(Cen[Convert.ToInt32(Var1.Substring(x, 1)) - 1]);
                                }
                                else
                                {
                                    if ((x == 6) && (Var1.Substring(0, 6) != "      "))
                                    {
                                        s1.Append("e" + " Cem");
                                        Flag = 1;
                                    }
                                    else
                                    {
                                        s1.Append("Cem");
                                        Flag = 1;
                                    }
                                }
                            }
                            else if (Var1.Substring(x, 1) != "0")
                            {
                                s1.Append(Cen[Convert.ToInt32(Var1.Substring(x, 1)) - 1]);
                                if (Var1.Substring(x + 1, 2) == "00")
                                {
                                    Flag = 1;
                                }
                            }
                            else
                            {
                                Flag = 1;
                            }

                            break;
                        // Unidade
                        case 2:
                        case 5:
                        case 8:
                        case 11:
                            if (Var1.Substring(x, 1) == "1")
                            {
                                // A leading 1 in the millions or thousands units place reads Um
                                // Milhão or Mil with no suffix. The group 001 in the thousands
                                // also reads plain Mil, so 1000 starts with Mil rather than Um
                                // Mil.
                                if ((x == 2) && (Var1.Substring(0, 2) == "  "))
                                {
                                    s1.Append("Um Milhão ");
                                    Flag = 1;
                                }
                                else if ((x == 5) && ((Var1.Substring(0, 5) == "     ") || (Var1.Substring(3, 3) == "001")))
                                {
                                    s1.Append("Mil ");
                                    Flag = 1;
                                }
                                else
                                {
                                    s1.Append(Und[Convert.ToInt32(Var1.Substring(x, 1)) - 1]);
                                }
                            }
                            else if (Var1.Substring(x, 1) != "0")
                            {
                                s1.Append(Und[Convert.ToInt32(Var1.Substring(x, 1)) - 1]);
                            }
                            else if ((x == 11) && (Var1.Substring(10, 2) == "00"))
                            {
                                Flag = 1;
                            }

                            break;

                        case 1:
                        case 4:
                        case 7:
                        case 10:
                            // A tens digit of 1 also consumes the units digit by advancing x,
                            // writing Dez for 10 or the Onze entry for 11 to 19. Other tens digits
                            // add e before a non-zero units digit.
                            if (Var1.Substring(x, 1) == "1")
                            {
                                if (Var1.Substring(x + 1, 1) == "0")
                                {
                                    s1.Append(Dez[Convert.ToInt32(Var1.Substring(x, 1)) - 1]);
                                }
                                else
                                {
                                    s1.Append(Onze[Convert.ToInt32(Var1.Substring(x + 1, 1)) - 1]);

                                }
                                x = x + 1;
                            }
                            else if (Var1.Substring(x, 1) != "0")
                            {
                                s1.Append(Dez[Convert.ToInt32(Var1.Substring(x, 1)) - 1]);
                                if (Var1.Substring(x + 1, 1) == "0")
                                {
                                    Flag = 1;
                                }
                            }
                            else
                            {
                                Flag = 1;
                            }

                            break;
                    }
                    // Suffixes after a digit: Milhões after the millions group; Mil after a
                    // non-zero thousands group, or De when everything below the millions is zero
                    // (so 2000000 reads Dois Milhões De plus the currency); the cents word after
                    // position 11; nothing after the units digit; and e between other digits.
                    if (Flag == 0)
                    {
                        switch (x)
                        {
                            case 2:
                                s1.Append(" Milhões ");
                                break;
                            case 5:
                                if (Var1.Substring(3, 6) == "000000")
                                {
                                    s1.Append("De");
                                }
                                else if (Var1.Substring(3, 3) != "000")
                                {
                                    s1.Append(" Mil ");
                                }
                                break;
                            case 11:
                                if (Var1.Substring(10, 2) == "01")
                                {
                                    s1.Append(Cent);
                                }
                                else
                                {
                                    s1.Append(Cents);
                                }
                                break;
                            case 8:
                                break;
                            default:
                                s1.Append(" e ");
                                break;
                        }
                    }

                    Flag = 0;
                }

                // At the point, the integer part picks the currency word: singular for exactly 1,
                // plural above 1, and the Zero word when the whole amount is 0. The word e joins
                // the cents only when they are non-zero and the amount exceeds 1.
                if (Var1.Substring(x, 1) == ".")
                {
                    if (Convert.ToInt32(Var1.Substring(0, x)) == 1)
                    {
                        s1.Append(Dolar);
                    }
                    else if (Convert.ToDouble(Var1.Substring(0, x), System.Globalization.CultureInfo.InvariantCulture) > 1)
                    {
                        s1.Append(Dolars);
                    }
                    else if (Convert.ToDouble(Var1, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        s1.Append(Zero);
                    }

                    if ((Var1.Substring(10, 2) != "00") && (Convert.ToDouble(Var1, System.Globalization.CultureInfo.InvariantCulture) > 1))
                    {
                        s1.Append(" e ");
                    }
                }
            }
            // Trace for 1234.5 in EUROS: Mil, Duzentos e, Trinta e, Quatro, Euros e, Cinquenta,
            // Cêntimos, giving Mil Duzentos e Trinta e Quatro Euros e Cinquenta Cêntimos. An
            // amount of 0.5 gives only Cinquenta Cêntimos.
            Funcao = s1.ToString();

            return Funcao;
        }

        /// <summary>
        /// Rounds to decimais places with Math.Round, which rounds midpoints to even. Before that,
        /// values whose fraction at the last kept decimal is exactly 0.5 are nudged up by 1E-12.
        /// Example: 2.5 to 0 places becomes 3 instead of 2, and 1.125 to 2 places 1.13. For -2.5
        /// the fraction over its floor of -3 is 0.5, so it becomes -2.
        /// </summary>
        internal static double ArredondaVal(double valor, int decimais)
        {
            double escala = Math.Pow(10, decimais);
            double partInteira = Math.Floor(valor * escala);
            double decimal0 = valor * escala - partInteira;
            //ajuste na forma de arredondamento
            if (decimal0 == 0.5)
            {
                valor += 1E-12;
            }

            return Math.Round(valor, decimais);
        }
    }
    #endregion
}
