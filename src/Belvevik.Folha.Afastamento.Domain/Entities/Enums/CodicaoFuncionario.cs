/*
 * Employee status values. Each Description attribute carries the Portuguese text shown for that
 * status.
 */
using System.ComponentModel;

namespace Belvevik.Folha.Afastamento.Domain.Entities.Enums
{
    public enum CodicaoFuncionario
    {
        /// <summary>
        /// Ativo is 0, which is the default value for this enum, so an unset field reads as active.
        /// </summary>
        [Description("Ativo")]
        Ativo = 0,

        [Description("Desligado")]
        Desligado = 1,

        [Description("Custódia do INSS")]
        SobCustodiaInss = 2,

        [Description("Custódia do Seguro")]
        SobCustodiaSeguro = 3,

        [Description("Auxílio Maternidade")]
        AuxiliMaternidade = 4,

        [Description("Custódia do Exército")]
        SobCustodiaExercito = 5,

        [Description("Jogador Emprestado")]
        JogadorEmprestado = 6
    }
}
