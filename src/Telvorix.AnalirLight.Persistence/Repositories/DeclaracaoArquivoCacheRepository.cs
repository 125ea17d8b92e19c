/*
 * Stores one DeclaracaoArquivoDetail row per imported file in SQLite through the injected
 * IDbConnection, and checks for or creates the table on construction. Every lookup reads the whole
 * table with the connection's Get and filters it in memory, so a failed read behaves like an empty
 * table. Save and Update share one static lock and skip the write when the stored file metadata
 * already matches. SyncDataInCacheDb passes unseen entries through Save.
 */
using System.Collections.Generic;
using System.Linq;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Contracts.Persistence;

namespace Telvorix.AnalirLight.Persistence.Repositories
{
    /// <summary>
    /// Implements the IDeclaracaoArquivoCacheRepository interface. Stores the imported files.
    /// </summary>
    public partial class DeclaracaoArquivoCacheRepository : IDeclaracaoArquivoCacheRepository
    {
        public DeclaracaoArquivoCacheRepository(IDbConnection connection)
        {
            // The connection must be stored before InitializeDataBase runs, since the table check
            // queries it.
            this.connectionInstance = connection;
            this.InitializeDataBase();
        }

        /// <summary>
        /// Counts sqlite_master entries of type table whose name equals typeof(T).ToString(), the
        /// namespace-qualified type name, and reports true when the count is above zero.
        /// </summary>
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
            var DeclaracaoArquivoDetailTableExists = this.IsTableExists<DeclaracaoArquivoDetail>();
            if (DeclaracaoArquivoDetailTableExists == false)
                this.connectionInstance.CreateTable<DeclaracaoArquivoDetail>();
        }

        /// <summary>
        /// With no file name the match is year plus CPF. With a file name it is year plus
        /// ArquivoNome, and the CPF is ignored. Returns the first match or null.
        /// </summary>
        public DeclaracaoArquivoDetail Get(int anoExercicio, string declaranteCPF, string fileName = null)
        {
            var DeclaracaoArquivoDetail = new DeclaracaoArquivoDetail();
            if (string.IsNullOrEmpty(value: fileName))
            {
                DeclaracaoArquivoDetail = this.connectionInstance
                                               .Get<DeclaracaoArquivoDetail>()
                                               .FirstOrDefault(c => c.AnoExercicio == anoExercicio
                                                            && c.Cpf == declaranteCPF);
            }
            else
            {
                DeclaracaoArquivoDetail = this.connectionInstance
                                               .Get<DeclaracaoArquivoDetail>()
                                               .FirstOrDefault(c => c.AnoExercicio == anoExercicio
                                                            && c.ArquivoNome == fileName);
            }
            if (DeclaracaoArquivoDetail != null)
                return DeclaracaoArquivoDetail;

            return null;
        }

        /// <summary>
        /// Static, so Save and Update are serialized across every instance of this repository, and
        /// their read-then-write steps never interleave.
        /// </summary>
        private static object wLock = new object();

        /// <summary>
        /// <return>
        /// 0 when the stored version is up to date, Id of the DeclaracaoArquivoDetail otherwise
        /// </return>
        /// </summary>
        public int Save(DeclaracaoArquivoDetail obj)
        {
            lock (wLock)
            {
                // A row is identified by year and CPF. If none is found the object is inserted,
                // and the value returned is obj.Id as it stands after Insert.
                var DeclaracaoArquivoDetail = this.connectionInstance
                    .Get<DeclaracaoArquivoDetail>()
                    .FirstOrDefault(c => c.AnoExercicio == obj.AnoExercicio
                    && c.Cpf == obj.Cpf);
                if (DeclaracaoArquivoDetail == null)
                {
                    this.connectionInstance.Insert(obj: obj);
                    return obj.Id;
                }

                // When update date, file name, creation date and path all match, nothing is
                // written and 0 is returned, even if other fields differ. For example, a call that
                // only changes Email leaves the stored Email as it was.
                if (DeclaracaoArquivoDetail.DataArquivoAtualizacao == obj.DataArquivoAtualizacao
                    && DeclaracaoArquivoDetail.ArquivoNome == obj.ArquivoNome
                    && DeclaracaoArquivoDetail.DataArquivoCriacao == obj.DataArquivoCriacao
                    && DeclaracaoArquivoDetail.Path == obj.Path)
                {
                    return 0;
                }

                // Otherwise the incoming values are copied onto the stored row and that row is
                // written. DataArquivoCriacao and IsCheckedToSync are not among the copied fields,
                // so they keep their stored values.
                DeclaracaoArquivoDetail.DataArquivoAtualizacao = obj.DataArquivoAtualizacao;
                DeclaracaoArquivoDetail.ArquivoNome = obj.ArquivoNome;
                DeclaracaoArquivoDetail.Path = obj.Path;
                DeclaracaoArquivoDetail.Apelido = obj.Apelido;
                DeclaracaoArquivoDetail.Nome = obj.Nome;
                DeclaracaoArquivoDetail.NumReciboTransmitido = obj.NumReciboTransmitido;
                DeclaracaoArquivoDetail.Email = obj.Email;
                DeclaracaoArquivoDetail.Cpf = obj.Cpf;
                DeclaracaoArquivoDetail.DDD = obj.DDD;
                DeclaracaoArquivoDetail.Celular = obj.Celular;
                DeclaracaoArquivoDetail.AnoExercicio = obj.AnoExercicio;
                DeclaracaoArquivoDetail.DataNascimento = obj.DataNascimento;
                this.connectionInstance.Update(obj: DeclaracaoArquivoDetail);


                return DeclaracaoArquivoDetail.Id;
            }
        }

        public int Update(DeclaracaoArquivoDetail obj)
        {
            lock (wLock)
            {
                var DeclaracaoArquivoDetail = this.connectionInstance
                    .Get<DeclaracaoArquivoDetail>()
                    .FirstOrDefault(c => c.Id == obj.Id);
                if (DeclaracaoArquivoDetail != null)
                {
                    // Same comparison as Save plus IsCheckedToSync, so toggling only that flag
                    // still triggers a write.
                    if (DeclaracaoArquivoDetail.DataArquivoAtualizacao == obj.DataArquivoAtualizacao
                    && DeclaracaoArquivoDetail.ArquivoNome == obj.ArquivoNome
                    && DeclaracaoArquivoDetail.DataArquivoCriacao == obj.DataArquivoCriacao
                    && DeclaracaoArquivoDetail.Path == obj.Path
                    && obj.IsCheckedToSync == DeclaracaoArquivoDetail.IsCheckedToSync)
                    {
                        return 0;
                    }
                    // Unlike Save, this writes the passed object as a whole rather than merging it
                    // into the stored row, and returns the connection's Update result.
                    return this.connectionInstance.Update(obj: obj);
                }

                return 0;
            }
        }



        public List<DeclaracaoArquivoDetail> GetAll()
        {
            return this.connectionInstance.Get<DeclaracaoArquivoDetail>();
        }

        public DeclaracaoArquivoDetail Get(int id)
        {
            var DeclaracaoArquivoDetail = this.connectionInstance
                                          .Get<DeclaracaoArquivoDetail>()
                                          .FirstOrDefault(c => c.Id == id);
            if (DeclaracaoArquivoDetail != null)
                return DeclaracaoArquivoDetail;

            return null;
        }

        /// <summary>
        /// The Where is deferred: it filters the list read at call time and is evaluated when the
        /// caller enumerates the result.
        /// </summary>
        public IEnumerable<DeclaracaoArquivoDetail> GetAllCheckedToSync()
        {
            var DeclaracaoArquivosDetails = this.connectionInstance
                                          .Get<DeclaracaoArquivoDetail>()
                                          .Where(c => c.IsCheckedToSync);
            if (DeclaracaoArquivosDetails != null)
                return DeclaracaoArquivosDetails;

            return null;
        }

        public int Delete(DeclaracaoArquivoDetail declaracaoDetail)
        {
            // Any exception is swallowed and reported as 0.
            try
            {
                var result = this.connectionInstance.Delete(obj: declaracaoDetail);
                return result;
            }
            catch (System.Exception e)
            {
                var message = e.Message;
                return 0;
            }
        }

        /// <summary>
        /// The list must not be null, because foreach over null throws. An entry counts as already
        /// stored only on an exact match of year, CPF, file name and update date. The table is
        /// re-read on each iteration, so rows saved earlier in the loop are seen.
        /// </summary>
        public void SyncDataInCacheDb(List<DeclaracaoArquivoDetail> declaracaoDetails)
        {
            foreach (var declaracaoDetail in declaracaoDetails)
            {
                var foundItem = this.connectionInstance
                    .Get<DeclaracaoArquivoDetail>()
                    .FirstOrDefault(c => c.AnoExercicio == declaracaoDetail.AnoExercicio
                    && c.Cpf == declaracaoDetail.Cpf
                    && c.ArquivoNome == declaracaoDetail.ArquivoNome
                    && c.DataArquivoAtualizacao == declaracaoDetail.DataArquivoAtualizacao);

                if (foundItem == null)
                {
                    // Save matches on year and CPF only. For example, stored (year Y, CPF A, file
                    // a, date d1) plus incoming (Y, A, a, d2) ends as one row with d2, not two
                    // rows.
                    this.Save(obj: declaracaoDetail);
                }
            }
        }

        public int DeleteAll()
        {
            try
            {
                // Removes every row of the DeclaracaoArquivoDetail table. The method returns
                // whatever ExecuteScalar yields, or 0 if any exception is thrown.
                string query = "DELETE FROM DeclaracaoArquivoDetail";
                var result = this.connectionInstance.ExecuteScalar<int>(query: query, args: new object[0]);
                return result;
            }
            catch (System.Exception e)
            {
                var message = e.Message;
                return 0;
            }
        }
    }
}
