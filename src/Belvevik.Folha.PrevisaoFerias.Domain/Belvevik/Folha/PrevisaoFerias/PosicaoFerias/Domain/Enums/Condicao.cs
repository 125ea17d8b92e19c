/*
 * Employment condition of an employee, numbered 0 to 6: active, dismissed, under INSS or insurance
 * custody, on maternity leave, under army custody, or a loaned player. The Description attributes
 * give Portuguese display text.
 */
using System.ComponentModel;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums
{
    public enum Condicao : int
    {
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
        JogadorEmprestado = 6,
    }
}
