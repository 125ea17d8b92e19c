/*
 * POST endpoint that adds a batch of messages for sending. Each controller instance checks
 * WebAdmEndpoint when it is constructed. If the setting is not an absolute URI, the instance
 * records an error, and every Post on it answers 500 without calling the send service. Otherwise
 * the parsed endpoint and the token options form the config sent with each batch.
 */
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class MessageSendController : ApiController
    {
        private readonly IMessageAddForSendingAppService _appService;
        private readonly MessageAddForSendingConfigVM _config;
        /// <summary>
        /// When this is true, _config is left null and Post never reaches the service.
        /// </summary>
        private readonly bool _initError;
        private readonly string _initErrorMessage;

        public MessageSendController(IMessageAddForSendingAppService appService)
        {
            _appService = appService ?? throw new ArgumentNullException(nameof(appService));

            // An empty or relative value such as "api/adm" fails here, because an absolute URI is
            // required.
            if(!Uri.TryCreate(AppConfig.Instance.WebAdmEndpoint, UriKind.Absolute, out Uri admEndpoint))
            {
                _initErrorMessage = "WebAdmEndpoint não configurado.";
                _initError = true;

                IntegraLogger.Instance.Error(GetType().Name, _initErrorMessage);
            }

            if(!_initError)
            {
                _config = new MessageAddForSendingConfigVM
                {
                    JwtTokenOptions = AppConfig.Instance.JwtTokenOptions,
                    AdmEndpoint = admEndpoint
                };
            }
        }

        public async Task<IHttpActionResult> Post(IEnumerable<MessageAddForSendingVM> vm)
        {
            if(_initError)
                return InternalServerError(new IntegraException(_initErrorMessage));

            // The batch is passed on as received, together with the config built in the
            // constructor.
            var results = await _appService.Send(new MessageAddForSendingCompleteVM
            {
                Config = _config,
                Data = vm
            }).ConfigureAwait(false);

            return Ok(results);
        }
    }
}
