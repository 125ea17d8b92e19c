/*
 * Lists employee conditions, each with a Portuguese Description label, starting at Ativo with
 * value 0.
 */
using System.ComponentModel;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Enums
{
    public enum CondicaoFuncionario
    {
        [Description("Ativo")]
        Ativo,

        [Description("Desligado")]
        Desligado,

        [Description("Custódia do INSS")]
        SobCustodiaInss,

        [Description("Custódia do Seguro")]
        SobCustodiaSeguro,

        [Description("Auxílio Maternidade")]
        AuxiliMaternidade,

        [Description("Custódia do Exército")]
        SobCustodiaExercito,

        [Description("Jogador Emprestado")]
        JogadorEmprestado,
        /// <summary>
        /// Inativo is an alias with the same value as Desligado, so the two compare equal. Inativo
        /// carries no Description attribute.
        /// </summary>
        Inativo = Desligado,
    }
}
