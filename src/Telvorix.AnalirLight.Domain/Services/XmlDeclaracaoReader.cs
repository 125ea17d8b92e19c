/*
 * Loads a declaration XML file once into an XElement and extracts taxpayer data from attributes of
 * two direct children of its root. The copiaIdentificador element supplies name, CPF and
 * transmitted receipt number; the contribuinte element supplies mobile area code, mobile number,
 * email and birth date. Each element is read into its own dictionary, and GetDadosContribuinteXml
 * merges the two into an ImportacaoContribuinte, using empty strings for anything absent.
 * IsDeclaracaoAlterada compares such a result with a stored record to tell whether the file's data
 * differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Data.Models;

namespace Telvorix.AnalirLight.Domain.Services
{
    public class XmlDeclaracaoReader
    {
        private const string ATRIBUTO_XML_NOME = "nome";
        private const string ATRIBUTO_XML_CPF = "cpf";
        private const string ATRIBUTO_XML_DDD_CELULAR = "dddCelular";
        private const string ATRIBUTO_XML_CELULAR = "celular";
        private const string ATRIBUTO_XML_EMAIL = "email";
        private const string ATRIBUTO_XML_DATA_NASCIMENTO = "dataNascimento";
        private const string ATRIBUTO_XML_RECIBO = "numReciboTransmitido";
        /// <summary>
        /// Used in place of the receipt number when copiaIdentificador exists but lacks that
        /// attribute.
        /// </summary>
        private const string NUM_RECIBO_ZERADO = "0000000000";
        private readonly XElement Xml;

        public XmlDeclaracaoReader(string path)
        {
            // A null or empty path is rejected before any file access.
            if(string.IsNullOrEmpty(path))
            {
                throw new Exception("Favor informar o caminho do XML da declaração.");
            }

            try
            {
                // Any DTD makes XmlReader throw, no resolver fetches external resources, and
                // whitespace-only text nodes are dropped.
                var settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null,
                    IgnoreWhitespace = true
                };
                using(var reader = XmlReader.Create(path, settings))
                {
                    this.Xml = XElement.Load(reader);
                }
            }
            catch(Exception e)
            {
                // Any load failure, including a missing file or a DTD, surfaces as this exception
                // with the cause kept as InnerException.
                throw new Exception("Não foi possível abrir o XML da declaração.", e);
            }
        }

        public ImportacaoContribuinte GetDadosContribuinteXml()
        {
            var dictIdentificadorContribuinte = GetIdentificacaoContribuinte();
            var dictTelefoneContribuinte = GetDadosContribuinte();
           
            return new ImportacaoContribuinte
            {    
                Nome = dictIdentificadorContribuinte.TryGetValue(ATRIBUTO_XML_NOME, out string nome) ? nome.Trim() : string.Empty,
                Apelido = !string.IsNullOrEmpty(nome) ? nome.Trim() : string.Empty,
                CPF = dictIdentificadorContribuinte.TryGetValue(ATRIBUTO_XML_CPF, out string cpf) ? cpf.Replace(".","").Replace("-","").Trim() : string.Empty,
                DDD = dictTelefoneContribuinte.TryGetValue(ATRIBUTO_XML_DDD_CELULAR, out string dddCelular) ? dddCelular.Trim() : string.Empty,
                Celular = dictTelefoneContribuinte.TryGetValue(ATRIBUTO_XML_CELULAR, out string celular) ? celular.Trim() : string.Empty,
                Email = dictTelefoneContribuinte.TryGetValue(ATRIBUTO_XML_EMAIL, out string email) ? email.Trim() : string.Empty,
                DataNascimento = dictTelefoneContribuinte.TryGetValue(ATRIBUTO_XML_DATA_NASCIMENTO, out string dataNascimento) ? dataNascimento.Trim() : string.Empty,
                NumReciboTransmitido = dictIdentificadorContribuinte.TryGetValue(ATRIBUTO_XML_RECIBO, out string numReciboTransmitido) ? numReciboTransmitido.Trim() : string.Empty,
            };
        }

        public bool IsDeclaracaoAlterada(DeclaracaoArquivoDetail declaracaoDb, ImportacaoContribuinte dadosImportacaoContribuinte)
        {
            // Returns true as soon as any of the seven fields differs; CPF is not compared.
            // String.Equals is ordinal and case-sensitive, and a null stored value also counts as
            // a change.
            return !dadosImportacaoContribuinte.Nome.Equals(declaracaoDb.Nome) ||
                     !dadosImportacaoContribuinte.Apelido.Equals(declaracaoDb.Apelido) ||
                     !dadosImportacaoContribuinte.DDD.Equals(declaracaoDb.DDD) ||
                     !dadosImportacaoContribuinte.Celular.Equals(declaracaoDb.Celular) ||
                     !dadosImportacaoContribuinte.NumReciboTransmitido.Equals(declaracaoDb.NumReciboTransmitido) ||
                     !dadosImportacaoContribuinte.Email.Equals(declaracaoDb.Email) ||
                     !dadosImportacaoContribuinte.DataNascimento.Equals(declaracaoDb.DataNascimento);
        }

        private Dictionary<string, string> GetIdentificacaoContribuinte()
        {
            var tagDadosContribuinte = default(XElement);
            var dict = new Dictionary<string, string>();
            try
            {
                // Only direct children of the root are searched, matched by local name so any
                // namespace is ignored, and the first match wins.
                tagDadosContribuinte = this.Xml.Elements().Where(element => element.Name.LocalName == "copiaIdentificador").FirstOrDefault();

                if(tagDadosContribuinte == null)
                {
                    // An empty dictionary makes every field from this element come out as an empty
                    // string.
                    return dict;
                }

                GetDadosIdentificacaoContribuinte(tagDadosContribuinte, NUM_RECIBO_ZERADO, dict);
            }
            catch(Exception exc)
            {
                // Wraps attribute-reading errors with a message about the taxpayer data.
                throw new Exception("Não foi possível ler os dados do contribuinte no xml.", exc);
            }
            return dict;
        }

        private void GetDadosIdentificacaoContribuinte(XElement tagDadosContribuinte, string NUM_RECIBO_ZERADO, Dictionary<string, string> dict)
        {
            dict.Add(ATRIBUTO_XML_NOME, GetValorTagXml(tagDadosContribuinte, ATRIBUTO_XML_NOME));
            dict.Add(ATRIBUTO_XML_CPF, GetValorTagXml(tagDadosContribuinte, ATRIBUTO_XML_CPF));
            dict.Add(ATRIBUTO_XML_RECIBO, GetValorTagXml(tagDadosContribuinte, ATRIBUTO_XML_RECIBO, NUM_RECIBO_ZERADO));
        }


        private Dictionary<string, string> GetDadosContribuinte()
        {
            var tagDadosContribuinte = default(XElement);
            var dict = new Dictionary<string, string>();

            try
            {
                // Same lookup rule as for copiaIdentificador: a direct child, matched by local
                // name, first match.
                tagDadosContribuinte = this.Xml.Elements().Where(element => element.Name.LocalName == "contribuinte").FirstOrDefault();

                if(tagDadosContribuinte == null)
                {
                    return dict;
                }

                ExtraiDadosContribuinte(tagDadosContribuinte, dict);
            }
            catch(Exception exc)
            {
                throw new Exception("Não foi possível ler o telefone do contribuinte no xml.", exc);
            }
            return dict;
        }

        private void ExtraiDadosContribuinte(XElement tagDadosContribuinte, Dictionary<string, string> dict)
        {
            dict.Add(ATRIBUTO_XML_DDD_CELULAR, GetValorTagXml(tagDadosContribuinte, ATRIBUTO_XML_DDD_CELULAR));
            dict.Add(ATRIBUTO_XML_CELULAR, GetValorTagXml(tagDadosContribuinte, ATRIBUTO_XML_CELULAR));
            dict.Add(ATRIBUTO_XML_EMAIL, GetValorTagXml(tagDadosContribuinte, ATRIBUTO_XML_EMAIL));
            dict.Add(ATRIBUTO_XML_DATA_NASCIMENTO, GetValorTagXml(tagDadosContribuinte, ATRIBUTO_XML_DATA_NASCIMENTO));
        }

        /// <summary>
        /// The attribute is looked up by plain name with no namespace. A missing attribute yields
        /// valorDefaul, while a present but empty one yields an empty string.
        /// </summary>
        private string GetValorTagXml(XElement tagDados, string nomeAtributo, string valorDefaul = "")
        {
            if(tagDados.Attribute(nomeAtributo) == null)
            {
                return valorDefaul;
            }
            return tagDados.Attribute(nomeAtributo).Value;
        }

    }
}
