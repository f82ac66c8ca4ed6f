using Dapper;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace Fenvanex.Framework.Net.Data.Core
    {
    /// <summary>
    /// IDbRepositoryBase
    /// </summary>
    public interface IDbRepositoryBase
        {
        /// <summary>
        /// BeginTransactionAsync
        /// </summary>
        Task<DbTransaction> BeginTransactionAsync();

        /// <summary>
        /// CommitTransactionAsync
        /// </summary>
        /// <param name="transaction"></param>
        Task CommitTransactionAsync(DbTransaction transaction);

        /// <summary>
        /// RollbackTransaction
        /// </summary>
        /// <param name="transaction"></param>
        Task RollbackTransactionAsync(DbTransaction transaction);

        /// <summary>
        /// QueryFirstOrDefaultAsync: Wrapper function for Dapper's QueryFirstOrDefault method.
        /// <para>Accepts an additional parameter (transaction) for transaction support.</para>
        /// </summary>
        /// <typeparam name="T">Strongly typed result / schema.</typeparam>
        /// <param name="sql">The SQL statement or name of stored procedure to execute.</param>
        /// <param name="parameters">Dynamic object, or strongly typed POCO, representing parameters used in the SQL statement.</param>
        /// <param name="transaction">The database transaction.</param>
        /// <param name="member">Calling method name, pass using nameof(PublicMethod) operator.</param>
        /// <param name="handleInputEncryption">
        /// flag specifying whether to handle input parameter encryption.
        /// </param>
        /// <param name="handleOutputDecryption">
        /// flag specifying whether to handle output parameter decryption.
        /// </param>
        /// <param name="commandType">Specifies how a command string is interpreted.</param>
        Task<T?> QueryFirstOrDefaultAsync<T>(
            string sql,
            object? parameters = null,
            DbTransaction? transaction = null,
            [CallerMemberName] string member = "",
            bool handleInputEncryption = true,
            bool handleOutputDecryption = true,
            CommandType? commandType = default);

        /// <summary>
        /// ExecuteScalarAsync: Wrapper function for for Dapper's ExecuteScalar method.
        /// <para>Accepts an additional parameter (transaction) for transaction support.</para>
        /// </summary>
        /// <typeparam name="TReturn">Return type for ExecuteScalar method.</typeparam>
        /// <param name="sql">The SQL statement or name of stored procedure to execute.</param>
        /// <param name="parameters">Dynamic object, or strongly typed POCO, representing parameters used in the SQL statement.</param>
        /// <param name="transaction">The database transaction.</param>
        /// <param name="member">Calling method name, pass using nameof(PublicMethod) operator.</param>
        /// <param name="handleInputEncryption">
        /// flag specifying whether to handle input parameter encryption.
        /// </param>
        /// <param name="handleOutputDecryption">
        /// flag specifying whether to handle output parameter decryption.
        /// </param>
        /// <param name="commandType">Specifies how a command string is interpreted.</param>
        Task<TReturn?> ExecuteScalarAsync<TReturn>(
            string sql,
            object? parameters = null,
            DbTransaction? transaction = null,
            [CallerMemberName] string member = "",
            bool handleInputEncryption = true,
            bool handleOutputDecryption = true,
            CommandType? commandType = default);

        /// <summary>
        /// ExecuteAsync: Wrapper function for for Dapper's Execute method.
        /// <para>Accepts an additional parameter (transaction) for transaction support.</para>
        /// </summary>
        /// <typeparam name="T">Entity type to bind database data to.</typeparam>
        /// <param name="sql">The SQL command (insert, udate, delete, SP) to execute.</param>
        /// <param name="entity">The object of type T to insert to database.</param>
        /// <param name="transaction">The database transaction.</param>
        /// <param name="member">Calling method name, pass using nameof(PublicMethod) operator.</param>
        /// <param name="handleInputEncryption">
        /// flag specifying whether to handle input parameter encryption.
        /// </param>
        /// <param name="handleOutputDecryption">
        /// flag specifying whether to handle output parameter decryption.
        /// </param>
        /// <param name="commandType">Specifies how a command string is interpreted.</param>
        Task<int> ExecuteAsync<T>(
            string sql,
            T entity,
            DbTransaction? transaction = null,
            [CallerMemberName] string member = "",
            bool handleInputEncryption = true,
            bool handleOutputDecryption = true,
            CommandType? commandType = default);

        /// <summary>
        /// QueryAsync: Wrapper function for Dapper's Query method with output decryption support.
        /// <para>Accepts an additional parameter (transaction) for transaction support.</para>
        /// </summary>
        /// <typeparam name="T">Entity type to bind query result data to.</typeparam>
        /// <param name="sql">The SQL statement or name of stored procedure to execute.</param>
        /// <param name="parameters">Dynamic object, or strongly typed POCO, representing parameters used in the SQL statement.</param>
        /// <param name="transaction">The database transaction.</param>
        /// <param name="member">Calling method name, pass using nameof(PublicMethod) operator.</param>
        /// <param name="handleInputEncryption">
        /// flag specifying whether to handle input parameter encryption.
        /// </param>
        /// <param name="handleOutputDecryption">
        /// flag specifying whether to handle output parameter decryption.
        /// </param>
        /// <param name="commandType">Specifies how a command string is interpreted.</param>
        Task<IReadOnlyList<T>> QueryAsync<T>(
            string sql,
            object? parameters = null,
            DbTransaction? transaction = null,
            [CallerMemberName] string member = "",
            bool handleInputEncryption = true,
            bool handleOutputDecryption = true,
            CommandType? commandType = default);
        }
    }
