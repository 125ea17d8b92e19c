/*
 * Shared message text for the ArgumentException thrown on missing parameters.
 */
namespace Belvevik.Folha.Afastamento.Domain.Errors
{
    public static class MensagensRC
    {
        public const string ParametrosInvalidos = "Parâmetros inválidos.";
    }
}
