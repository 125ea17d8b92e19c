/*
 * Posts document data to the eContador API, with the caller's source system in a header, and maps
 * the reply to an ApiDocumentosResponse. The target URL is fixed when the object is built. Every
 * caught error ends up in MensagemErro instead of being thrown or logged.
 */
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Documentos;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Documentos;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Resource;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.Documentos
{
    public class DocumentosCommunication : IApiDocumentosRepository
    {
        private readonly ITokenService _iTokenService;
        /// <summary>
        /// Read once in the constructor, so setting changes made later do not reach this instance.
        /// If either setting is missing, the joined text is incomplete and new Uri fails inside the
        /// call's try.
        /// </summary>
        private readonly string _url;

        public DocumentosCommunication(ITokenService iTokenService, IConfigBuilder configBuilder)
        {
            _iTokenService = iTokenService;

            _url = $"{configBuilder.GetByName("UrlApiEContador")}{configBuilder.GetByName("EndPointApiDocumentosCadastrarAtualizar")}";
        }

        /// <summary>
        /// Arguments are not validated before the token request and the header values.
        /// </summary>
        public ApiDocumentosResponse CadastrarAtualizarApiDocumentos(string codigoCrm, string cnpj, string sistemaOrigem, ApiDocumentosRequest objDocumentosRequest)
        {
            ApiDocumentosResponse resultApiDocumentos = null;

            try
            {
                var (token, crmTenant) = _iTokenService.GetToken(codigoCrm, cnpj);

                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                    var content = new StringContent(JsonConvert.SerializeObject(objDocumentosRequest), Encoding.UTF8);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    content.Headers.Add("Tenant", crmTenant);
                    content.Headers.Add("SistemOrigem", sistemaOrigem);

                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(_url, UriKind.Absolute));
                    httpRequestMessage.Content = content;

                    var result = httpClient.SendAsync(httpRequestMessage).Result;

                    var resultContent = result.Content.ReadAsStringAsync().Result;

                    // A reply containing either resource text is returned whole as MensagemErro
                    // and is not parsed as JSON.
                    if (resultContent.Contains(ResourceEContadorApi.EmpresaNaoEncontrada) || resultContent.Contains(ResourceEContadorApi.MessageRetornoApi))
                    {
                        resultApiDocumentos = new ApiDocumentosResponse { MensagemErro = resultContent };
                        return resultApiDocumentos;
                    }

                    // A body of JSON null yields an empty response object rather than null.
                    resultApiDocumentos = JsonConvert.DeserializeObject<ApiDocumentosResponse>(resultContent) ?? new ApiDocumentosResponse();

                    return resultApiDocumentos;
                }
            }
            catch (Exception e)
            {
                resultApiDocumentos = new ApiDocumentosResponse { MensagemErro = e.Message };
                return resultApiDocumentos;
            }
            finally
            {
                // On success this is whatever MensagemErro the parsed reply holds, possibly null.
                _iTokenService.Clear(resultApiDocumentos?.MensagemErro);
            }
        }
    }
}
