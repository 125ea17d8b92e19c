/*
 * Repository contract for cached declaration file rows: save, update, lookup by key or by fiscal
 * year and CPF, listing all rows or those checked to sync, deleting, and bulk syncing a list into
 * the cache database.
 */
using Telvorix.AnalirLight.Contracts.Core;
using System.Collections.Generic;

namespace Telvorix.AnalirLight.Contracts.Persistence
{
    public interface IDeclaracaoArquivoCacheRepository
    {
        int Save(DeclaracaoArquivoDetail obj);
        int Update(DeclaracaoArquivoDetail obj);
        DeclaracaoArquivoDetail Get(int id);
        /// <summary>
        /// The file name is optional and defaults to null.
        /// </summary>
        DeclaracaoArquivoDetail Get(int anoExercicio, string declaranteCPF, string fileName = null);
        List<DeclaracaoArquivoDetail> GetAll();
        IEnumerable<DeclaracaoArquivoDetail> GetAllCheckedToSync();
        int Delete(DeclaracaoArquivoDetail declaracaoDetail);
        void SyncDataInCacheDb(List<DeclaracaoArquivoDetail> declaracaoDetails);
        int DeleteAll();
    }
}
