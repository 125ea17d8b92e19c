/*
 * Pulls pending messages for this machine from the server in one synchronous call. Handle first
 * has machine information uploaded when required, then reads the machine id, gets a JWT, and sends
 * an authenticated GET to the configured download endpoint with the col number and machine id as
 * query parameters and an api-version header. The JSON body is deserialized into the result model,
 * the number of returned posts is logged, and the result is returned as is.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using Newtonsoft.Json;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Interfaces.Security;
using Telvorix.Core.Infra.Http;
using Telvorix.Core.Infra.Http.Contracts;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Message
{
    public class MessagePullingRepository : IQueryHandler<MessagePullingQueryCompleteVM, MessagePullingResultVM>
    {
        private readonly IAppHttpClient _appHttpClient;
        private readonly IIntegraLogger _logger;
        private readonly IJwtTokenManager _jwtTokenManager;
        private readonly IMachineInfoRepository _machineInfoRepository;

        public MessagePullingRepository(
            IAppHttpClient appHttpClient, 
            IIntegraLogger logger, 
            IJwtTokenManager jwtTokenManager,
            IMachineInfoRepository machineInfoRepository)
        {
            _appHttpClient = appHttpClient ?? throw new ArgumentNullException(nameof(appHttpClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _jwtTokenManager = jwtTokenManager ?? throw new ArgumentNullException(nameof(jwtTokenManager));
            _machineInfoRepository = machineInfoRepository ?? throw new ArgumentNullException(nameof(machineInfoRepository));
        }

        public MessagePullingResultVM Handle(MessagePullingQueryCompleteVM query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            // The upload is waited on to completion first; an exception from it ends Handle before
            // the download request is sent.
            _machineInfoRepository.UploadIfRequiredAsync(
                query.Config.AdmEndpoint,
                query.Config.NumeroCol,
                query.Config.JwtTokenOptions)
                .GetAwaiter()
                .GetResult();

            var machineInfo = _machineInfoRepository.GetInfo();

            // Obtém o token JWT.
            var accessToken = _jwtTokenManager.GetToken(query.Config.JwtTokenOptions).GetAwaiter().GetResult();

            _logger.Debug(GetType().Name, "Consultando servidor...");

            // Monta os parâmetros da URL de consulta.
            var queryParams = HttpUtility.ParseQueryString(string.Empty);
            queryParams["numeroCol"] = query.Config.NumeroCol;
            queryParams["maquinaGuid"] = machineInfo.MachineGuid.ToString();

            // Realiza a requisição ao servidor, lidando com falhas de comunicação.
            var response = HttpRetryHelper.Execute(() =>
            {
                var request = new HttpRequestMessage(HttpMethod.Get, $"{query.Config.Endpoint}/download?{queryParams}");
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                request.Headers.Add("api-version", "4.0");

                return _appHttpClient.Instance.SendAsync(request, query.Config.CancellationToken)
                                              .GetAwaiter()
                                              .GetResult();
            });

            // A non-success status throws HttpRequestException, so the body is not read.
            response.EnsureSuccessStatusCode();
            var responseContent = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            _logger.Debug(GetType().Name, "Deserializando resposta do servidor...");
            // An empty body or a literal null deserializes to null, and that null is returned to
            // the caller unchanged.
            var responseObject = JsonConvert.DeserializeObject<MessagePullingResultVM>(responseContent);

            // A null result and a null or empty Posts all take the no-messages branch.
            if (responseObject != null && responseObject.Posts != null && responseObject.Posts.Any())
            {
                _logger.Info(GetType().Name, $"O servidor retornou {responseObject.Posts.Count()} mensagen(s).");
            }
            else
            {
                _logger.Info(GetType().Name, "O servidor não retornou mensagens.");
            }

            return responseObject;
        }
    }
}
