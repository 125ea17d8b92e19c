/*
 * Transaction control with begin, commit and roll-back steps and a boolean transaction check.
 */
namespace Telvorix.Core.Data.BtrieveClient.Interfaces
{
    public interface IContextManager
    {
        void BeginTransaction();

        bool IsTransaction();

        void Commit();

        void RollBack();
    }
}
