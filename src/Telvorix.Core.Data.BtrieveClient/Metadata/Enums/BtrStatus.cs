/*
 * Status codes of file operations. Each member carries a Portuguese message in a
 * DescriptionAttribute, which must be read by reflection on the enum field because ToString gives
 * only the member name. The short underlying type lets an Int16 status be cast straight to this
 * enum. Values with no member, such as 33, 70, 75 and 108, still cast without error but have no
 * name, so ToString returns the digits and no description is found. The messages contain accented
 * characters, so this file must keep an encoding that preserves them.
 */
using System.ComponentModel;

namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    public enum BtrStatus : short
    {
        /// <summary>
        /// Zero is the success value. Any nonzero status, named or not, differs from None, so a
        /// comparison with None separates success from every other outcome.
        /// </summary>
        [Description("Ok")]
        None = 0,

        [Description("Parâmetro de Operação Btrieve Inválido ou não existe.")]
        InvalidOperation = 1,

        [Description("A aplicação encontrou erro de I/O durante processo de gravação ou leitura.")]
        IOError = 2,

        [Description("O arquivo não está aberto.")]
        FileNotOpen = 3,

        /// <summary>
        /// A lookup with no match reports this code instead of throwing, so a read loop has to test
        /// for it as well as for EndOfFile (9).
        /// </summary>
        [Description("A aplicação não encontrou o valor da chave.")]
        KeyValueNotFound = 4,

        /// <summary>
        /// Duplicates are only allowed on a key whose flags include KeyFlags.DUPLICATE (0x0001).
        /// Without that flag, writing an existing value gives this code.
        /// </summary>
        [Description("O registro já contém a chave específica, erro de chave duplicada.")]
        DuplicateKeyValue = 5,

        [Description("O número de chave é inválido.")]
        InvalidKeyNumber = 6,

        [Description("O número de chave foi alterado.")]
        DifferentKeyNumber = 7,

        [Description("O atual posicionamento da chave está inválido.")]
        InvalidPositioning = 8,

        [Description("A operação encontrou o fim do arquivo.")]
        EndOfFile = 9,

        /// <summary>
        /// Relates to KeyFlags.MODIFICABLE (0x0002): a key without that flag set rejects changes to
        /// its value.
        /// </summary>
        [Description("A chave do arquivo não é modificável.")]
        NonmodifiableKeyValue = 10,

        [Description("O nome do arquivo especificado é inválido.")]
        InvalidFileName = 11,

        [Description("O MicroKernel não encontrou o arquivo especificado.")]
        FileNotFound = 12,

        [Description("O MicroKernel não pode abrir a extensão do arquivo para um arquivo estendido.")]
        ExtendedFileError = 13,

        [Description("O MicroKernel não criou ou abriu a pre-imagem do arquivo.")]
        PreImageOpenError = 14,

        [Description("A aplicação encontrou um erro de I/O durante a pre-imagem.")]
        PreImageIOError = 15,

        [Description("A aplicação encontrou um erro de expansão.")]
        ExpansionError = 16,

        [Description("Ocorreu um erro ao gravar a estrutura de diretórios no disco antes de fechar o arquivo. Ou Btrieve não pôde fechar o arquivo.")]
        CloseError = 17,

        [Description("O disco está cheio.")]
        DiskFull = 18,

        [Description("A aplicação encontrou um erro irrecuperável.")]
        UnrecoverableError = 19,

        [Description("O MicroKernel ou o Btrieve Requester não está funcionando.")]
        RecordManagerInactive = 20,

        [Description("O parâmetro buffer de chave é muito pequeno.")]
        KeyBufferTooShort = 21,

        [Description("O parâmetro buffer de dados é muito pequeno.")]
        DataBufferLengthOverrun = 22,

        [Description("O parâmetro bloco de posição não é de 128 bytes.")]
        PositionBlockLength = 23,

        [Description("O tamanho da página ou o tamanho do buffer de dados está inválido.")]
        PageSizeError = 24,

        [Description("A aplicação não criou o arquivo especificado.")]
        CreateIOError = 25,

        /// <summary>
        /// Codes 26 to 29 report bad key definitions. InvalidKeyPosition and BadKeyLength
        /// correspond to the KeyPosition and KeyLength fields of KeySpecType.
        /// </summary>
        [Description("O número de chaves especificado é inválido.")]
        NumberOfKeys = 26,

        [Description("A posição da chave é inválida.")]
        InvalidKeyPosition = 27,

        [Description("O comprimento do registro está inválido.")]
        BadRecordLength = 28,

        [Description("O comprimento da chave está inválido.")]
        BadKeyLength = 29,

        [Description("O arquivo especificado não é um arquivo Btrieve.")]
        NotABtrieveFile = 30,

        [Description("O arquivo já está estendido.")]
        FileAlreadyExtended = 31,

        [Description("O arquivo não pode ser estendido.")]
        ExtendIOError = 32,

        [Description("O nome da extensão específicada não é válida.")]
        InvalidExtensionName = 34,

        [Description("A aplicação encontrou um erro no diretório.")]
        TheApplicationEncounteredDirectoryError = 35,

        /// <summary>
        /// Codes 36 to 39 come from transaction handling, so these are the ones to expect around
        /// IContextManager's begin, commit and roll-back calls.
        /// </summary>
        [Description("Uma transação inicial foi emitida enquanto outra transação exclusiva era ativa nessa estação.")]
        TransactionError = 36,

        [Description("Uma outra transação está ativa.")]
        TransactionIsActive = 37,

        [Description("O MicroKernel encontrou um controle de transação de arquivo com erro de I/O.")]
        TransactionControlFileIOError = 38,

        [Description("Uma operação de início de transação deve vir antes da operação de Fim/Abortar a transação.")]
        EndAbortTransactionError = 39,

        [Description("A solicitação de acesso a arquivos excedeu o número máximo de arquivos autorizados.")]
        ExceededMaxTransactionFiles = 40,

        [Description("O MicroKernel não autorizou a tentativa da operação.")]
        OperationNotAllowed = 41,

        /// <summary>
        /// Pairs with OpeningMode.Acelerado, which is the accelerated opening mode this message
        /// refers to.
        /// </summary>
        [Description("O arquivo foi aberto previamente em modo acelerado e não foi fechado.")]
        IncompleteAcceleratedAccess = 42,

        [Description("O endereço especificado do registro está inválido.")]
        InvalidRecordAddress = 43,

        [Description("O caminho especificado da chave está inválido.")]
        NullKeyPath = 44,

        /// <summary>
        /// Corresponds to the KeyFlags field of KeySpecType, whose bits come from the KeyFlags
        /// enum.
        /// </summary>
        [Description("A especificação das balizas de chave está inválida.")]
        InconsistentKeyFlags = 45,

        [Description("Acesso negado para o arquivo solicitado.")]
        AccessToFileDenied = 46,

        [Description("O número de arquivos abertos excedeu o número máximo autorizado.")]
        MaximumOpenFiles = 47,

        /// <summary>
        /// Corresponds to the ACSNumber field of KeySpecType.
        /// </summary>
        [Description("A definição na mudança de sequência de intercalação está inválida.")]
        InvalidAlternateCollatingSequence = 48,

        /// <summary>
        /// Corresponds to the ExtendKeyType field of KeySpecType.
        /// </summary>
        [Description("O tipo da chave está inválida.")]
        KeyTypeError = 49,

        [Description("O proprietário do arquivo já existe.")]
        OwnerAlreadySet = 50,

        [Description("O nome do proprietário é inválido.")]
        InvalidOwner = 51,

        [Description("Ocorreu um erro durante a gravação de dados da memória em disco.")]
        ErrorWritingCache = 52,

        [Description("A versão da linguagem da interface está inválida.")]
        InvalidInterface = 53,

        [Description("A porção do comprimento variável de um registro está corrompido.")]
        VariablePageError = 54,

        [Description("A aplicação especificou um atributo inválido para o AutoIncrement da chave.")]
        AutoincrementError = 55,

        [Description("Um índice está incompleto.")]
        IncompleteIndex = 56,

        [Description("Ocorreu um erro de memória expandida.")]
        ExpandedMemoryError = 57,

        [Description("A compressão do comprimento do buffer é muito pequeno.")]
        CompressionBufferTooShort = 58,

        [Description("O arquivo especificado já existe.")]
        FileAlreadyExists = 59,

        [Description("A especificação Reject Count já foi preenchido.")]
        RejectCountReached = 60,

        [Description("O espaço para trabalho é muito pequeno.")]
        WorkSpaceTooSmall = 61,

        [Description("A estrutura do buffer de dados está incorreta.")]
        InvalidDescriptor = 62,

        [Description("O parâmetro buffer de dados especificado na operação de inclusão extendida está inválida.")]
        InvalidExtendedInsert = 63,

        [Description("O limite do filtro já foi preenchido.")]
        FilterLimitReached = 64,

        [Description("O valor do campo está incorreto.")]
        IncorrectFieldOffset = 65,

        [Description("O número máximo para abrir banco de dados foi excedido.")]
        ApplicationHasTriedToOpenTooMany = 66,

        [Description("O MicroKernel não pode abrir o arquivo do dicionário de dados do SQL.")]
        NetWareSQLDataDictionaryFiles = 67,

        [Description("O MicroKernel não pode executar a operação de exclusão em cascata.")]
        CannotEnforceTheDeleteCascadeRule = 68,

        [Description("A Operação de exclusão específicada para um arquivo está danificada.")]
        DeleteCascadeRuleInResponseToDeleteOperation = 69,

        [Description("Há uma violação na definição do RI.")]
        NotHaveCorrespondingPrimarykey = 71,

        [Description("O MicroKernel não pode abrir a referencia RI do arquivo.")]
        ReferencedFileCannotBeFoundAtTheLocation = 72,

        [Description("A definição RI está fora de sincronia.")]
        OpenFileForWhichTheReferential = 73,

        [Description("O MicroKernel abortou uma transação.")]
        AutomaticTransactionAbort = 74,

        /// <summary>
        /// Follows from another open in OpeningMode.Exclusivo. A later open of the same file, even
        /// in Normal mode, then fails with this code.
        /// </summary>
        [Description("Há um conflito na referência do arquivo.")]
        IsAlreadyOpenedInExclusiveMode = 76,

        /// <summary>
        /// Codes 77 to 85 arise from contention over the same file, record or page, unlike the
        /// format and parameter errors earlier in the list.
        /// </summary>
        [Description("A aplicação encontrou um erro de espera.")]
        RequestedResourceIsLocked = 77,

        [Description("O MicroKernel detectou uma condição de conflito.")]
        DeadlockDetected = 78,

        [Description("A programação encontrou erros.")]
        ProgrammingError = 79,

        [Description("O MicroKernel encontrou um conflito a nível de registro.")]
        Conflict = 80,

        [Description("O MicroKernel encontrou um erro de bloqueio.")]
        LockError = 81,

        [Description("O MicroKernel encontrou uma posição perdida.")]
        LostPosition = 82,

        [Description("O MicroKernel tentou atualizar ou apagar um registro que está fora da transação.")]
        ReadOutsideTransaction = 83,

        [Description("O Registro ou Página está bloqueado.")]
        RecordInUse = 84,

        [Description("O arquivo está bloqueado.")]
        FileInUse = 85,

        /// <summary>
        /// Codes 86 to 92 report that an internal table is full rather than that a request is
        /// invalid.
        /// </summary>
        [Description("A tabela do arquivos está cheia.")]
        FileTableFull = 86,

        [Description("A tabela de manuseadores está cheia.")]
        HandleTableFull = 87,

        [Description("A aplicação encontrou um erro de modo incompatível.")]
        IncompatibleModeError = 88,

        [Description("Ocorreu erro no nome.")]
        NameError = 89,

        [Description("O redirecionamento do dispositivo da tabela está cheio.")]
        RedirectedDeviceTableFull = 90,

        [Description("A aplicação encontrou um erro no servidor.")]
        ServerError = 91,

        [Description("A trasação da tabela esté cheia.")]
        TransactionTableFull = 92,

        [Description("O tipo do registro bloqueado está incompátivel.")]
        IncompatibleLockType = 93,

        [Description("A aplicação encontrou um erro de permissão.")]
        PermissionError = 94,

        [Description("A sessão não é mais válida.")]
        SessionNoLongerValid = 95,

        [Description("Ocorreu um erro de comunicação do ambiente.")]
        CommunicationsEnvironmentError = 96,

        /// <summary>
        /// This is a separate code from DataBufferLengthOverrun (22), although both report a data
        /// buffer that is too small. A check against one of them does not catch the other.
        /// </summary>
        [Description("O buffer de dados é muito pequeno.")]
        DataBufferTooSmall = 97,

        [Description("O MicroKernel detectou um erro interno na transação.")]
        InternalTransactionError = 98,

        [Description("O Btrieve Requester é incapaz de acessar um servidor NETWARE.")]
        RequesterUnableToAccessNetWare = 99,

        [Description("Não tem cache de buffer disponível.")]
        OutOfCacheBuffers = 100,

        [Description("Operação insuficiente para o sistema de memória disponível.")]
        OutOfMemory = 101,

        [Description("Espaço insuficiente na memória temporária disponível.")]
        NotEnoughStackSpace = 102,

        /// <summary>
        /// Codes 103 to 107 concern chunk operations on parts of a record.
        /// </summary>
        [Description("O chunk offset é muito grande.")]
        ChunkOffsetTooBig = 103,

        [Description("O MicroKernel não reconheceu o local especificado.")]
        LocaleNotFound = 104,

        [Description("O arquivo não pode ser criado com alocação de tabela variável.")]
        CannotCreateWithVAT = 105,

        [Description("O MicroKernel não executou a operação GET NEXT CHUNK")]
        CannotGetNextInRecord = 106,

        [Description("A aplicação tentou executar a operação CHUNK para um arquivo PRE-V6.0.")]
        ChunkAPIIncomatibleWithTheFile = 107,

        [Description("Um erro desconhecido foi encontrado ao criar ou acessar uma versão incompatível da DLL.")]
        TransactionTooComplex = 109,

        /// <summary>
        /// The only value outside the 0 to 109 span. It still fits in short.
        /// </summary>
        [Description("Erro inesperado ao verificar se o arquivo estava aberto.")]
        GenericError = 9999,
    }
}
