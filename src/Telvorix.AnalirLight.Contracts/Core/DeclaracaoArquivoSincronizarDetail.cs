/*
 * SQLite-mapped record of sync state for one declarant and fiscal year, tracking who created or
 * updated it, first and last sync times, status and retry count.
 */
using SQLite;

namespace Telvorix.AnalirLight.Contracts.Core
{
    public class DeclaracaoArquivoSincronizarDetail
    {
        /// <summary>
        /// SQLite assigns this key on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int AnoExercicio { get; set; }
        public string Cpf { get; set; }
        public string CriacaoPor { get; set; }        
        public string AtualizadoPor { get; set; }     
        public string PrimeiraDataSincronizar { get; set; }     
        public string UltimaDataSincronizar { get; set; }     
        public string Status { get; set; }        
        public int retryCount { get; set; }        
        public bool IsCheckedToSync { get; set; }
        public string Nome { get; set; }

        /// <summary>
        /// Ignore keeps this flag out of the table; it starts as true on each new instance.
        /// </summary>
        [Ignore]
        public bool CheckPermissionEmpresaContribuinte { get; set; } = true;
    }
}
