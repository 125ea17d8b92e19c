/*
 * Passes validation to whichever IValidator<TSource> the container resolves and returns that
 * validator's verdict unchanged.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Validations.Interfaces;
using Telvorix.Core.Domain.Interfaces.Config;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Validations
{
    public class ValidatorHandler : IValidatorHandler
    {
        readonly IContainer _container;

        public ValidatorHandler(IContainer container)
        {
            _container = container;
        }

        public bool Validation<TSource>(TSource source)
        {
           return _container.GetService<IValidator<TSource>>().Validation(source);
        }
    }
}
