/*
 * Names the five ways a leave can fall relative to a calculation period.
 */
namespace Belvevik.Folha.Afastamento.Domain.Entities.Enums
{
    public enum AfastamentoCalculo
    {
        Integral = 0,
        Inicio = 1,
        Fim = 2,
        InicioEFim = 3,
        Anterior = 4
    }
}
