using System;
using System.IO;
using Telvorix.Core.Data.BtrieveClient.Contratcts.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Telvorix.Core.Data.BtrieveClient.Contratcts
{
    /// <summary>
    /// Descreve o contrato para conexão a um arquivo de dados que esse no posto de trabalho e retorno do objeto de cursos BTRIEVE
    /// PCB (Position Block) é um bloco de gerenciamento das operações na estrutura do arquivo, dados do recurso de informação números de controle
    /// como estado do arquivo, teste do status de montagem e outros especificos.
    ///
    /// O Data Buffer é uma região de memória de 16 bytes, onde o btrieve guarda o objeto da operação, estrutura, dados e informações de execução.
    /// 
    /// O Key Buffer onde o btrieve guarda a informação do caminho que está salvo o arquivo, controle, informações string, chave de ambiente caminho até o diretório que aponta os arquivos
    /// separadores por virgula, logo caso usado de multiplas partições isso é escrito no formato GLOBALDIRECTORY = &lt;folder&gt;, &lt;partition1&gt;, &lt;partition2&gt;
    /// todos os destinos são creditados a getStat que traz a atualização das informações iniciais de conexão e outras chaves de ambiente.
    /// </summary>
    internal interface IBtrConnection
    {
        /// <summary>
        /// Identifica o estado atual da conexão da instância com o buffer do btrieve.
        /// </summary>
        BtrConnectionState State { get; }
        /// <summary>
        /// Fecha a comunicação de transferência de dados entre o BTRIEVE e o client, e desaloca a interface usada como contrato.
        /// </summary>
        void Close();
        /// <summary>
        /// Realiza a comunicação com o BTRIEVE, com o modo Normal.
        /// </summary>        
        void Open();
        /// <summary>
        /// Realiza a comunicação com o BTRIEVE
        /// </summary>
        /// <param name="mode">Especifica o modo de compatibilidade da comunicação.</param>
        void Open(OpeningMode mode);
        /// <summary>
        /// Retorna a interface de conexão btrieve
        /// </summary>
        byte[] Connection();
        /// <summary>
        /// Retorna o buffer com as informações da estrutura do arquivo. Esse método é essencial para controle de avaliação se existe diferença de leitura e estrutura da passada como
        /// parâmetro na classe de instância de operações.
        /// </summary>
        /// <returns>Retorna o objeto com o buffer constituindo das propriedades como page-size, número de registros e o tamanho do buffer a ser lido.</returns>
        BtrStatFile SizeBuffer();
        /// <summary>
        /// Retornas as informações de identificação para conexão e outras chaves de ambiente usada na operação Reset do btrieve e estado/status da execução da operação solicitada.
        /// </summary>
        /// <param name="key">Chave usada na leitura da stat.</param>
        /// <param name="keyNumber">index da chave utilizada.</param>
        /// <returns>O status da execução do status no poteiro de ponteiros após as operações NOP e RESET.</returns>
        BtrStatus GetStat(string key, short keyNumber);
        /// <summary>
        /// Retorna o buffer usado para geração do status no poteiro de ponteiros.
        /// </summary>
        string GetStat(short keyNumber, string key);
        /// <summary>
        /// Define o owner usado nas operações seguintes.
        /// </summary>
        /// <param name="owner">Informações de identificação para conexão com o owner para uso das impletações seguintes.</param>        
        void SetOwner(string owner);
        /// <summary>
        /// Cria o comando de manipulação de dados do btrieve.
        /// </summary>
        /// <param name="key">Chave que inicia a operação de busca no arquivo</param>
        /// <param name="keyNumber">índice que deve ser usado na busca do resultado</param>
        /// <param name="top">Máximo de registros que será retornado na operação do ExecuteReader</param>
        /// <returns>Interface de manipulação de dados do Btrieve</returns>
        IBtrCommand CreateCommand(string key, short keyNumber, int top);
        /// <summary>
        /// Cria o comando de manipulação de dados do btrieve.
        /// </summary>
        /// <param name="key">Chave que inicia a operação de busca no arquivo</param>
        /// <param name="keyNumber">índice que deve ser usado na busca do resultado</param>
        /// <param name="top">Máximo de registros que será retornado na operação do ExecuteReader</param>
        /// <returns>Interface de manipulação de dados do Btrieve</returns>
        IBtrCommand CreateCommand(string key, short keyNumber, int top, BtrCommandType commandType, Func<int, BtrDataBuffer> dataBuffer);
        /// <summary>
        /// Cria um arquivo com as configurações informadas, punch do arquivo, indices, tamanho de buffer.
        /// </summary>
        /// <param name="fileInfo">Informações do arquivo, nome e formato do caminho.</param>
        /// <param name="registerSize">Quantidade de colunas que serão inseridas no registro.</param>
        /// <param name="pageSize">Tamanho página MADT.</param>
        /// <param name="numberOfKeys">Quantidade de índices a serem inseridas.</param>
        /// <param name="indexes">Índices a serem inseridas nos arquivos</param>
        void CreateBtrFile(FileInfo fileInfo,
                             short registerSize,
                             short pageSize,
                             byte numberOfKeys,
                             System.Collections.Generic.IEnumerable<KeySpecType> indexes);
    }

    /// <summary>
    /// Transaction contract. It is declared apart from IBtrConnection, so a connection does not
    /// expose these calls through that interface.
    /// </summary>
    internal interface IBtrDbTransaction
    {
        /// <summary>
        /// Returns nothing, so an implementation can only report a failed commit by throwing.
        /// </summary>
        void Commit();
        /// <summary>
        /// Also returns nothing, so a failed rollback can only surface as an exception.
        /// </summary>
        void RollBack();
        /// <summary>
        /// Nothing in this contract orders the three calls or ties them to a connection. Any
        /// sequencing rule belongs to the implementation.
        /// </summary>
        void BeginTransaction();
    }
}
