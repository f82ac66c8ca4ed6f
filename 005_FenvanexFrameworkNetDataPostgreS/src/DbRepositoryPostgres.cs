/*
 * Plugs Npgsql connections into the shared repository base, which stores the connection string,
 * settings and logger and asks this class for each connection.
 */
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using Npgsql;
using System.Data.Common;

namespace Fenvanex.Framework.Net.Data.PostgreSQL;

public class DbRepositoryPostgres<TSettings, TAuthenticatedUser> : DbRepositoryBase<TSettings, TAuthenticatedUser>
    where TSettings : DataSettingsBase
    where TAuthenticatedUser : AuthenticatedUserBase
{
    public DbRepositoryPostgres(string connectionString, TSettings settings, IAppLogger logger) : base(connectionString, settings, logger)
    {
    }

    /// <summary>
    /// Each call returns a new NpgsqlConnection built from the stored connection string; it is not
    /// opened here.
    /// </summary>
    protected override DbConnection CreateDbConnection() => new NpgsqlConnection(_connectionString);
}
