/*
 * Reads absence occurrences through two injected repositories and maps them into
 * ProntuarioViewModel lists. Each public method first checks its arguments; when one is missing it
 * logs to the notification service and returns an empty list. It then points the repositories at
 * the "\GPS\" and "\TemplateBTR\" subfolders before reading. The repositories keep those folder
 * properties between calls, so they are set again before every read. Anteriores adds filters by
 * family and a 60-day window, and skips items already linked as the previous occurrence.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Prontuario;
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using Belvevik.Folha.Afastamento.Domain.Errors;
using Belvevik.Folha.Afastamento.Domain.Extensions;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Folha.Afastamento.Domain.Implementations
{
    public class ProntuarioService : IProntuarioService
    {
        private readonly IGpsProOcorrenciasRepository _gpsProOcorrenciasRepository;
        private readonly IGpsFunc04Repository _gpsFunc04Repository;
        private readonly INotificacaoErrosService _notificacaoErrosService;

        public ProntuarioService(IGpsProOcorrenciasRepository gpsProOcorrenciasRepository, IGpsFunc04Repository gpsFunc04Repository, INotificacaoErrosService notificacaoErrosService)
        {
            _gpsProOcorrenciasRepository = gpsProOcorrenciasRepository;
            _gpsFunc04Repository = gpsFunc04Repository;
            _notificacaoErrosService = notificacaoErrosService;
        }

        /// <summary>
        /// Returns CustodiaInss() then AcidenteTrabalho() from the occurrence model. The list is
        /// empty when an argument is empty or GetModel yields null.
        /// </summary>
        public IEnumerable<string> OcorrenciasOficiais(string dirG, string dirP)
        {
            var itens = new List<string>();

            if (string.IsNullOrEmpty(dirG) || string.IsNullOrEmpty(dirP))
            {
                _notificacaoErrosService.Adicionar($"{GetType().Name}-OcorrenciasOficiais()", MensagensRC.ParametrosInvalidos);
                return itens;
            }

            // Plain concatenation with backslashes; a base that already ends in a backslash
            // produces a doubled separator.
            var diretorioGps = dirG + @"\GPS\";
            var diretorioTemplate = dirP + @"\TemplateBTR\";

            // Must be set before GetModel, because the repository holds the folders as state.
            _gpsProOcorrenciasRepository.DiretorioGps = diretorioGps;
            _gpsProOcorrenciasRepository.DiretorioTemplate = diretorioTemplate; 

            var model = _gpsProOcorrenciasRepository.GetModel();

            if (model == null)
            {
                return itens;
            }
            
            itens.Add(model.CustodiaInss());
            itens.Add(model.AcidenteTrabalho());

            return itens;
        }

        /// <summary>
        /// Lists every occurrence linked to the identifier, unfiltered and in repository order.
        /// </summary>
        public IEnumerable<ProntuarioViewModel> Historico(string dirG, string dirP, string identificador)
        {
            var itens = new List<ProntuarioViewModel>();

            if (string.IsNullOrEmpty(dirG) || string.IsNullOrEmpty(dirP) || string.IsNullOrEmpty(identificador))
            {
                _notificacaoErrosService.Adicionar($"{GetType().Name}-Historico()", MensagensRC.ParametrosInvalidos);
                return itens;
            }

            var diretorioGps = dirG + @"\GPS\";
            var diretorioTemplate = dirP + @"\TemplateBTR\";

            _gpsFunc04Repository.DirGps = diretorioGps;
            _gpsFunc04Repository.DirTemplates = diretorioTemplate;

            var result = _gpsFunc04Repository.RetornarOcorrenciasVinculadas(identificador);

            if (result == null)
            {
                return itens;
            }

            foreach (var item in result)
            {
                // An empty or non-numeric TotalDays leaves totalDias at 0 instead of throwing.
                int.TryParse(item.TotalDias, out var totalDias);

                itens.Add(new ProntuarioViewModel
                {
                    CodigoCid = item.CodigoCid.Trim(),
                    DataInicio = item.OcorrenciaInicio.ConverterFormatoData(),
                    Datafim = item.OcorrenciaFim.ConverterFormatoData(),
                    OcorrenciaId=item.NumeroIdentificacao.Trim(),
                    OcorrenciaCodigo = item.OcorrenciaCodigo.Trim(),
                    OcorrenciaDescricao = item.OcorrenciaDescricaoMotivo,
                    DiasAfastamento = totalDias
                });
            }

            return itens;
        }

        /// <summary>
        /// Returns earlier occurrences of the same family as ocorrenciaCodigo that end no more than
        /// 60 days before periodoInicial.
        /// </summary>
        public IEnumerable<ProntuarioViewModel> Anteriores(string dirG, string dirP, string empresaCodigo, string funcionarioCodigo, string ocorrenciaCodigo, DateTime periodoInicial)
        {
            var itens = new List<ProntuarioViewModel>();

            if (string.IsNullOrEmpty(dirG) || string.IsNullOrEmpty(dirP) || string.IsNullOrEmpty(empresaCodigo) ||
                string.IsNullOrEmpty(funcionarioCodigo) || string.IsNullOrEmpty(ocorrenciaCodigo) ||
                periodoInicial.Date == Domain.Entities.Enums.Constantes.DataInvalida.Date)
            {
                _notificacaoErrosService.Adicionar($"{GetType().Name}-Anteriores()", MensagensRC.ParametrosInvalidos);
                return itens;
            }

            var diretorioGps = dirG + @"\GPS\";
            var diretorioTemplate = dirP + @"\TemplateBTR\";

            _gpsProOcorrenciasRepository.DiretorioGps = diretorioGps;
            _gpsProOcorrenciasRepository.DiretorioTemplate = diretorioTemplate;

            var model = _gpsProOcorrenciasRepository.GetModel();

            // Look-back window: for a periodoInicial of 10 March 2024 this is 10 January 2024. An
            // occurrence ending 9 January is dropped, and one ending 10 January is kept.
            var periodoInicialProrrogado = periodoInicial.AddDays(-60);

            // A requested code that is not official ends the search before any employee history is
            // read.
            if (model == null || !model.VerificarOcorreciasOficiais(ocorrenciaCodigo))
            {
                return itens;
            }

            // Fixes the family that later items must match: AcidenteTrabalho codes if the
            // requested code is one, otherwise CustodiaInss codes.
            var temAcidenteDoTrabalho = model.VerificarAcidenteTrabalho(ocorrenciaCodigo);

            _gpsFunc04Repository.DirGps = diretorioGps;
            _gpsFunc04Repository.DirTemplates = diretorioTemplate;

            var result = _gpsFunc04Repository.RetornarOcorrenciasAnteriores(empresaCodigo, funcionarioCodigo, ocorrenciaCodigo, periodoInicial);

            if (result == null || !result.Any())
            {
                return itens;
            }

            var id = string.Empty;

            foreach (var item in result)
            {
                var detalhe = item.OcorrenciaFim.ConverterFormatoData();

                // Valida is written back onto each repository item, so those objects carry the
                // filter outcome.
                item.Valida = detalhe.Date >= periodoInicialProrrogado;

                if (!item.Valida)
                {
                    continue;
                }

                item.Valida = temAcidenteDoTrabalho ? model.VerificarAcidenteTrabalho(item.OcorrenciaCodigo) : 
                                                      model.VerificarCustodiaInss(item.OcorrenciaCodigo);

                if (!item.Valida)
                {
                    continue;
                }

                // id holds the last non-blank OcorrenciaAnterior among items that passed both
                // filters. For example, item 5 linking to 3 is added and id becomes 3; the next
                // valid item, numbered 3, matches id and is skipped. The comparison uses the
                // untrimmed number.
                var diferente = id != item.NumeroIdentificacao;

                // id is updated before the skip check, so a skipped item still passes its own link
                // on to the next item.
                id = string.IsNullOrWhiteSpace(item.GpsFunc04Compl.OcorrenciaAnterior) ? id : item.GpsFunc04Compl.OcorrenciaAnterior;

                if (!diferente)
                {
                    continue;
                }

                int.TryParse(item.TotalDias, out var totalDias);

                itens.Add(new ProntuarioViewModel
                {
                    CodigoCid = item.CodigoCid.Trim(),
                    DataInicio = item.OcorrenciaInicio.ConverterFormatoData(),
                    Datafim = item.OcorrenciaFim.ConverterFormatoData(),
                    OcorrenciaId = item.NumeroIdentificacao.Trim(),
                    OcorrenciaCodigo = item.OcorrenciaCodigo.Trim(),
                    OcorrenciaDescricao = item.OcorrenciaDescricaoMotivo,
                    DiasAfastamento = totalDias
                });
            }

            return itens;
        }
    }
}
