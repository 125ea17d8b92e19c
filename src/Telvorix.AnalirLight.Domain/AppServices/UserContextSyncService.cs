/*
 * Keeps the signed-in user's context in local storage and passes two calls through to the
 * user-context HTTP client. SyncAsync replaces every stored UserContext with the given one, and
 * FileResyncSchedulerService later reads that context back with FirstOrDefault.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Contracts.Services;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.Data.Models;
using Telvorix.AnalirLight.Messaging;

namespace Telvorix.AnalirLight.Domain.AppServices
{
    public class UserContextSyncService : IDataSyncService<UserContext>
    {
        private readonly IHttpServiceClient<UserContextClientInitializer> _client;
        private readonly IRepository _repository;
        private readonly ILogger _logger;

        public UserContextSyncService(IHttpServiceClient<UserContextClientInitializer> client,
                                        IRepository repository, ILogger logger)
        {
            _client = client;
            _repository = repository;
            _logger = logger;
        }

        public void SyncAsync(UserContext userContext)
        {
            // Deleting first means a later FirstOrDefault over UserContext returns this context
            // rather than an older one.
            _repository.DeleteAll<UserContext>();
            _repository.Save(userContext);
        }

        public void ClearAuthToken()
        {
            _client.ClearAuthToken();
        }

        public async Task<int> GetPermittedAnoExercicio()
        {
            // Returns the integer carried in the response's data field as the permitted exercise
            // year.
            var response = await _client.InvokeAsync<ApiResponse<int>>("GetPermittedAnoExercicio",
                    HttpMethod.Get).ConfigureAwait(false);

            return response.data.Value;
        }
    }
}
