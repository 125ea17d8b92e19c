/*
 * Kinds of file system change: creation, deletion, rename and content change.
 */
namespace Telvorix.AnalirLight.Contracts
{
    public enum FileEventType
    {
        FileCreated,
        FileDeleted,
        FileRename,
        FileChange
    }
}
