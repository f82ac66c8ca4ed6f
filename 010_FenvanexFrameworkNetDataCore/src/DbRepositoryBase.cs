/*
 * Base for Dapper-backed repositories. It owns connection creation through an abstract factory and
 * the transaction lifecycle, and wraps Dapper calls with debug logging, optional timing and error
 * logging. A transaction opened by BeginTransactionAsync owns its connection until
 * CommitTransactionAsync or RollbackTransactionAsync disposes both. Calls without a transaction
 * open and close their own connection. Each query helper encrypts string properties marked with
 * EncryptedAttribute on the parameter object before running. It then decrypts the same kind of
 * properties on the returned objects. It does this with AES, using a key derived from the settings
 * secret and an IV derived from the plaintext, so equal inputs always produce equal ciphertext.
 */
using Fenvanex.Framework.Net.Core.Attributes;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Service;
using Dapper;
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Fenvanex.Framework.Net.Data.Core
{
    /// <summary>
    /// Classe fournissant les fonctionnalités de base pour les repos .NET App et .NET API, 
    /// qui opèrent dans une base de données SQL à partir de la 
    /// bibliothèque Dapper.
    /// </summary>
    public abstract class DbRepositoryBase<TSettings, TAuthenticatedUser> : IDbRepositoryBase
        where TSettings : DataSettingsBase
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        protected readonly string _connectionString;
        /// <summary>
        /// Called for every new connection; each returned connection is owned by whoever receives
        /// it from GetOpenedConnectionAsync or BeginTransactionAsync.
        /// </summary>
        protected abstract DbConnection CreateDbConnection();
        protected readonly IAppLogger _logger;
        protected readonly TSettings _settings;

        // Cache pour éviter les calculs de réflexion à chaque appel
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _encryptedStringPropertiesCache = new();
        protected DbRepositoryBase(string connectionString, TSettings settings, IAppLogger logger)
        {
            _connectionString = connectionString;
            _settings = settings;
            _logger = logger;
        }

        #region Database Connexions et Transactions

        /// <summary>
        /// Returns either an open connection or an exception; if opening fails, the new connection
        /// is disposed and the error is logged before rethrowing.
        /// </summary>
        protected virtual async Task<DbConnection> GetOpenedConnectionAsync()
        {
            // Utilisation du Factory pour assurer la compatibilité Uno/PostgreSQL/SQLServer
            DbConnection connection = CreateDbConnection();
            try
            {
                await connection.OpenAsync();
                return connection;
            }
            catch (Exception ex)
            {
                await connection.DisposeAsync(); // Utilisation de DisposeAsync plus moderne
                _logger.Error(ex, "Impossible d'ouvrir la connexion à la base de données.");
                throw;
            }
        }

        /// <summary>
        /// The connection opened here is never returned on its own: it lives as long as the
        /// transaction and is released only by CommitTransactionAsync or RollbackTransactionAsync.
        /// </summary>
        public async Task<DbTransaction> BeginTransactionAsync()
        {
            DbConnection? connection = null;
            try
            {
                connection = await GetOpenedConnectionAsync();

                // Dans la plupart des providers modernes permettant des transactions asynchrones
                return await connection.BeginTransactionAsync();
            }
            catch (Exception ex)
            {
                // Si l'ouverture échoue, on s'assure que la connexion est libérée
                if (connection != null)
                    await connection.DisposeAsync();

                _logger.Error(ex, "Échec critique de l'initialisation de la transaction SQL.");
                throw;
            }
        }

        public async Task CommitTransactionAsync(DbTransaction transaction)
        {
            // Null is rejected here, unlike RollbackTransactionAsync, which silently ignores it.
            if (transaction == null) throw new ArgumentNullException(nameof(transaction));
            // The connection is read before the commit so it can still be closed and disposed in
            // the finally block.
            var connection = transaction.Connection;

            // A failed commit is logged and rethrown, but the finally block still disposes the
            // transaction and the connection, so the same transaction cannot be reused afterward.
            try
            {
                // Appel asynchrone du commit
                await transaction.CommitAsync();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur lors du Commit de la transaction.");
                throw;
            }
            finally
            {
                // Nettoyage asynchrone des ressources
                await transaction.DisposeAsync();
                if (connection != null)
                {
                    // Close is skipped on an already closed connection, and the connection is
                    // disposed either way.
                    if (connection.State != ConnectionState.Closed)
                        await connection.CloseAsync();

                    await connection.DisposeAsync();
                }
            }
        }
        /// <summary>
        /// Safe to call from a caller's catch block with a transaction that was never started: null
        /// returns at once, and rollback errors are logged but not rethrown.
        /// </summary>
        public async Task RollbackTransactionAsync(DbTransaction? transaction)
        {
            if (transaction == null) return;
            var connection = transaction.Connection;
            try
            {
                // Rollback asynchrone
                await transaction.RollbackAsync();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur lors du Rollback de la transaction.");
                // On ne throw pas forcément ici car on est souvent dans un bloc 'catch' utilisateur
            }
            finally
            {
                await transaction.DisposeAsync();
                if (connection != null)
                {
                    // Close and dispose are wrapped separately, so a failure while releasing the
                    // connection is only logged and never hides the caller's original exception.
                    try
                    {
                        await connection.CloseAsync();
                        await connection.DisposeAsync();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "Erreur lors de la fermeture de la connexion après Rollback.");
                    }
                }
            }
        }
        #endregion
        #region Database Execution Wrappers (Trace & Debug)
        /// <summary>
        /// Méthode centrale pour exécuter les requêtes avec mesure de performance et logging
        /// </summary>
        private async Task<T> ExecuteWithTraceAsync<T>(Func<IDbConnection, Task<T>> action, string sql, DbTransaction? transaction = null, object? parameters = null, [CallerMemberName] string member = "")
        {
            // The timer exists only when TraceExecutionTime is set; otherwise it is null and
            // HandleStopwatch returns at once.
            var sw = _settings.TraceExecutionTime ? Stopwatch.StartNew() : null;
            // Logged before execution on every call; since the query helpers encrypt first, marked
            // properties appear here as ciphertext.
            LogAsDebug(sql, parameters, member);

            try
            {
                // With a live transaction, the action runs on the transaction's connection and
                // leaves it open, because the transaction owns it.
                if (transaction != null && transaction.Connection != null)
                {
                    var result = await action(transaction.Connection);
                    // Timing is checked only on success; a failing command goes straight to the
                    // error log without a duration.
                    HandleStopwatch(sw, sql, parameters, member);
                    return result;
                }
                else
                {
                    // Appel au Wrapper asynchrone
                    using (var connection = await GetOpenedConnectionAsync())
                    {
                        try
                        {
                            var result = await action(connection);
                            HandleStopwatch(sw, sql, parameters, member);
                            return result;
                        }
                        finally
                        {
                            await connection.CloseAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure on either path is logged with the member name, SQL and parameters,
                // then rethrown unchanged.
                LogAsError(ex, sql, parameters, member);
                throw;
            }
        }

        private void HandleStopwatch(Stopwatch? sw, string sql, object? parameters, string member)
        {
            if (sw == null) return;
            sw.Stop();
            // Strictly greater than the limit: with ExecutionMaxTimeMs 500, a call taking 730 ms
            // logs a warning and one taking exactly 500 ms does not.
            if (sw.ElapsedMilliseconds > _settings.ExecutionMaxTimeMs)
            {
                LogAsWarning(sw.ElapsedMilliseconds, sql, parameters, member);
            }
        }
        /// <summary>
        /// Requête SQL async renvoyant une simple valeur
        /// </summary>
        public async Task<T?> QueryFirstOrDefaultAsync<T>(
            string sql,
            object? parameters = null,
            DbTransaction? transaction = null,
            [CallerMemberName] string member = "",
            bool handleInputEncryption = true,
            bool handleOutputDecryption = true,
            CommandType? commandType = default)
        {
            // Encryption changes the caller's parameter object in place. Properties of anonymous
            // types cannot be written, so they are skipped and passed through as plaintext.
            if (handleInputEncryption && parameters != null)
                ProcessEncrypt(parameters);

            var result = await ExecuteWithTraceAsync(
                conn => SqlMapper.QueryFirstOrDefaultAsync<T>(conn, sql, parameters, transaction, commandType: commandType),
                sql, transaction, parameters, member);

            // Decryption works on the properties of the result, so a plain string result is
            // returned as read: string exposes no writable marked string property.
            if (handleOutputDecryption && result != null)
                ProcessDecrypt(result);

            return result;
        }
        public async Task<TReturn?> ExecuteScalarAsync<TReturn>(
            string sql,
            object? parameters = null,
            DbTransaction? transaction = null,
            [CallerMemberName] string member = "",
            bool handleInputEncryption = true,
            bool handleOutputDecryption = true,
            CommandType? commandType = default)
        {
            if (handleInputEncryption && parameters != null)
                ProcessEncrypt(parameters);

            var result = await ExecuteWithTraceAsync(
                conn => SqlMapper.ExecuteScalarAsync<TReturn>(conn, sql, parameters, transaction, commandType: commandType),
                sql, transaction, parameters, member);

            // Same rule as QueryFirstOrDefaultAsync: scalar results such as int or string carry no
            // marked properties, so this call leaves them unchanged.
            if (handleOutputDecryption && result != null)
                ProcessDecrypt(result);

            return result;
        }

        /// <summary>
        /// Requête SQL async avec valeurs de retour
        /// </summary>
        public async Task<IReadOnlyList<T>> QueryAsync<T>(
            string sql,
            object? parameters = null,
            DbTransaction? transaction = null,
            [CallerMemberName] string member = "",
            bool handleInputEncryption = true,
            bool handleOutputDecryption = true,
            CommandType? commandType = default)
        {
            if (handleInputEncryption && parameters != null) ProcessEncrypt(parameters);

            // ToList runs inside the action, so all rows are read before a connection opened only
            // for this call is closed.
            var results = await ExecuteWithTraceAsync(
                async conn => (await SqlMapper.QueryAsync<T>(conn, sql, parameters, transaction, commandType: commandType)).ToList(),
                sql, transaction, parameters, member) ?? new List<T>();

            if (handleOutputDecryption)
            {
                foreach (var item in results)
                {
                    // Each non-null row is decrypted in place; null entries, possible with
                    // nullable element types, are skipped.
                    if (item != null) ProcessDecrypt(item);
                }
            }
            return results;
        }

        /// <summary>
        /// Requête SQL async sans valeur de retour
        /// </summary>
        public async Task<int> ExecuteAsync<T>(
            string sql,
            T? entity,
            DbTransaction? transaction = null,
            [CallerMemberName] string member = "",
            bool handleInputEncryption = true,
            bool handleOutputDecryption = true,
            CommandType? commandType = default)
        {
            // The entity is encrypted in place before execution, so Dapper binds ciphertext for
            // the marked properties.
            if (handleInputEncryption && entity != null) ProcessEncrypt(entity);

            try
            {
                return await ExecuteWithTraceAsync(
                    conn => SqlMapper.ExecuteAsync(conn, sql, entity, transaction, commandType: commandType),
                    sql, transaction, entity, member);
            }
            finally
            {
                // Runs in finally so the caller's object goes back to plaintext even when the
                // command throws; it happens only when both flags are set, otherwise the entity
                // stays encrypted.
                if (handleInputEncryption && handleOutputDecryption && entity != null) ProcessDecrypt(entity);
            }
        }
        /// <summary>
        /// Fonction de debug pour les connexions SQL
        /// </summary>
        private void LogAsDebug(string sql, object? parameters, string member)
        {
            // Parameters are written through their ToString, so what appears depends on the
            // parameter type.
            _logger.Debug($"SQL Debug [{member}] {Environment.NewLine}Executing: {sql.Trim()} {Environment.NewLine}Parameters: {parameters}");
        }
        private void LogAsWarning(long ms, string sql, object? parameters, string member)
        {
            _logger.Warn($"SQL Warning [{member}] {Environment.NewLine}Time: {ms}ms {Environment.NewLine}SQL: {sql.Trim()} {Environment.NewLine}Parameters: {parameters}");
        }
        private void LogAsError(Exception ex, string sql, object? parameters, string member)
        {
            _logger.Error(ex, $"SQL Error [{member}] {Environment.NewLine}Message: {ex.Message} {Environment.NewLine}SQL: {sql.Trim()} {Environment.NewLine}Parameters: {parameters}");
        }
        #endregion
        #region Encrypt/Decrypt

        /// <summary>
        /// SHA-256 always yields 32 bytes, which gives AES a 256-bit key whatever the length of
        /// Secret; it is recomputed on every Encrypt and Decrypt call.
        /// </summary>
        public byte[] GetDerivedKey()
        {
            // SHA256.HashData est thread-safe et optimisé nativement
            return SHA256.HashData(Encoding.UTF8.GetBytes(_settings.Secret));
        }

        protected string? Encrypt(string? plainText)
        {
            // Null, empty and whitespace-only strings are returned unchanged and never encrypted.
            if (string.IsNullOrWhiteSpace(plainText)) return plainText;

            try
            {
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = GetDerivedKey();
                    // The IV is taken from an HMAC of the plaintext, so the same text always
                    // encrypts to the same output, which lets an encrypted parameter match an
                    // encrypted stored value.
                    aesAlg.IV = GenerateDeterministicIV(plainText, aesAlg.Key, aesAlg.BlockSize / 8);

                    using (var encryptor = aesAlg.CreateEncryptor())
                    {
                        byte[] inputBytes = Encoding.UTF8.GetBytes(plainText);
                        // With the default CBC mode and PKCS7 padding, "abc" (3 bytes) becomes 16
                        // bytes of ciphertext; a 16-byte input becomes 32.
                        byte[] encryptedBytes = encryptor.TransformFinalBlock(inputBytes, 0, inputBytes.Length);

                        // Ordre : IV + EncryptedBytes
                        byte[] result = new byte[aesAlg.IV.Length + encryptedBytes.Length];
                        Buffer.BlockCopy(aesAlg.IV, 0, result, 0, aesAlg.IV.Length);
                        Buffer.BlockCopy(encryptedBytes, 0, result, aesAlg.IV.Length, encryptedBytes.Length);

                        // The 16-byte IV is placed before the ciphertext: "abc" gives 16 + 16 = 32
                        // bytes, which is 44 Base64 characters.
                        return Convert.ToBase64String(result);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur lors du chiffrement des données.");
                throw;
            }
        }

        protected string? Decrypt(string? cipherText)
        {
            // Mirrors Encrypt: null and whitespace come back as given.
            if (string.IsNullOrWhiteSpace(cipherText)) return cipherText;

            try
            {
                byte[] finalBytes = Convert.FromBase64String(cipherText);

                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = GetDerivedKey();

                    int ivSize = aesAlg.BlockSize / 8;
                    byte[] iv = new byte[ivSize];
                    // Input shorter than 16 bytes gives a negative array size and throws, which
                    // lands in the catch below.
                    byte[] encryptedBytes = new byte[finalBytes.Length - ivSize];

                    // On extrait l'IV du DÉBUT (0 à ivSize)
                    Buffer.BlockCopy(finalBytes, 0, iv, 0, ivSize);
                    // On extrait le reste (ivSize à la fin)
                    Buffer.BlockCopy(finalBytes, ivSize, encryptedBytes, 0, encryptedBytes.Length);

                    aesAlg.IV = iv;

                    using (var decryptor = aesAlg.CreateDecryptor())
                    {
                        byte[] decryptedBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                        return Encoding.UTF8.GetString(decryptedBytes);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Échec du déchiffrement.");
                // Any failure returns the input unchanged instead of throwing. This covers bad
                // Base64, a wrong key or bad padding, so a value that was never encrypted is
                // passed through as is.
                return cipherText;
            }
        }
        private static byte[] GenerateDeterministicIV(string input, byte[] key, int size = 16)
        {
            using (var hmac = new HMACSHA256(key))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(input));
                // HMAC-SHA256 gives 32 bytes; resizing to 16 keeps only the first 16 as the IV.
                Array.Resize(ref hash, size); // Tronque le hash à la taille de l'IV
                return hash;
            }
        }

        protected void ProcessEncrypt<T>(T entity) => ProcessEncryption_Core(entity, true);
        protected void ProcessDecrypt<T>(T entity) => ProcessEncryption_Core(entity, false);

        private void ProcessEncryption_Core<T>(T entity, bool isEncrypting)
        {
            if (entity == null) return;

            // The runtime type is used, not T, so an entity passed as object still has its marked
            // properties found.
            var type = entity.GetType();
            // The property list is built once per runtime type and cached in a static shared by
            // every instance with the same generic arguments. Only readable, writable string
            // properties carrying EncryptedAttribute qualify.
            var properties = _encryptedStringPropertiesCache.GetOrAdd(type, t =>
                t.GetProperties()
                 .Where(p => p.CanRead && p.CanWrite && p.PropertyType == typeof(string) && Attribute.IsDefined(p, typeof(EncryptedAttribute)))
                 .ToArray()
            );

            foreach (var prop in properties)
            {
                string valueToProcess = (string)prop.GetValue(entity)!;
                // Null and empty values are skipped here; whitespace passes through, but Encrypt
                // and Decrypt return it unchanged.
                if (!string.IsNullOrEmpty(valueToProcess))
                {
                    string? processedValue = isEncrypting ? Encrypt(valueToProcess) : Decrypt(valueToProcess);
                    // Writes the processed value back onto the same object, which is why the query
                    // helpers change the caller's parameters and results in place.
                    prop.SetValue(entity, processedValue);
                }
            }
        }

        #endregion
    }
}
