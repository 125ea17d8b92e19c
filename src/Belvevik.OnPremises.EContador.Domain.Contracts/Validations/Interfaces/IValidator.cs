/*
 * Declares a contravariant bool check over a source of type TSource.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Validations.Interfaces
{
    public interface IValidator<in TSource>
    {
        bool Validation(TSource source);
    }
}
