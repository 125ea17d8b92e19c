using Telvorix.AnalirLight.Contracts.Core;
using System;
using System.Collections.Generic;

namespace Telvorix.AnalirLight.Contracts.Persistence
{
    /// <summary>
    /// Every method requires T to derive from BaseEntity. Id there is a Guid, so lookups and
    /// deletes by id take a Guid and not an int.
    /// </summary>
    public interface IRepository
    {
        /// <summary>
        /// This call will generate table if it doesn't exist
        /// the tablename is generated from type object name. 
        /// There fore it is required to have a class name that doesn't collide with any system table name.
        /// 
        /// NOTE: One may wath to use this method each time when you create a connection, so your table will be generated if
        /// table doesn't exist.
        ///
        /// When we create the class T and define a Property with SQLite.PrimaryKeyAttribute then that property will be PrimaryKey
        /// of your table. In the same way when we decorate the property with IgnoreAttribute the property will be ignored by 
        /// the sqlite and no corresponding column will be created in the table.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        void CreateTable<T>() where T : BaseEntity;

        /// <summary>
        /// This method performs matching based on primary id (column) defined in entity.
        /// it strongly recommended that you create entity with SQLite.PrimaryKeyAttribute attribute defined above the relevant property
        /// that will be used to matching entities.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        T Get<T>(Guid id) where T : BaseEntity;

        /// <summary>
        /// This method will return the entire item in the table identified by the entity T. T is the name of the table in SQLite database.
        /// 
        /// pseudo: returns var queryString = "SELECT * FROM T";
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        List<T> Get<T>() where T : BaseEntity;

        /// <summary>
        /// This method used to write a seacrh parameter, the search parameter is a dictionary of string and value without any 
        /// of sql conjunction statements. It is upto the caller to use a proper operator relationship. e.g. "==". 
        /// 
        /// it returns all the items matching with the given condition results
        /// 
        /// pseudo: 
        /// var queryString = "SELECT * FROM T Where ";
        /// queryString = queryString + [key1] + [optional value1(if the value is not null)]
        /// queryString = queryString + [key2] + [optional value2(if the value is not null)]
        /// such on...
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="param">expression written as seached parameter in dictionary.
        /// ie. param["Id"] = "==1" . Proper expression conjunction should be maintained while creating dictionary expression.</param>
        List<T> Get<T>(IEnumerable<KeyValuePair<string, object>> param) where T : BaseEntity;

        /// <summary>
        /// Saves the entity in the table provided by the entity.
        /// In case the entity already exist (for the time being the conclusion is based on 
        /// first occurance of the Id column in type T.) cause an exception.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        void Save<T>(T entity) where T : BaseEntity;

        /// <summary>
        /// The method takes the update dto with properly written update statement and a set of where conditions
        /// that will be the used while updating the values in the list passed.
        ///  
        /// pseudo: 
        /// string queryString;
        /// foreach(updateDto)
        /// queryString   = queryString + item.key + item.value
        /// queryString = queryString + " Where" 
        /// foreach(where expersion) queryString = queryString + item.key + item.value
        /// 
        /// in case the table T does not exist this operation will cause an exception
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="updateDto"> list of key value pairs where each key value pair defines a single update operation</param>
        /// <param name="where">condition dictionary that will be used to identify the list of rows that needs to be updated.</param>
        void Update<T>(IEnumerable<KeyValuePair<string, object>> updateDto, IEnumerable<KeyValuePair<string, object>> @where) where T : BaseEntity;

        /// <summary>
        /// Matches on the Guid Id that BaseEntity supplies.
        /// </summary>
        void Delete<T>(Guid id) where T : BaseEntity;
        /// <summary>
        /// Takes conditions of the same shape as the param of the Get overload.
        /// </summary>
        void Delete<T> (IEnumerable<KeyValuePair<string, object>> param) where T : BaseEntity;
        /// <summary>
        /// Rows for which match returns true are deleted.
        /// </summary>
        void Delete<T>(Predicate<T> match) where T : BaseEntity;
        void DeleteAll<T>() where T : BaseEntity;
        void SyncChangesFromDbToMem<T>() where T : BaseEntity;
    }
}
