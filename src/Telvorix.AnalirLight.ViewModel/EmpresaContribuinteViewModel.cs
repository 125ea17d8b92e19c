/*
 * Plain settable properties describing a contributing company, with no behaviour; ProEmpUid and
 * ProEmpCodigo are carried alongside its own ids.
 */
using System;

namespace Telvorix.AnalirLight.ViewModel
{
    public class EmpresaContribuinteViewModel
    {
        public int EmpresaContribuinteId { get; set; }
        public Guid EmpresaContribuinteUid { get; set; }
        public string Nome { get; set; }
        public string Codigo { get; set; }
        public string EmpresaContribuinteDisplayName { get; set; }
        public bool IntegradoGap { get; set; }
        public Guid ProEmpUid { get; set; }
        public short ProEmpCodigo { get; set; }
    }
}
