/*
 * Carries a PurgeModel to its handler; IsValid passes a new, empty ValidationResult and adds no
 * rules of its own.
 */
using FluentValidation.Results;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;

namespace Telvorix.Integra.Local.Domain.Health.Command
{
    public class DatabasesPurgeCommand : Command<PurgeModel>
    {
        public DatabasesPurgeCommand(PurgeModel entity) : base(entity)
        {
        }

        public override bool IsValid() => Validate(new ValidationResult());
    }
}
