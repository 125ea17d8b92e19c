/*
 * Log kinds with consecutive values: Warning 1, Info 2, Error 3.
 */
namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums
{
    public enum EnumTipoLog
    {
        /// <summary>
        /// Starting at 1 leaves 0 unnamed, so default(EnumTipoLog) matches no member.
        /// </summary>
        Warning = 1,
        Info = EnumTipoLog.Warning + 1,
        Error = EnumTipoLog.Info + 1
    }
}
