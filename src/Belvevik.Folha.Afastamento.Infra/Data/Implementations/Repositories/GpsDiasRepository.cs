/*
 * Loads the single GPS-days record from GPSDIAS.BTR in the directory set in DiretorioGps, using
 * the layout from DiretorioTemplate. The caller gets the first record read, or null when the file
 * has none. Any failure also returns null after a notification is sent.
 */
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using Belvevik.Folha.Afastamento.Domain.Errors;
using Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories;
using System;
using System.Linq;

namespace Belvevik.Folha.Afastamento.Infra.Data.Implementations.Repositories
{
    public class GpsDiasRepository : IGpsDiasRepository
    {
        /// <summary>
        /// Both this and DiretorioTemplate must be non-empty before GetModel runs, or the call
        /// returns null.
        /// </summary>
        public string DiretorioGps { get; set; }
        public string DiretorioTemplate { get; set; }

        private readonly IContextManager _contextManager;
        private readonly INotificacaoErrosService _notificacaoErrosService;

        public GpsDiasRepository(IContextManager contextManager, INotificacaoErrosService notificacaoErrosService)
        {
            _contextManager = contextManager;
            _notificacaoErrosService = notificacaoErrosService;
        }

        /// <summary>
        /// A null result can mean either an empty file or an error; only the notification service
        /// tells the two apart.
        /// </summary>
        public GpsDiasViewModel GetModel()
        {
            try
            {
                if (string.IsNullOrEmpty(DiretorioGps) || string.IsNullOrEmpty(DiretorioTemplate))
                {
                    throw new ArgumentException(MensagensRC.ParametrosInvalidos);
                }

                var options = new BtrOptions
                {
                    FileName = "GPSDIAS.BTR",
                    Path = DiretorioGps,
                    PathConfig = DiretorioTemplate,
                    Template = "GPSDIAS.DIR"
                };

                // No filter is applied, so every record is read even though only the first one is
                // used.
                var model = BtrManager.Initialize(options, _contextManager)
                        .CreateIfNotExists()
                        .Select<GpsDiasViewModel>()
                        .GetAsync();

                return model.FirstOrDefault();
            }
            catch (Exception ex)
            {
                // The exception message is recorded under the class name plus "-Get()", and the
                // exception does not propagate.
                _notificacaoErrosService.Adicionar(this.GetType().Name + "-Get()", ex.Message);

                return null;
            }
        }
    }
}
