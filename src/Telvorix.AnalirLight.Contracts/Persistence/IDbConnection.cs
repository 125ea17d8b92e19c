using System.Collections.Generic;

namespace Telvorix.AnalirLight.Contracts.Persistence
{
    /// <summary>
    /// Dispose is declared here directly rather than through IDisposable, so a using block cannot
    /// take an IDbConnection as typed. Get requires a class with a parameterless constructor.
    /// </summary>
    public interface IDbConnection
    {
        /// <summary>
        /// Returns all instances of the given type in list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        List<T> Get<T>() where T : class, new();

        /// <summary>
        /// Inserts the given instance in the database. If the given instance already exists e.g. database
        /// has a row with the same key for the given instance it will result in exception. In order to perform 
        /// an update always use <see cref="IDbConnection.Update"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        int Insert(object obj);

        /// <summary>
        /// Use this operation to perform a update operation on the given instance of type.
        /// The instance should have a proper key defined in order for database to update the required row.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        int Update(object obj);

        /// <summary>
        /// Deletes the row of given instance from database.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        int Delete(object obj);

        /// <summary>
        /// Unlike IRepository.CreateTable, T has no constraint here, so any type can be passed.
        /// </summary>
        int CreateTable<T>();
        /// <summary>
        /// Dropping the table discards every row it holds.
        /// </summary>
        int DropTable<T>();

        /// <summary>
        /// Executes the given query with given query parameters. This is useful when you are querying database for scalar(single value) objects.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        T ExecuteScalar<T>(string query, params object[] args);


        /// <summary>
        /// Releases unmanaged resources held by this instance.
        /// </summary>
        void Close();

        /// <summary>
        /// Releases managed resources held by this instance.
        /// </summary>
        void Dispose();
    }
}
