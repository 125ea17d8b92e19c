namespace Telvorix.Core.Application.Interfaces
{
    /// <summary>
    /// Unidade de trabalho: controla a transação das operações de dados.
    /// </summary>
    public interface IUnitOfWork
    {
        void BeginTransaction();

        void Commit();

        void RollBack();
    }
}
