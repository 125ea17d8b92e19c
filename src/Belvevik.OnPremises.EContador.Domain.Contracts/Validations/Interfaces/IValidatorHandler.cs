/*
 * Declares a bool check whose source type is chosen per call, not per handler.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Validations.Interfaces
{
    public interface IValidatorHandler
    {
        bool Validation<TSource>(TSource source);
    }
}
