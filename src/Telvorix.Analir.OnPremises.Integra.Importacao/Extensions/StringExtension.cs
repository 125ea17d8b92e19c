/*
 * String and XML helpers for the import: blank-to-null normalisation and guards, last-element
 * lookup, FormataCpfReceitaXml padding, integer extraction, pt-BR decimal normalisation, and
 * in-place edits of cpf and nome attributes in a receipt XML tree. TreatDecimalValue is the core
 * of the numeric path. CastStringToDecimal and the model totals parse through it, so its handling
 * of '.' and ',' decides how every amount is read.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Matches any single one of &lt; &gt; ( ) = :.
        /// </summary>
        private const string regexSpecialCharacter = @"\<|\>|\(|\)|\=|\:";

        public static bool HasSpecialCharacter(this string s)
        {
            return Regex.IsMatch(s, regexSpecialCharacter);
        }

        public static bool IsNullOrEmpty(this string s)
        {
            // Text made only of whitespace counts as empty, because GetStringOrNull trims first.
            return s.GetStringOrNull().IsNull();
        }

        /// <summary>
        /// Trims, and returns null for null, empty or blank input. For example, "  ab " gives "ab".
        /// </summary>
        public static string GetStringOrNull(this string s)
        {
            s = s?.Trim();
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            else if (string.IsNullOrWhiteSpace(s))
            {
                return null;
            }
            return s;
        }

        public static string GetStringOrEmpty(this string s)
        {
            return s.GetStringOrNull() ?? string.Empty;
        }

        public static string ThrowIfNullOrEmpty(this string s, string paramName = null, string msgError = null)
        {
            var result = s.GetStringOrNull();
            if (result == null)
            {
                // The exception names paramName when it is not blank, otherwise "s". A null
                // message becomes empty.
                throw new ArgumentNullException(paramName.GetStringOrNull() ?? nameof(s), msgError.GetStringOrEmpty());
            }

            // The returned value is the trimmed text, not the original.
            return result;
        }

        public static string ThrowIfNullOrEmpty(this string s, string paramName)
        {
            return s.ThrowIfNullOrEmpty(paramName, null);
        }

        public static string LastItem(this string[] value)
        {
            // An empty array gives an empty string instead of throwing.
            return (value.Length - 1) < 0 ? string.Empty : value[value.Length - 1];
        }

        public static string LastItem(this string[] value, int cont)
        {
            // cont counts from the end, with 1 as the last item. For example, {"a","b","c"} with
            // cont 2 gives "b". cont must be at least 1 to stay inside the array.
            return (value.Length - cont) < 0 ? string.Empty : value[value.Length - cont];
        }

        public static string FormataCpfReceitaXml(this string value, int parmValidacao)
        {
            var cpf = string.Empty;
            // A parmValidacao of 2020 or more appends a hyphen and ten zeros, so "123" becomes
            // "123-0000000000". Lower values return value unchanged.
            if(parmValidacao >= 2020)
            {
                cpf = value+"-";
                cpf = cpf.PadRight(cpf.Length + 10, '0');
            }
            else
            {
                cpf = value;
            }
            return cpf;
        }

        /// <summary>
        /// Extrai número inteiro de uma string (str)
        /// </summary>
        /// <param name="value">Valor que será extraido o número inteiro</param>
        /// <returns>Número inteiro formado pela fatoração de uma string</returns>
        public static int ExtractInteger(this string value)
        {
            // Certifica que não existe nenhum conteúdo
            if (string.IsNullOrWhiteSpace(value) || value == "null")
                throw new TreatException("Vazio/Nulo não é um número válido");

            // Teste para evitar o retorno da função avalia diferente da pretendida
            if (!int.TryParse(value, out var test))
                throw new TreatException(value + " não é um número válido");

            // Input reaching here has already parsed, surrounding whitespace allowed. For example,
            // " 12 " gives 12, while "1.5" or "null" throw TreatException above.
            return string.IsNullOrWhiteSpace(value) ? 0 : int.Parse(value);
        }

        /// <summary>
        /// Retorna o valor em Decimal formatado
        /// </summary>
        /// <param name="value">Decimal</param>
        public static string TreatDecimalValue(this string value)
        {
            decimal resultado;

            // When both '.' and ',' appear, dots are treated as grouping and removed, so
            // "1.234,56" becomes "1234,56". Otherwise every dot becomes a decimal comma, so
            // "1234.56" becomes "1234,56".
            value = value?.Contains(".") == true && value?.Contains(",") == true ? value?.Replace(".", "") : value?.Replace(".", ",");
            // All whitespace is stripped, so "1 234,5" becomes "1234,5". The text "null" is kept
            // and later fails in Convert.ToDecimal with FormatException.
            if (!string.IsNullOrEmpty(value) && value != "null")
            {
                // Remove espaços em brancos
                value = Regex.Replace(value, @"\s", "");
            }

            if (!string.IsNullOrWhiteSpace(value))
            {
                // Parsing and reprinting under pt-BR gives ',' as the decimal mark, no grouping
                // and the original scale. For example, "1234,50" stays "1234,50".
                resultado = Convert.ToDecimal(value, CultureInfo.GetCultureInfo("pt-BR"));
                return resultado.ToString(CultureInfo.GetCultureInfo("pt-BR"));
            }
            else
            {
                // For null or blank input the result is zero. Its text depends on the thread's
                // current culture, since both N2 and the final ToString use it.
                resultado = decimal.Zero;
                resultado = Convert.ToDecimal(resultado.ToString("N2"), CultureInfo.GetCultureInfo("pt-BR"));
                return resultado.ToString();
            }
        }
        public static decimal CastStringToDecimal(this string value)
        {
            // Reads the pt-BR text produced by TreatDecimalValue. For example, "1.500,00" gives
            // 1500.00 and null gives zero.
            return Convert.ToDecimal(TreatDecimalValue(value), CultureInfo.GetCultureInfo("pt-BR"));
        }

        /// <summary>
        /// Substitui o via CPF via código de barras na RECIBO.DEC
        /// </summary>
        /// <param name="docLocal">Local do documento</param>
        /// <param name="cpf">CPF do documento</param>
        public static void ReplaceCpf(this XElement docLocal, string cpf)
        {
            // Each lookup takes the first descendant with that local name, ignoring namespace, and
            // reads its cpf attribute. All three elements and their cpf attributes must exist, or
            // the chain throws NullReferenceException.
            var xmlAttribute = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "identificadorDec")
                                        .Attributes("cpf").FirstOrDefault();
            // cpf must be digits that fit in UInt64. The format pads to eleven digits with a
            // literal dot and hyphen, so "11122233344" becomes "111.222.333-44" and "9" becomes
            // "000.000.000-09".
            xmlAttribute.SetValue(Convert.ToUInt64(cpf).ToString(@"000\.000\.000\-00"));

            var xmlAttributeCopiaIdentificador = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "copiaIdentificador")
                                        .Attributes("cpf").FirstOrDefault();
            xmlAttributeCopiaIdentificador.SetValue(Convert.ToUInt64(cpf).ToString(@"000\.000\.000\-00"));

            var xmlAttributeRecibo = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "identificadorDeclaracao")
                                        .Attributes("cpf").FirstOrDefault();
            xmlAttributeRecibo.SetValue(Convert.ToUInt64(cpf).ToString(@"000\.000\.000\-00"));
        }

        /// <summary>
        /// Substitui o nome via código de barras na RECIBO.DEC
        /// </summary>
        /// <param name="docLocal">Local do documento</param>
        /// <param name="nome">nome do documento</param>
        public static void ReplaceNomeContribuinte(this XElement docLocal, string nome)
        {
            // A null or empty nome leaves the document unchanged. Otherwise the same three
            // elements used by ReplaceCpf must carry a nome attribute.
            if (!string.IsNullOrEmpty(nome))
            {
                var xmlAttribute = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "identificadorDec")
                                       .Attributes("nome").FirstOrDefault();
                xmlAttribute.SetValue(nome);


                var xmlAttributeRecibo = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "identificadorDeclaracao")
                                            .Attributes("nome").FirstOrDefault();
                xmlAttributeRecibo.SetValue(nome);


                var xmlAttributeCopiaIdentificador = docLocal.Descendants().FirstOrDefault(x => x.Name.LocalName == "copiaIdentificador")
                                           .Attributes("nome").FirstOrDefault();
                xmlAttributeCopiaIdentificador.SetValue(nome);
            }
        }

        /// <summary>
        /// Remove sujeira xmlns="" da tag dec
        /// </summary>
        /// <param name="docLocal">Local do documento</param>
        public static XElement RemoveSujeiraXmlns(this XElement docLocal)
        {
            try
            {
                // Serialises the tree, removes every literal xmlns="" and parses the text again,
                // returning a new element. If the edited text fails to parse, the untouched
                // original is returned.
                XElement teste = XElement.Parse(docLocal.ToString().Replace("xmlns=\"\"", string.Empty));

                return teste;
            }
            catch
            {
                return docLocal;
            }
        }
    }
}
