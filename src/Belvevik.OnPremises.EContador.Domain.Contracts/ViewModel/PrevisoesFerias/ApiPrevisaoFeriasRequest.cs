namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.PrevisoesFerias
{
    public class ApiPrevisaoFeriasRequest
    {
        /// <summary>
        /// Gets or sets the empresa externo identifier.
        /// </summary>
        /// <value>
        /// The empresa externo identifier.
        /// </value>
        public string EmpresaExternoId { get; set; }

        /// <summary>
        /// Gets or sets the funcionario externo identifier.
        /// </summary>
        /// <value>
        /// The funcionario externo identifier.
        /// </value>
        public string FuncionarioExternoId { get; set; }

        /// <summary>
        /// Created up front, so Aquisitivo.De and Aquisitivo.Ate can be set directly. Both stay
        /// strings without date checks.
        /// </summary>
        public ApiPrevisaoFeriasAquisitivo Aquisitivo { get; set; } = new ApiPrevisaoFeriasAquisitivo();

        public string Vencimento { get; set; }

        public string ConcederAte { get; set; }
    }

    /// <summary>
    /// Also used for Usufruido and Aquisitivo in ApiFeriasConfirmarRequest, so a change here alters
    /// both request shapes.
    /// </summary>
    public class ApiPrevisaoFeriasAquisitivo
    {
        public string De { get; set; }
        public string Ate { get; set; }
    }
}
