/*
 * SQLite-mapped cache row for one declaration file, combining declarant contact data, fiscal year,
 * CPF, file name, path, file timestamps, transmitted receipt number and a sync-selection flag.
 */
using SQLite;

namespace Telvorix.AnalirLight.Contracts.Core
{
    public class DeclaracaoArquivoDetail
    {
        /// <summary>
        /// The key is generated by SQLite on insert, so it stays zero until the row is saved.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Nome { get; set; }
        public string Apelido { get; set; }
        public string DDD { get; set; }
        public string Celular { get; set; }
        public string Email { get; set; }
        public int AnoExercicio { get; set; }
        public string Cpf { get; set; }
        public string DataNascimento { get; set; }
        public string LicenseNumeroCol { get; set; }
        public string ArquivoNome { get; set; }
        public string Path { get; set; }
        public string DataArquivoCriacao { get; set; }
        public string DataArquivoAtualizacao { get; set; }
        public string NumReciboTransmitido { get; set; }
        /// <summary>
        /// Stored as a column, unlike the permission flag below.
        /// </summary>
        public bool IsCheckedToSync { get; set; }
        
        /// <summary>
        /// Runtime-only flag: Ignore omits it from the table, and it defaults to true.
        /// </summary>
        [Ignore]
        public bool CheckPermissionEmpresaContribuinte { get; set; } = true;

    }
}
