/*
 * Wraps a WindowsServiceStartRequestModel for the handler that returns a
 * WindowsServiceStartResultModel; IsValid passes an empty ValidationResult and adds no rules.
 */
using FluentValidation.Results;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;

namespace Telvorix.Integra.Local.Domain.Health.Command
{
    public class WindowsServiceStartCommand : Command<WindowsServiceStartRequestModel>
    {
        public WindowsServiceStartCommand(WindowsServiceStartRequestModel entity) : base(entity)
        {
        }

        public override bool IsValid() => Validate(new ValidationResult());
    }
}
