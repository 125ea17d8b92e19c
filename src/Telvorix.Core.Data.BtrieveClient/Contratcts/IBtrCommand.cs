using System;
using System.Collections.Generic;
using Telvorix.Core.Data.BtrieveClient.Contratcts.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata;

namespace Telvorix.Core.Data.BtrieveClient.Contratcts
{
    /// <summary>
    /// Para todas as operações realizadas no BTRIEVE, este contrato fornece as bases de testes e correções de erros, validando se a estrutura de
    /// campos é a mesma dos dados.
    /// A operação de save e remove, valida se posição atual existe para poder realizar em lote ou transações.
    /// </summary>
    internal interface IBtrCommand
    {
        /// <summary>
        /// Atualiza os registros com campos chaves.
        /// </summary>
        /// <param name="keys">Chaves do registro a ser atualizado.</param>
        /// <param name="createBuffer">Callback para criação do registro que sera atualizado.</param>
        /// <returns>Retornar o status da operação.</returns>
        UpdateResult Update(IEnumerable<string> keys, Func<string, string> createBuffer);
        /// <summary>
        /// Remove os registros.
        /// </summary>        
        /// <param name="keys">Chaves do registro a ser removido.</param>
        /// <returns>Retornar o status da operação.</returns>
        UpdateResult Remove(IEnumerable<string> keys);
        /// <summary>
        /// Insere registros no arquivo.
        /// </summary>
        /// <param name="getBuffers">CallBack para recuperar os dados em blocos a serem inseridos.</param>
        void Save(Func<ushort, IEnumerable<string>> getBuffers);
        /// <summary>
        /// Retorna todos os registros do início ao fim, pode ser definido um máximo de registros, como também bufferLength para o notifier.
        /// </summary>        
        /// <returns>Retorna um buffer todos os registros.</returns>
        IEnumerable<byte[]> ExecuteReader();
        /// <summary>
        /// Retorna todos os registros do início ao fim, pode ser definido um máximo de registros, como também bufferLength para o notifier.
        /// </summary>
        /// <param name="commandType">Informa qual operação de leitura deve ser executada avulso da configuração do manager.</param>
        /// <returns>Retorna um buffer todos os registros.</returns>
        IEnumerable<byte[]> ExecuteReader(BtrCommandType commandType);
        /// <summary>
        /// Defini o quantidate de registros máximo retornado na operação do ExecuteReader.
        /// </summary>
        /// <param name="top">Quantidade do top máximo.</param>
        IBtrCommand SetTop(int top);
        /// <summary>
        /// Indica a key number que sera usada na operação de leitura ou demais.
        /// </summary>
        /// <param name="keyNumber">Número do índice.</param>
        IBtrCommand SetKeyNumber(short keyNumber);
        /// <summary>
        /// Defini a key de busca para retorno de valores.
        /// </summary>
        /// <param name="key">Buffer chave</param>
        IBtrCommand SetKey(string key);
        /// <summary>
        /// Defini o tamanho do buffer de pesquisa.
        /// </summary>
        /// <param name="bufferLength">Tamanho do buffer de pesquisa</param>
        IBtrCommand SetBufferSize(uint bufferLength);
        /// <summary>
        /// Informa a posição no arquivo para retorno de determinado registro.
        /// </summary>
        /// <param name="position">Posição do registro retornado pela extensão 7 mode</param>
        IBtrCommand SetPosition(byte[] position);
        /// <summary>
        /// buffer de pesquisa, string retornada pela operação Clear
        /// </summary>
        /// <param name="dataBuffer">Campos com inicialização vazios, Clear do btrmanager</param>
        IBtrCommand SetDataBuffer(byte[] dataBuffer);
        /// <summary>
        /// Evitar a duplicação da chamada para write, a aplicação pode ser feita internamento pelo command e evita alocação de memória usada pra se invocar o processo
        /// </summary>
        /// <param name="getStat">Método que retorna as funções getStat</param>
        IBtrCommand SetGetStat(Func<short, string, string> getStat);        
    }
}
