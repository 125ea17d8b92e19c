/*
 * Pay-period types of an employee. Each Description attribute holds the display text for that
 * value.
 */
using System.ComponentModel;

namespace Belvevik.Folha.Afastamento.Domain.Entities.Enums
{
    public enum SalarioTipo
    {
        /// <summary>
        /// None is 0, which is the enum default, so an uninitialised SalarioTipo field reads as
        /// None rather than Mensalista.
        /// </summary>
        [Description("None")]
        None = 0,

        [Description("Mensalista")]
        Mensalista = 1,

        [Description("Quinzenalista")]
        Quinzenalista = 2,

        [Description("Semanalista")]
        Semanalista = 3,

        [Description("Diarista")]
        Diarista = 4,

        [Description("Horista")]
        Horista = 5,

        [Description("Tarefeiro")]
        Tarefeiro = 6,

        [Description("Outros")]
        Outros = 7,

        [Description("Aulista/Professor")]
        AulistaProfessor = 8
    }
}
