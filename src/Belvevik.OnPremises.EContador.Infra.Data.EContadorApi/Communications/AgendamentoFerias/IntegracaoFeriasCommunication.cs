/*
 * Sends vacation-scheduling commands to the eContador API and downloads the schedules it holds.
 * Each public method checks the CRM code and CNPJ, reads the base URL "UrlApiEContador" and an
 * endpoint path from configuration, and joins them. The POST operations pass the URL and payload
 * to EnviarRequisicao, which gets a token and tenant, posts JSON and reduces the outcome to an
 * ApiFeriasResponse. BaixarAgendamentos does its own GET. No exception leaves a public method:
 * failures are logged and returned as an error response or an empty list.
 */
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.AgendamentoFerias
{
    public class IntegracaoFeriasCommunication : IApiIntegracaoFeriasRepository
    {
        private readonly ITokenService _iTokenService;
        private readonly IConfigBuilder _configBuilder;
        private readonly ILogging _logging;
        
        public IntegracaoFeriasCommunication(ITokenService iTokenService, IConfigBuilder configBuilder, ILogging logging)
        {
            _iTokenService = iTokenService;
            _configBuilder = configBuilder;
            _logging = logging;
        }

        /// <summary>
        /// Chooses the endpoint's configuration key from the command and posts a body holding only
        /// the schedule id. An empty CRM code or CNPJ, a missing base URL or a missing endpoint
        /// setting ends in the catch below as a response with Erro = true. id itself is not
        /// checked.
        /// </summary>
        public ApiFeriasResponse AnularCancelarExcluirFerias(string codigoCrm, string cnpj, int id, FeriasComandos comando)
        {
            try
            {
                if (string.IsNullOrEmpty(codigoCrm) ||
                    string.IsNullOrEmpty(cnpj))
                {
                    throw new Exception("Parâmetros inválidos.");
                }

                var urlBase = _configBuilder.GetByName("UrlApiEContador");

                if (string.IsNullOrEmpty(urlBase))
                {
                    throw new Exception("URL eContador não configurada.");
                }

                var endPoint = string.Empty;

                switch (comando)
                {
                    case FeriasComandos.Anular:
                        endPoint = "EndPointApiAnularAgendamentoFerias";
                        break;
                    case FeriasComandos.Cancelar:
                        break;
                    case FeriasComandos.Excluir:
                        endPoint = "EndPointApiExcluirAgendamentoFerias";
                        break;
                    default:
                        break;
                }

                var enpoitConfig = _configBuilder.GetByName(endPoint);

                if (string.IsNullOrEmpty(enpoitConfig))
                {
                    throw new Exception($"URL endpoint {comando} férias não configurado.");
                }

                // Base and path are joined with no separator, so the slash must be in one of the
                // two settings, for example a base ending in "/" and a path without one.
                var url = $"{urlBase}{enpoitConfig}";

                // Anonymous object that EnviarRequisicao serializes as a JSON object with a single
                // property, for example {"id":42}.
                var apiRequest = new
                {
                    id
                };

                return EnviarRequisicao(url, codigoCrm, cnpj, apiRequest, comando);
            }
            catch (Exception e)
            {
                // Failures during the HTTP call are caught inside EnviarRequisicao, so this catch
                // sees only validation and configuration errors.
                _logging.TrackException(GetType().Name, e);
                return new ApiFeriasResponse
                {
                    Erro = true,
                    MensagemLog = $"Erro ao executar {comando} Erro: {e.Message}"
                };
            }
        }

        /// <summary>
        /// Fetches the schedules with a GET and deserializes the body into ApiFeriasResponse items.
        /// resultContent lives outside the try so the finally can give the token service either the
        /// body or, after a failure, the exception message.
        /// </summary>
        public IEnumerable<ApiFeriasResponse> BaixarAgendamentos(string codigoCrm, string cnpj)
        {
            var resultContent = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(codigoCrm) ||
                    string.IsNullOrEmpty(cnpj))
                {
                    throw new Exception("Parâmetros inválidos.");
                }

                var urlBase = _configBuilder.GetByName("UrlApiEContador");

                if (string.IsNullOrEmpty(urlBase))
                {
                    throw new Exception("URL eContador não configurada.");
                }

                var endPoint = _configBuilder.GetByName("EndPointApiBaixarAgendamentoFerias");

                if (string.IsNullOrEmpty(endPoint))
                {
                    throw new Exception("URL endpoint baixar agendamento de férias não configurado.");
                }

                var url = $"{urlBase}{endPoint}";

                var (token, crmTenant) = _iTokenService.GetToken(codigoCrm, cnpj);

                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);                    
                    // Here the tenant goes on the request headers, since a GET carries no content
                    // to hold it.
                    httpClient.DefaultRequestHeaders.Add("Tenant", crmTenant);

                    var result = httpClient.GetAsync(url).Result;

                    // The body is read before the status check so that an error can include it.
                    resultContent = result.Content.ReadAsStringAsync().Result;

                    if (!result.IsSuccessStatusCode)
                    {
                        // A failed status becomes an exception whose message is status and body,
                        // for example "Unauthorized-...", and the catch turns it into an empty
                        // list.
                        throw new Exception($"{result.StatusCode}-{resultContent}");
                    }

                    // A body of JSON null deserializes to null, and that null is returned as it
                    // is.
                    return JsonConvert.DeserializeObject<List<ApiFeriasResponse>>(resultContent);
                }
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e);
                resultContent = e.Message;
                // Callers cannot tell a failed download from an empty one. Only the log records
                // the cause.
                return new List<ApiFeriasResponse>();
            }
            finally
            {
                _iTokenService.Clear(resultContent);
            }
        }

        /// <summary>
        /// Confirms a schedule by posting the caller's payload unchanged. apiRequest is not checked
        /// for null, and a null payload is serialized as the JSON literal null.
        /// </summary>
        public ApiFeriasResponse ConfirmarAgendamento(string codigoCrm, string cnpj, object apiRequest)
        {
            try
            {
                if (string.IsNullOrEmpty(codigoCrm) ||
                    string.IsNullOrEmpty(cnpj))
                {
                    throw new Exception("Parâmetros inválidos.");
                }

                var urlBase = _configBuilder.GetByName("UrlApiEContador");

                if (string.IsNullOrEmpty(urlBase))
                {
                    throw new Exception("URL eContador não configurada.");
                }

                var endPoint = "EndPointApiConfirmarAgendamentoFerias";

                var enpoitConfig = _configBuilder.GetByName(endPoint);

                if (string.IsNullOrEmpty(enpoitConfig))
                {
                    throw new Exception("URL endpoit confirmar agendamento de férias não configurado.");
                }

                var url = $"{urlBase}{enpoitConfig}";

                // The Confirmar tag only shapes the text of the returned message.
                return EnviarRequisicao(url, codigoCrm, cnpj, apiRequest, FeriasComandos.Confirmar);
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e);
                return new ApiFeriasResponse
                {
                    Erro = true,
                    MensagemLog = $"Erro ao executar {FeriasComandos.Confirmar} Erro: {e.Message}"
                };
            }
        }

        /// <summary>
        /// Same flow as ConfirmarAgendamento, with its own endpoint key and a typed request. The
        /// result is tagged FeriasComandos.Ferias.
        /// </summary>
        public ApiFeriasResponse ConfirmarFerias(string codigoCrm, string cnpj, ApiFeriasConfirmarRequest apiRequest)
        {
            try
            {
                if (string.IsNullOrEmpty(codigoCrm) ||
                    string.IsNullOrEmpty(cnpj))
                {
                    throw new Exception("Parâmetros inválidos.");
                }

                var urlBase = _configBuilder.GetByName("UrlApiEContador");

                if (string.IsNullOrEmpty(urlBase))
                {
                    throw new Exception("URL eContador não configurada.");
                }

                var endPoint = "EndPointApiConfirmarFerias";

                var enpoitConfig = _configBuilder.GetByName(endPoint);

                if (string.IsNullOrEmpty(enpoitConfig))
                {
                    throw new Exception("URL endpoit confirmar férias não configurado.");
                }

                var url = $"{urlBase}{enpoitConfig}";

                return EnviarRequisicao(url, codigoCrm, cnpj, apiRequest, FeriasComandos.Ferias);
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e);
                return new ApiFeriasResponse
                {
                    Erro = true,
                    MensagemLog = $"Erro ao executar {FeriasComandos.Ferias} Erro: {e.Message}"
                };
            }
        }        

        /// <summary>
        /// Shared POST for the command methods. It reports only success or failure and ignores the
        /// body of a successful reply. output exists before the try so the finally can always pass
        /// its MensagemLog to the token service.
        /// </summary>
        private ApiFeriasResponse EnviarRequisicao(string url, string codigoCrm, string cnpj, object apiRequest, FeriasComandos comando)
        {
            var output = new ApiFeriasResponse();

            try
            {
                var (token, crmTenant) = _iTokenService.GetToken(codigoCrm, cnpj);

                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                    var content = new StringContent(JsonConvert.SerializeObject(apiRequest), Encoding.UTF8);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    // On the POST path the tenant travels as a content header.
                    content.Headers.Add("Tenant", crmTenant);

                    // UriKind.Absolute makes a relative or malformed concatenation throw here, and
                    // the catch reports it as an error response.
                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(url, UriKind.Absolute));
                    httpRequestMessage.Content = content;

                    var result = httpClient.SendAsync(httpRequestMessage).Result;

                    var resultContent = result.Content.ReadAsStringAsync().Result;

                    if (!result.IsSuccessStatusCode)
                    {
                        throw new Exception($"{result.StatusCode}-{resultContent}");
                    }

                    output.Erro = false;
                    output.MensagemLog = $"{comando} executado com sucesso!";

                    return output;
                }
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e);
                output.Erro = true;
                // Yields messages such as "Erro ao executar Anular Erro: BadRequest-...".
                output.MensagemLog = $"Erro ao executar {comando} Erro: {e.Message}";
                return output;
            }
            finally
            {
                _iTokenService.Clear(output.MensagemLog);
            }
        }
    }
}
