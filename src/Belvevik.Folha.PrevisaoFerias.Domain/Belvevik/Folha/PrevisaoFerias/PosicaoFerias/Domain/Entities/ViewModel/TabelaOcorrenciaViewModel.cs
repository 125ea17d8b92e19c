/*
 * Occurrence table row: the inherited code plus a description and an official GFIP code, both null
 * unless set.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class TabelaOcorrenciaViewModel : TabelaOcorrenciaBaseViewModel
    {
        public string OcorrenciaDescricao { get; set; }
        public string GfipCodigoOficial { get; set; }
    }
}
