using System;
using System.Data;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Wheres;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Config;

namespace Telvorix.Core.Data.BtrieveClient.Contratcts
{
    /// <summary>
    /// Esta classe permite um CLI para:
    /// - CreateIfNotExists
    /// - ExecuteNonQuery
    /// - ExecuteReader
    /// - IsEquals
    /// - Join
    /// - Merge
    /// - Remove
    /// - Save
    /// - Select
    /// - Update  
    /// </summary>
    public interface IBtrManager
    {
        /// <summary>
        /// Método que realizar a limpexa de campos antes de qualquer operação, pois o btrieve apenas trás um filtro de letras de acordo com a string passada no metodo statico
        /// No entanto o clear limpa qualquer resíduo preenchendo o branco com o tamanho, evitando falha de leitura em comparação nos campos do buffer.
        /// </summary>
        void Clear();
        /// <summary>
        /// Criar o arquivo caso não exista, a crição do arquivo o dicionário de dados, é feita a leitura do arquivo de como exemple para copiar a estrutura.
        /// </summary>        
        IBtrManager CreateIfNotExists();        
        /// <summary>
        /// Same as the parameterless overload, but the file name is given explicitly. Returns the
        /// manager so calls can be chained.
        /// </summary>
        IBtrManager CreateIfNotExists(string fileName);
        /// <summary>
        /// Realiza a inclusão de registros de maneira avulsa.
        /// </summary>
        /// <param name="query">Comando sql para inserir um registro</param>
        /// <param name="parameters">Recebe parametros para validar a inserção no banco.</param>        
        ExecuteResult ExecuteNonQuery(string query, params string[] parameters);
        /// <summary>
        /// parameters is a params array, so calling without it passes an empty array, not null.
        /// </summary>
        DataTable ExecuteReader(string query, params string[] parameters);
        /// <summary>
        /// positions is a params array. Leaving it out passes an empty array, not null.
        /// </summary>
        bool IsEquals<TEntity>(string fileName, TEntity old, TEntity entity, params int[] positions) where TEntity : class, new();
        /// <summary>
        ///Recursos de join entre 2 Arquivos Btrieve
        /// </summary>
        IFromBuilder<TEntity, TProperty> Join<TEntity, TProperty>(string fileName) where TEntity : class, new() where TProperty : class, new();
        /// <summary>
        /// Realiza a leitura de joins com outros arquivos btrieve, parametros comparativo de igualdades.
        /// </summary>
        IFromBuilder<TEntity, TProperty> Join<TEntity, TProperty>(BtrOptions optionsJoin) where TEntity : class, new() where TProperty : class, new();        
        /// <summary>
        /// Passa as informações de megars usado na operação Select e já aplica o filtro em colunas repetidas.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da classe que contém os atributos que são usados na inserção, atualizações e leituras.</typeparam>
        /// <param name="merge">CallBack que retorna as informações de template e atributos usados na operação de megers.</param>
        IBtrManager Merge<TEntity>(BtrMergeFilter<TEntity> merge) where TEntity : class, new();
        /// <summary>
        /// Passa as informações de megars usado na operação Select e já aplica o filtro em colunas repetidas.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da classe que contém os atributos que são usados na inserção, atualizações e leituras.</typeparam>
        /// <param name="templateFile">Caminho do arquivo template, com os campos da classe</param>
        /// <param name="wheres">Atributos que serão usados na comparação de colunas duplicadas.</param>
        IBtrManager Merge<TEntity>(string fileName, string templateFile, params Expression<Func<TEntity, object>>[] wheres) where TEntity : class, new();
        /// <summary>
        /// Like the overload taking fileName and templateFile, with a path added as a third string.
        /// Since all three are strings, argument order is the only thing telling them apart.
        /// </summary>
        IBtrManager Merge<TEntity>(string fileName, string templateFile, string path, params Expression<Func<TEntity, object>>[] wheres) where TEntity : class, new();
        /// <summary>
        /// Overload without a template file. Only the file name and the member selectors are given.
        /// </summary>
        IBtrManager Merge<TEntity>(string fileName, params Expression<Func<TEntity, object>>[] wheres) where TEntity : class, new();
        /// <summary>
        /// Informa ao sistema que deve ser usados o modo de chaves na operação GetFirst, trás a preservação da posição da linha no arquivo, como próximo buscado no Nexte usado na pesquisa do GetPrevious.
        /// </summary>
        IBtrManager UseKeys();
        /// <summary>
        /// Informa ao sistema que deve ser usado o buffer de 32k ao invés do buffer de 4k como forma padrão
        /// </summary>
        IBtrManager UseExtender();
        /// <summary>
        /// Remove os registros de acordo com a interface passada como busca.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da classe que contém os atributos que são usados na inserção, atualizações e leituras.</typeparam>
        /// <param name="entities">Valores com busca, chaves da operação</param>
        void Remove<TEntity>(System.Collections.Generic.IEnumerable<TEntity> entities) where TEntity : class, new();
        /// <summary>
        /// Remove os dados por meio dos atributos chaves
        /// </summary>
        /// <typeparam name="TEntity">Tipo da classe que contém os atributos que são usados na inserção, atualizações e leituras.</typeparam>
        /// <param name="entities">Valores com busca, chaves da operação</param>
        void Remove<TEntity>(System.Collections.Generic.IEnumerable<TEntity> entities, short keyNumber) where TEntity : class, new();

        /// <summary>
        /// Remove with an explicit file name. The overloads without fileName do not say which file
        /// they target.
        /// </summary>
        void Remove<TEntity>(string fileName, System.Collections.Generic.IEnumerable<TEntity> entities, short keyNumber) where TEntity : class, new();

        /// <summary>
        /// Adds a path ahead of the entities. fileName and path are both strings, so swapping them
        /// still compiles.
        /// </summary>
        void Remove<TEntity>(string fileName, string path, System.Collections.Generic.IEnumerable<TEntity> entities, short keyNumber) where TEntity : class, new();

        /// <summary>
        /// With no entities this receives an empty array. Whether that reaches the native layer
        /// depends on the implementation.
        /// </summary>
        void Save<TEntity>(params TEntity[] entities) where TEntity : class, new();

        /// <summary>
        /// Takes an array of file names under the name fileName. It is told apart from the
        /// single-name overload only by the array type.
        /// </summary>
        void Save<TEntity>(string[] fileName, params TEntity[] entities) where TEntity : class, new();

        /// <summary>
        /// TEntity must have a parameterless constructor, so it can never be string. That keeps
        /// this overload from being confused with the params-only one.
        /// </summary>
        void Save<TEntity>(string fileName, params TEntity[] entities) where TEntity : class, new();

        /// <summary>
        /// Both fileName and path are strings placed before the entities. Passing them in the wrong
        /// order still compiles.
        /// </summary>
        void Save<TEntity>(string fileName, string path, params TEntity[] entities) where TEntity : class, new();

        /// <summary>
        /// Combines several file names with a single path.
        /// </summary>
        void Save<TEntity>(string[] fileNames, string path, params TEntity[] entities) where TEntity : class, new();

        /// <summary>
        /// Starts a fluent read. No file name is given here.
        /// </summary>
        IWhereBuilder<TEntity> Select<TEntity>() where TEntity : class, new();

        /// <summary>
        /// Starts a fluent read on the named file.
        /// </summary>
        IWhereBuilder<TEntity> Select<TEntity>(string fileName) where TEntity : class, new();

        /// <summary>
        /// properties is params. Leaving it out passes an empty array, and that differs from
        /// passing null explicitly.
        /// </summary>
        IWhereBuilder<TEntity> Select<TEntity>(string fileName, params Expression<Func<TEntity, object>>[] properties) where TEntity : class, new();

        /// <summary>
        /// Update without a key number or file name. The defaults are decided by the
        /// implementation.
        /// </summary>
        void Update<TEntity>(System.Collections.Generic.IEnumerable<TEntity> entities) where TEntity : class, new();

        /// <summary>
        /// keyNumber selects the index used to locate the records being updated.
        /// </summary>
        void Update<TEntity>(System.Collections.Generic.IEnumerable<TEntity> entities, short keyNumber) where TEntity : class, new();

        /// <summary>
        /// Same as the keyNumber overload, with the target file named.
        /// </summary>
        void Update<TEntity>(string fileName, System.Collections.Generic.IEnumerable<TEntity> entities, short keyNumber) where TEntity : class, new();

        /// <summary>
        /// fileName and path are both strings ahead of the entities, so their order matters.
        /// </summary>
        void Update<TEntity>(string fileName, string path, System.Collections.Generic.IEnumerable<TEntity> entities, short keyNumber) where TEntity : class, new();

        /// <summary>
        /// Several files share one path and one key number.
        /// </summary>
        void Update<TEntity>(string[] fileNames, string path, System.Collections.Generic.IEnumerable<TEntity> entities, short keyNumber) where TEntity : class, new();

        /// <summary>
        /// Fluent update on the named file, continued with OnSet and Where.
        /// </summary>
        ISetUpdateBuilder<TEntity> Update<TEntity>(string fileName) where TEntity : class, new();

        /// <summary>
        /// Fluent update without a file name.
        /// </summary>
        ISetUpdateBuilder<TEntity> Update<TEntity>() where TEntity : class, new();
    }
}
