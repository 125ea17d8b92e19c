/*
 * Loads one employee from GPSFUNCIONARIO by company and employee code and attaches the company row
 * from PRGEMPRESA, both read through BtrManager with files created when missing. Both folders must
 * be set before GetModel; any failure, including the ArgumentException for empty folders thrown
 * inside the try, is recorded in the notification service and yields null.
 */
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using Belvevik.Folha.Afastamento.Domain.Errors;
using Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories;
using System;
using System.Linq;

namespace Belvevik.Folha.Afastamento.Infra.Data.Implementations.Repositories
{
    public class GpsFuncionarioRepository : IGpsFuncionarioRepository
    {
        public string DiretorioGps { get; set; }
        public string DiretorioTemplate { get; set; }

        private readonly IContextManager _contextManager;
        private readonly INotificacaoErrosService _notificacaoErrosService;

        public GpsFuncionarioRepository(IContextManager contextManager, INotificacaoErrosService notificacaoErrosService)
        {
            _contextManager = contextManager;
            _notificacaoErrosService = notificacaoErrosService;
        }

        /// <summary>
        /// Returns null when the employee is absent or a read fails; when several rows match, the
        /// first returned is used.
        /// </summary>
        public GpsFuncionarioViewModel GetModel(string empresaCodigo, string funcionarioCodigo)
        {
            try
            {
                if (string.IsNullOrEmpty(DiretorioGps) || string.IsNullOrEmpty(DiretorioTemplate))
                {
                    throw new ArgumentException(MensagensRC.ParametrosInvalidos);
                }

                var model = BtrManager.Initialize(Options("GPSFUNCIONARIO"), _contextManager)
                        .CreateIfNotExists()
                        .Select<GpsFuncionarioViewModel>()
                        .Where(w => w.EmpresaCodigo, BtrOperator.Equal, empresaCodigo, FieldDefinition.E_STRING)
                        .And(a => a.FuncionarioCodigo, BtrOperator.Equal, funcionarioCodigo, FieldDefinition.E_STRING)
                        .GetAsync()
                        .FirstOrDefault();

                // An unknown employee returns here, before the company file is opened.
                if (model == null)
                    return null;

                // Without a company row Empresa becomes an empty PrgEmpresaViewModel, so a
                // returned model always has a non-null Empresa.
                model.Empresa = BtrManager.Initialize(Options("PRGEMPRESA"), _contextManager)
                        .CreateIfNotExists()
                        .Select<PrgEmpresaViewModel>()
                        .Where(w => w.CodigoEmpresa, BtrOperator.Equal, empresaCodigo, FieldDefinition.E_STRING)
                        .GetAsync()
                        .FirstOrDefault() ?? new PrgEmpresaViewModel();

                return model;
            }
            catch (Exception ex)
            {
                _notificacaoErrosService.Adicionar(this.GetType().Name + "-Get()", ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Both files share the configured folders; only the names differ, as arquivo.BTR and
        /// arquivo.DIR.
        /// </summary>
        private BtrOptions Options(string arquivo) => new BtrOptions
        {
            FileName = arquivo + ".BTR",
            Path = DiretorioGps,
            PathConfig = DiretorioTemplate,
            Template = arquivo + ".DIR"
        };
    }
}
