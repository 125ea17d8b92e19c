/*
 * Declares a parameterless IsValid check, so what is checked is not passed in.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Validations.Interfaces
{
    public interface IValidatorAutomacao
    {
        bool IsValid();
    }
}
