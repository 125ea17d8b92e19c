namespace Telvorix.Core.Data.BtrieveClient.Config
{
    /// <summary>
    /// Constantes rekativas aos identificadores de operação
    /// </summary>
    public static class BtrConstants
    {        
        /// <summary>
        /// O descritor de coluna repetido contém até 10 colunas.
        /// </summary>
        public const ushort RepeatedFilterIntro = 7;
        /// <summary>
        /// O descriotor de coluna repetido contém no mínimo 4 bytes.
        /// </summary>
        public const ushort RepeatedDescriptor = 4;
        /// <summary>
        /// Valor máximo de: O tamanho do buffer de dados é limitado a este valor
        /// </summary>
        public const ushort MaxReject = 65535;
        /// <summary>
        /// Prefixo usdao pelas operações btrieve, contendo dados como current position, linha e tamanho
        /// </summary>
        public const int Header = 4;
        /// <summary>
        /// Sem descritores repetidos, para mais descritores repetidos esse valor deve ser calculado
        /// Ex.: BtrConstants.FixedFilter + (qnt * BtrConstants.RepeatedDescriptor) + erros + posição + (qnt * multi)
        /// </summary>
        public const int FixedFilter = 4;
        /// <summary>
        /// Minimo de Bytes reservados para descrição de colunas repetidas
        /// </summary>
        public const int FixedDescriptor = 4;
        /// <summary>
        /// Bytes usados para alterar o tamanho do retorno do buffer após as operações de Get first, next
        /// </summary>
        public const int ReturnLength = 2;
        /// <summary>
        /// Após o retorno das operações get first, next essa quantidade de bytes é a current position para uso posterior nas operações get previous e get similar.
        /// </summary>
        public const int ReturnPositioning = 4;
        /// <summary>
        /// Bytes usados para retorno de rejeições pela operação btrieve.
        /// </summary>
        public const int ReturnRecords = 2;
        /// <summary>
        /// Controle de erros, valor fixo 32767
        /// </summary>
        public const int MaxSize = 32767;
        /// <summary>
        /// Tamanho do KeyBuffer.
        /// </summary>
        public const int KeyBufferLen = 255;        
    }
}
