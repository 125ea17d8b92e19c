/*
 * Command identifying a declaration by Id, with the file event and resync count.
 */
namespace Telvorix.AnalirLight.Contracts.Messaging
{
    public class DeclaracaoCommand : ICommand
    {
        public int Id { get; set; }
        public FileEventType fileEventType { get; set; }
        public int ReSyncCount { get; set; }
    }
}
