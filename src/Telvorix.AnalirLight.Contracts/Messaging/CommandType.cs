/*
 * Command kinds: create or cancel, numbered zero and one.
 */
namespace Telvorix.AnalirLight.Contracts.Messaging
{
    public enum CommandType
    {
        Create,
        Cancel
    }
}
