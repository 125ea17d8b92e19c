/*
 * Persists one DeclaracaoArquivoSincronizarDetail row per year and CPF through the injected
 * IDbConnection, and checks for or creates the table on construction. Save inserts or updates that
 * row under a static lock, tracking sync status, retry count, and first and last sync times. Reads
 * load the whole table and filter it in memory.
 */
using System.Collections.Generic;
using System.Linq;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Contracts.Persistence;

namespace Telvorix.AnalirLight.Persistence.Repositories
{
    public partial class DeclaracaoArquivoSincronizarRepository : IDeclaracaoArquivoSincronizarRepository
    {
        public DeclaracaoArquivoSincronizarRepository(IDbConnection connection)
        {
            connectionInstance = connection;
            this.InitializeDataBase();
        }

        public bool IsTableExists<T>()
        {
            var tableName = typeof(T).ToString();
            var query = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = ?";
            var result = this.connectionInstance.ExecuteScalar<int>(
                query: query,
                args: new object[] { tableName });
            var tableExists = result > 0;
            return tableExists;
        }

        private void InitializeDataBase()
        {
            var declaracaoArquivoTableExists = this.IsTableExists<DeclaracaoArquivoSincronizarDetail>();
            if (declaracaoArquivoTableExists == false)
                this.connectionInstance.CreateTable<DeclaracaoArquivoSincronizarDetail>();
        }

        /// <summary>
        /// Returns the first row matching year and CPF, or null.
        /// </summary>
        public DeclaracaoArquivoSincronizarDetail Get(int anoExercicio, string declaranteCPF)
        {
            var declaracaoArquivoSincronizarDetail = new DeclaracaoArquivoSincronizarDetail();
            declaracaoArquivoSincronizarDetail = this.connectionInstance
                                           .Get<DeclaracaoArquivoSincronizarDetail>()
                                           .FirstOrDefault(c => c.AnoExercicio == anoExercicio
                                                        && c.Cpf == declaranteCPF);
            if (declaracaoArquivoSincronizarDetail != null)
                return declaracaoArquivoSincronizarDetail;

            return null;
        }

        /// <summary>
        /// This is a separate static lock from the cache repository's, so the two repositories do
        /// not block each other.
        /// </summary>
        private static object wLock = new object();

        public int Save(DeclaracaoArquivoSincronizarDetail obj)
        {
            // Rows without a CPF or with year 0 are rejected with 0 before the lock is taken or
            // the table is read.
            if (string.IsNullOrEmpty(value: obj.Cpf)
                || obj.AnoExercicio == 0)
                return 0;

            lock (wLock)
            {
                var declaracaoArquivoSincronizarDetail = this.connectionInstance
                    .Get<DeclaracaoArquivoSincronizarDetail>()
                    .FirstOrDefault(predicate: c => c.AnoExercicio == obj.AnoExercicio
                    && c.Cpf == obj.Cpf);
                if (declaracaoArquivoSincronizarDetail == null)
                {
                    // On insert the passed object is changed: its AtualizadoPor value moves to
                    // CriacaoPor and AtualizadoPor is then cleared. The return is the connection's
                    // Insert result, not an Id.
                    obj.CriacaoPor = obj.AtualizadoPor;
                    obj.AtualizadoPor = string.Empty;
                    return this.connectionInstance.Insert(obj: obj);
                }

                declaracaoArquivoSincronizarDetail.Status = obj.Status;
                declaracaoArquivoSincronizarDetail.retryCount = obj.retryCount;
                // PrimeiraDataSincronizar is filled only while empty, so it keeps the first sync
                // time. Saves with last times t1 then t2 leave first = t1 and last = t2.
                declaracaoArquivoSincronizarDetail.PrimeiraDataSincronizar = string.IsNullOrEmpty(value: declaracaoArquivoSincronizarDetail.PrimeiraDataSincronizar)
                    ? obj.UltimaDataSincronizar : declaracaoArquivoSincronizarDetail.PrimeiraDataSincronizar;
                declaracaoArquivoSincronizarDetail.UltimaDataSincronizar = obj.UltimaDataSincronizar;
                declaracaoArquivoSincronizarDetail.AtualizadoPor = obj.AtualizadoPor;

                // Returns the connection's Update result. Other stored fields, including
                // CriacaoPor, stay unchanged.
                return this.connectionInstance.Update(obj: declaracaoArquivoSincronizarDetail);
            }
        }

        public List<DeclaracaoArquivoSincronizarDetail> GetAll()
        {
            return this.connectionInstance.Get<DeclaracaoArquivoSincronizarDetail>();
        }
    }
}
