/*
 * Implements the application repository's data access for PostgreSQL, running SQL through Dapper
 * on Npgsql connections. It covers authentication lookups, failed-login counters and lockout,
 * audit entries, companies and their reports and bank accounts (RIB), files, storage directories,
 * document numbering, software settings, refresh tokens and users. Each public method builds its
 * SQL text, gets a connection from CreateDbConnectionAsync and maps the rows onto model types.
 * Reads and token operations pass the caller's transaction on, while the company, report, RIB,
 * file and numbering writes and deletes pass null instead. Paged searches run a shared FROM/WHERE
 * fragment twice: once as a count, and once with a column list, ORDER BY and LIMIT/OFFSET,
 * returning the page together with the total. Several authentication methods only supply SQL text
 * and leave running it to base-class helpers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Data;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using Dapper;
using Microsoft.AspNetCore.Identity;
using Npgsql;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using System.Data.Common;
using Fenvanex.Framework.Net.Core.Logging;
using System.Linq;

namespace Fenvanex.Framework.Net.Data.PostgreSQL;

/// <summary>
/// PostgreSQL-specific repository; it supplies Npgsql connections and PostgreSQL-dialect SQL
/// (quoted mixed-case identifiers, ON CONFLICT upserts, ilike, intervals) for the operations
/// declared by DbAppRepositoryBase.
/// </summary>
public class DbAppRepositoryPostgres<TSettings, TAuthenticatedUser> : DbAppRepositoryBase<TSettings, TAuthenticatedUser>
    where TSettings : DataSettingsBase
    where TAuthenticatedUser : AuthenticatedUserBase
{
    #region constructor

    /// <summary>
    /// Adds no state of its own; the connection string, settings, password hasher and logger are
    /// all kept by the base class.
    /// </summary>
    public DbAppRepositoryPostgres(string connectionString,
        TSettings settings, IPasswordHasher<TAuthenticatedUser> passwordHasher, IAppLogger logger) : base(connectionString, settings, passwordHasher, logger)
    {
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Connection factory used by the base class; each call yields a new NpgsqlConnection built
    /// from the stored connection string, which is not opened here.
    /// </summary>
    protected override DbConnection CreateDbConnection()
    {
        return new NpgsqlConnection(_connectionString);
    }

    #endregion

    #region public methods
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task AuditTrailAddAsync(AuditTrail audit, DbTransaction transaction = null)
    {
        // Every value except Action is bound as a parameter from the AuditTrail object's
        // properties. The Action column instead receives the text of
        // Constants.SQL.AuditTrail.Action, spliced directly into the SQL.
        var sql = "INSERT INTO auth.\"AuditTrail\" (\"UserId\", \"Table\", \"Action\", \"KeyValues\",\"OldValues\",\"NewValues\",\"AffectedColumns\",\"TableStructure\",\"Sid\") "
                    +$" VALUES( @UserId, @Table, {Constants.SQL.AuditTrail.Action}, @KeyValues, @OldValues, @NewValues, @AffectedColumns ,@TableStructure,@Sid) ";
        
        // AuditBase receives the finished SQL together with the audit object and transaction, and
        // performs the insert.
        await AuditBase(audit, transaction, sql);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<AppSignInResult> AuthenticateApplicationUserAsync(string userName, string password, DbTransaction transaction = null)
    {
        // User Authenticated with UserId
        var sql = @"
Select ""Id"" as Id
FROM auth.""AppUser""
WHERE ""UserName"" = @userName ";

        // The result object is only filled here on the failure path; on success the overload by
        // user id produces the whole result.
        var appsigninresult = new AppSignInResult();
        // Only the Id column is selected, so the TAuthenticatedUser returned carries nothing but
        // its Id; it serves purely to resolve the user name to a key.
        var user = await GetByAsync<TAuthenticatedUser>(sql, new { userName }, transaction);
        // No AppUser row with this UserName means a plain Failed result, with no password check
        // and no failure counter change.
        if (user == null)
        {
            appsigninresult.AuthenticationResult = AuthenticationResult.Failed;
            return appsigninresult;
        }

        // Delegates to the overload taking a user id, which performs the password verification
        // using the same transaction.
        return await AuthenticateApplicationUserAsync(user.Id, password, transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<AppSignInResult> AuthenticateLDAPUserAsync(string userSID, DbTransaction transaction = null)
    {
        // User Authenticated with UserId
        var sql = @"
Select ""Id"" as Id
FROM auth.""AppUser""
WHERE ""UserSID"" = @UserSID ";

        // Same resolve-then-delegate flow as the user-name path, but the user is found by the
        // UserSID column.
        var appsigninresult = new AppSignInResult();
        // The anonymous member is named UserSID so that it binds to the @UserSID placeholder in
        // the query.
        var user = await GetByAsync<TAuthenticatedUser>(sql, new { UserSID = userSID }, transaction);
        if (user == null)
        {
            // An unknown SID yields Failed without reaching the id-based overload.
            appsigninresult.AuthenticationResult = AuthenticationResult.Failed;
            return appsigninresult;
        }

        // Hands over an empty string as the password; the SID match above is the only credential
        // this path supplies.
        return await AuthenticateApplicationUserAsync(user.Id, "", transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task UserResetFailedAttempsAsync(int userId, DbTransaction transaction = null)
    {
        // Clears the lockout and zeroes the failure count in one statement, stamping ModifiedAt
        // with the server clock. The statement needs @userId and @authenticatedUserId, which are
        // bound by ResetLoginFailedAttemptsWithSQLAsync rather than here.
        var sql = @"
UPDATE auth.""AppUser""
    SET ""LockoutEnd"" = null
        ,""LockoutEnabled"" = false
        ,""AccessFailedCount"" = 0
        ,""ModifiedAt"" = now()
        ,""ModifiedBy"" = @authenticatedUserId
WHERE ""Id"" = @userId";
        // Passes typeof(TAuthenticatedUser) along with the SQL; that helper decides how the type
        // is used.
        await ResetLoginFailedAttemptsWithSQLAsync(userId, sql, typeof(TAuthenticatedUser), transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<int> UserIncreaseLoginFailedAttemptsAsync(int userId, DbTransaction transaction = null)
    {
        // coalesce treats a null AccessFailedCount as 0, so a user's first failure stores 1 rather
        // than leaving null.
        var sql = @"
UPDATE auth.""AppUser""
SET ""AccessFailedCount"" = coalesce(""AccessFailedCount"",0) + 1
WHERE ""Id"" = @userId";
        // Returns the int produced by IncreaseLoginFailedAttemptsWithSQLAsync, which runs this SQL
        // for the user.
        return await IncreaseLoginFailedAttemptsWithSQLAsync(userId, sql, transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task UserLockoutAsync(int userId, DbTransaction transaction = null)
    {
        // LockoutEnd becomes the current timestamp plus @LockoutEnd cast to interval, so the value
        // bound by the helper must be something PostgreSQL can cast to an interval.
        var sql = @"
UPDATE auth.""AppUser""
SET ""LockoutEnd"" = current_timestamp  + cast( @LockoutEnd as interval)
    ,""LockoutEnabled"" = true
WHERE ""Id"" = @userId";
        // LockoutAccountWithSQLAsync binds the parameters and executes the statement.
        await LockoutAccountWithSQLAsync(userId, sql, transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<CompanySearchResponse> Companies_Search(CompanySearchRequest request, DbTransaction transaction = null)
    {
        // The WHERE restricts companies to those the caller may see. User id 1 gets every company
        // through the first branch. Any other user gets, from their active UserRight rows, each
        // granted company, its parent, and the children of each granted company. UNION removes
        // duplicates, and the LEFT JOIN adds the parent name where a parent exists.
        const string sqlFrom = @"
FROM  base.""Company"" c
LEFT JOIN base.""Company"" cp ON c.""ParentId"" = cp.""Id""
WHERE c.""Id"" in (
        SELECT * 
        FROM
        (
		 (
		 --->Get all companies
		 SELECT c.""Id""
         FROM base.""Company"" c
		   WHERE @authenticatedUserId = 1 -- Administrative User
		 )
		 UNION
         (
		 --->Get parent companies of allowed child
         SELECT c.""ParentId""
         FROM auth.""UserRight"" ur
         INNER JOIN   base.""Company"" c ON ur.""CompanyId"" = c.""Id"" 
         WHERE ur.""IsActive"" = true
			 and ur.""UserId"" = @authenticatedUserId
		 )
		 UNION
		 (
		 --->Get child companies of allowed parent & child
		SELECT c.""Id""
        FROM auth.""UserRight"" ur
        INNER JOIN base.""Company"" c on ur.""CompanyId"" = c.""ParentId""
		WHERE ur.""IsActive"" = true
			and ur.""UserId"" = @authenticatedUserId

         UNION
        
         SELECT c.""Id""
        FROM auth.""UserRight"" ur
        INNER JOIN base.""Company"" c on ur.""CompanyId"" = c.""Id""
        WHERE ur.""IsActive"" = true
			and ur.""UserId"" = @authenticatedUserId
		 )
	 ) AS ""CompanyIDs"" )";

        // The connection is obtained with the caller's transaction and is used for both queries
        // below.
        using var conn = await CreateDbConnectionAsync(transaction);
        // The first pass reuses the same FROM/WHERE fragment under count(*), so the total matches
        // exactly the rows the paged query can return.
        var sql = "select count(*) " + sqlFrom;


        // QueryMultipleAsync is given a single SELECT here, so only one result set is read from
        // it.
        using var multi = await conn.QueryMultipleAsync(sql, new
        {
            companyName = request.CompanyName,
            authenticatedUserId = request.AuthenticatedUserId,
            parentId = ToNullIfZero(request.ParentId),
            companyTypeId = ToNullIfZero(request.CompanyType)
        }, transaction);
        // This is the total before paging, returned alongside the page so the caller can compute
        // the page count.
        var totalCount = await multi.ReadFirstAsync<int>();
        sql = @"
SELECT c.""Id"" as ""CompanyId""
    ,c.""CompanyName"" 
    ,c.""Address"" 
    ,c.""TaxNo""  
    ,c.""TaxOffice""  
    ,cp.""CompanyName"" as ""ParentCompanyName""    
" + sqlFrom;

        // SortColumn is wrapped in double quotes and qualified with c. Any embedded double quote
        // is doubled, so the name stays a single quoted identifier. The direction comes from
        // IsSortAscending.
        sql += " ORDER BY c.\"" + request.SortColumn?.Replace("\"", "\"\"") + "\" " + (request.IsSortAscending ? "asc" : "desc");

        // Paging is applied after sorting: for example StartIndex 20 and Take 10 skip 20 rows and
        // return rows 21 to 30 of the ordered result.
        sql += " LIMIT @take OFFSET @startIndex";

        // Gets the same filter parameters as the count so both passes see the same rows, plus take
        // and startIndex for the LIMIT/OFFSET.
        var companyResponse = await conn.QueryAsync<CompanyToList>(sql, new
        {
            companyName = request.CompanyName,
            authenticatedUserId = request.AuthenticatedUserId,
            parentId = ToNullIfZero(request.ParentId),
            companyTypeId = ToNullIfZero(request.CompanyType),
            take = request.Take,
            startIndex = request.StartIndex
        }, transaction);

        // Count is the unpaged total from the first query, while Result holds only the requested
        // page.
        return new CompanySearchResponse()
        {
            Result = companyResponse.ToList(),
            Count = totalCount
        };
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<AppCompanyToEdit> Company_GetForEdit(int companyId, DbTransaction transaction = null)
    {
        // Id is selected again under the alias CompanyId next to c.*, so Dapper can fill a
        // CompanyId property as well as the columns of the same names.
        const string sql = @"
Select c.""Id"" as ""CompanyId""
    ,c.*
From  base.""Company"" c
WHERE c.""Id"" = @companyId ";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Returns null when no company has this id.
        return await conn.QueryFirstOrDefaultAsync<AppCompanyToEdit>(sql, new { companyId }, transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<int?> Company_Edit(AppCompanyToEdit company, DbTransaction transaction = null)
    {
        // Upsert keyed on Id: a new Id inserts a row, and an existing Id overwrites the name,
        // address, tax fields and ParentId. RETURNING gives back the Id in both cases.
        const string sql = @"
    INSERT INTO base.""Company"" 
        (""Id"",""CompanyName"",""Address"",""TaxOffice"",""TaxNo"", ""ParentId"")
    VALUES(
        @CompanyId,@CompanyName,@Address,@TaxOffice,@TaxNo,@ParentId
	)
    ON CONFLICT(""Id"")
        DO UPDATE SET  ""CompanyName"" = EXCLUDED.""CompanyName"" 
        ,""Address"" = EXCLUDED.""Address""   
        ,""TaxOffice"" = EXCLUDED.""TaxOffice"" 
        ,""TaxNo"" = EXCLUDED.""TaxNo"" 
        ,""ParentId"" = EXCLUDED.""ParentId"" 
    RETURNING ""Id"";";

        // Passes null to CreateDbConnectionAsync and no transaction to the query, so this write
        // does not join the transaction argument.
        using var conn = await CreateDbConnectionAsync(null);
        // QuerySingleAsync expects exactly one row, which RETURNING always supplies for a
        // successful insert or update. CompanyId is sent as given, with no zero-to-null mapping.
        return await conn.QuerySingleAsync<int>(sql, new
        {
            company.CompanyId,
            company.CompanyName,
            company.Address,
            company.TaxOffice,
            company.TaxNo,
            company.ParentId
        });
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<DeleteResult> Company_Delete(int companyId, DbTransaction transaction = null)
    {
        // The delete runs only after the child-company check below has passed.
        const string sql = @"
DELETE from base.""Company"" c
WHERE c.""Id"" = @companyId  ";

        // The query returns the number of child companies plus one. Zero children yields 1 and
        // lets the delete go ahead; two children yield 3.
        const string sqlCheck = @"
select (count(*)+1) ""Count"" 
from base.""Company"" c2 
WHERE c2.""ParentId"" = @companyId";

        // The check and the delete share one connection but pass no transaction.
        using var conn = await CreateDbConnectionAsync(null);
        var totalReportCount = await conn.QueryFirstOrDefaultAsync<int>(sqlCheck, new
        {
            companyId
        });
        // Any value above 1 means at least one company names this one as its parent, so
        // HasRelation is returned and nothing is deleted.
        if (totalReportCount > 1) return DeleteResult.HasRelation;

        // ExecuteAsync returns the affected row count, which is 0 when no company has the id.
        var deletedRecords = await conn.ExecuteAsync(sql, new { companyId });
        if (deletedRecords > 0) return DeleteResult.Deleted;

        // Reached when there were no children and no row matched the id.
        return DeleteResult.NotFound;
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<List<AppCompanyReportToList>> CompanyReports_Search(CompanyReportSearchRequest request, DbTransaction transaction = null)
    {
        // The inner joins drop CompanyReport rows whose ReportType or CompanyId has no matching
        // Report or Company row. When @companyId is null the filter is switched off and reports of
        // all companies are listed.
        const string sql = @"
Select 
     cr.""CompanyId"" 
	,c.""CompanyName"" 
    ,cr.""Language"" 
    ,cr.""ReportType"" 
    ,r.""ReportName"" 
    ,cr.""ReportPath"" 
FROM  base.""CompanyReport"" cr
inner join base.""Report"" r on cr.""ReportType"" = r.""Id""
inner join base.""Company"" c on cr.""CompanyId"" = c.""Id""
WHERE (@companyId is null or c.""Id"" = @companyId)";

        // Unlike the other searches this one is unpaged and unsorted, returning every matching
        // row.
        using var conn = await CreateDbConnectionAsync(transaction);
        // The request's CompanyId goes through ToNullIfZero, and the SQL treats a null value as
        // "all companies".
        return (await conn.QueryAsync<AppCompanyReportToList>(sql, new
        {
            companyId = ToNullIfZero(request.CompanyId)
        }, transaction)).ToList();
    }

    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<AppCompanyReportToEdit> CompanyReport_GetForEdit(int companyId, short reportType, DbTransaction transaction = null)
    {
        // CompanyId and ReportType together identify one report, which matches the conflict target
        // used by CompanyReport_Edit.
        const string sql = @"
Select *
FROM  base.""CompanyReport"" cr
WHERE cr.""CompanyId"" = @companyId and cr.""ReportType"" = @reportType ";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Returns null when the company has no report of this type.
        return await conn.QueryFirstOrDefaultAsync<AppCompanyReportToEdit>(sql, new
        {
            companyId,
            reportType
        }, transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task CompanyReport_Edit(AppCompanyReportToEdit companyReport, DbTransaction transaction = null)
    {
        // Upsert on the composite key (CompanyId, ReportType): an existing pair only has
        // ReportPath and Language replaced. PostgreSQL requires a unique index or constraint on
        // exactly these columns for this ON CONFLICT target.
        const string sql = @"
    INSERT INTO base.""CompanyReport"" 
        (""CompanyId"",""ReportType"",""ReportPath"",""Language"")
    VALUES(
        @CompanyId,@ReportType,@ReportPath,@Language
	)
    ON CONFLICT(""CompanyId"",""ReportType"")
        DO UPDATE SET  ""ReportPath"" = EXCLUDED.""ReportPath""
			,""Language"" = EXCLUDED.""Language""
";
        // Passes null to CreateDbConnectionAsync and no transaction to ExecuteAsync.
        using var conn = await CreateDbConnectionAsync(null);
        // Nothing is returned; the key is already known from the input.
        await conn.ExecuteAsync(sql, new
        {
            companyReport.CompanyId,
            companyReport.ReportType,
            companyReport.ReportPath,
            companyReport.Language,
        });
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<DeleteResult> CompanyReport_Delete(int companyId, short reportType, DbTransaction transaction = null)
    {
        // Removes at most the row for this company and report type pair.
        const string sql = @"
DELETE from base.""CompanyReport"" cr
WHERE cr.""CompanyId"" = @companyId and cr.""ReportType"" = @reportType ";

        // Passes null to CreateDbConnectionAsync and no transaction to ExecuteAsync.
        using var conn = await CreateDbConnectionAsync(null);

        // The affected row count is what separates Deleted from NotFound below.
        var deletedRecords = await conn.ExecuteAsync(sql, new
        {
            companyId,
            reportType
        });

        // A count above zero means the pair existed and was removed.
        if (deletedRecords > 0) return DeleteResult.Deleted;

        // Reached when no row matched the pair.
        return DeleteResult.NotFound;
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<CompanyRIBSearchResponse> CompanyRIBs_Search(CompanyRIBSearchRequest request, DbTransaction transaction = null)
    {
        // WHERE true lets the optional filter below be added as an AND clause without checking
        // whether a WHERE already exists.
        var sqlFrom = @"
FROM base.""RIB"" r
INNER JOIN base.""Company"" c ON r.""CompanyId"" = c.""Id""
WHERE true";
        // The company filter is only added when ToNullIfZero returns a value. Otherwise the SQL
        // has no @companyId at all and bank accounts of every company are counted and listed.
        if (ToNullIfZero(request.CompanyId) != null) sqlFrom += " AND r.\"CompanyId\" = @companyId";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // The count uses the same fragment, including the optional company filter, as the paged
        // query.
        var sql = "select count(*) " + sqlFrom;

        // Only one result set, the count, is read from this call.
        using var multi = await conn.QueryMultipleAsync(sql, new
        {
            companyId = ToNullIfZero(request.CompanyId),
            request.Take,
            request.StartIndex
        }, transaction);
        // Unpaged total, returned as Count.
        var totalCount = await multi.ReadFirstAsync<int>();
        // Id is aliased as RIBId to match the list model, and the remaining columns map by name.
        sql = @"
SELECT r.""Id"" as RIBId,r.""CompanyId"",r.""Bank"",r.""BankBranch"",r.""BankCode"",r.""BranchCode"",r.""IBAN"",r.""AccountNo"",r.""Swift""
" + sqlFrom;
        // SortColumn is qualified with r and double-quoted, with embedded quotes doubled; the
        // direction comes from IsSortAscending.
        sql += " ORDER BY r.\"" + request.SortColumn?.Replace("\"", "\"\"") + "\" " + (request.IsSortAscending ? "asc" : "desc");
        // For example StartIndex 0 and Take 25 return the first 25 rows of the sorted result.
        sql += " LIMIT @take OFFSET @startIndex";

        // Gets the same companyId as the count so that both passes filter alike.
        var companyResponse = await conn.QueryAsync<AppRIBToList>(sql, new
        {
            companyId = ToNullIfZero(request.CompanyId),
            take = request.Take,
            startIndex = request.StartIndex
        }, transaction);

        // Count is the unpaged total from the first query, while Result holds only the requested
        // page.
        return new CompanyRIBSearchResponse()
        {
            Result = companyResponse.ToList(),
            Count = totalCount
        };
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<AppCompanyRIBToEdit> CompanyRIB_GetForEdit(int companyRIBId, DbTransaction transaction = null)
    {
        // Id is also exposed as RIBId so Dapper fills that property as well as the r.* columns.
        const string sql = @"
Select  r.""Id"" as ""RIBId""
    ,r.*
FROM  base.""RIB"" r
WHERE r.""Id"" = @companyRIBId ";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Returns null for an unknown id.
        return await conn.QueryFirstOrDefaultAsync<AppCompanyRIBToEdit>(sql, new
        {
            companyRIBId
        }, transaction);

    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<int?> CompanyRIB_Edit(AppCompanyRIBToEdit companyRIB, DbTransaction transaction = null)
    {
        // Upsert keyed on Id. On conflict every column except Id is overwritten, CompanyId
        // included, so an account can be moved to another company. RETURNING yields the row's Id.
        const string sql = @"
INSERT INTO base.""RIB"" 
        ( ""Id"",""CompanyId"",""Bank"",""BankBranch"",""BankCode"",""BranchCode"",""IBAN"",""AccountNo"",""Swift"")
VALUES(
        @ribId,@companyId,@bank,@bankBranch,@bankCode,@branchCode,@iban,@accountno,@swift
	)
ON CONFLICT(""Id"")
        DO UPDATE SET ""CompanyId""  = EXCLUDED.""CompanyId"" 
        ,""Bank""  = EXCLUDED.""Bank"" 
        ,""BankBranch""  = EXCLUDED.""BankBranch"" 
        ,""BankCode""  = EXCLUDED.""BankCode"" 
        ,""BranchCode""  = EXCLUDED.""BranchCode"" 
        ,""IBAN""  = EXCLUDED.""IBAN"" 
        ,""AccountNo""  = EXCLUDED.""AccountNo"" 
        ,""Swift""  = EXCLUDED.""Swift"" 
    RETURNING ""Id"";";

        // Passes null to CreateDbConnectionAsync and no transaction to the query.
        using var conn = await CreateDbConnectionAsync(null);
        // A RIBId of 0 is sent as null, and the remaining parameter names match the lower-case
        // placeholders in the SQL.
        return await conn.QuerySingleAsync<int>(sql, new
        {
            ribId = companyRIB.RIBId == 0 ? null : companyRIB.RIBId,
            companyId = companyRIB.CompanyId,
            bank = companyRIB.Bank,
            bankBranch = companyRIB.BankBranch,
            bankCode = companyRIB.BankCode,
            branchCode = companyRIB.BranchCode,
            iban = companyRIB.IBAN,
            accountno = companyRIB.AccountNo,
            swift = companyRIB.Swift
        });
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<DeleteResult> CompanyRIB_Delete(int companyRIBId, DbTransaction transaction = null)
    {
        // Removes at most one bank account row, selected by Id.
        const string sql = @"
DELETE from base.""RIB"" r
WHERE r.""Id"" = @companyRIBId ";

        // Passes null to CreateDbConnectionAsync and no transaction to ExecuteAsync.
        using var conn = await CreateDbConnectionAsync(null);
        var deletedRecords = await conn.ExecuteAsync(sql, new { companyRIBId });
        // Zero affected rows means the id did not exist.
        return deletedRecords == 0 ? DeleteResult.NotFound : DeleteResult.Deleted;
    }
    
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<AppFileToEdit> AppFile_GetForEdit(int appFileId, DbTransaction transaction = null)
    {
        // Selects the whole File row, Content included, so the result can be large.
        const string sql = @"
Select * 
From  base.""File"" f
WHERE f.""Id""  = @appFileId ";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Returns null for an unknown file id.
        return await conn.QueryFirstOrDefaultAsync<AppFileToEdit>(sql, new
        {
            appFileId
        }, transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<int?> AppFile_EditAsync(AppFileToEdit itemToEdit, DbTransaction transaction = null)
    {

        // On insert a null @content becomes an empty bytea through convert_to, and AddedTime and
        // LastUpdateTime both take now(). The update branch always replaces CompanyId,
        // FileCategory, StorageDirectoryId, FileName and ContentType; further SET items are
        // appended below.
        var sql = @"
INSERT INTO base.""File"" 
        (""Id"",""CompanyId"",""FileCategory"",""StorageDirectoryId"",""FileName"",""Content"",""ContentType"",""Title"",""AddedTime"",""StorageObjectId"",""LastUpdateTime"")
VALUES(
        @appFileId,@companyId,@fileCategory,@storageDirectoryId,@fileName,COALESCE(@content, convert_to('',  'UTF8')),@contentType,@title,now(),@storageObjectId,now()
)
ON CONFLICT(""Id"")
        DO UPDATE SET  ""CompanyId""  = EXCLUDED.""CompanyId"" 
        ,""FileCategory""  = EXCLUDED.""FileCategory"" 
        ,""StorageDirectoryId""  = EXCLUDED.""StorageDirectoryId"" 
        ,""FileName""  = EXCLUDED.""FileName"" 
        ,""ContentType""  = EXCLUDED.""ContentType""  ";
        // Content is only overwritten when the caller supplies it, so metadata can be edited
        // without resending the stored bytes.
        if (itemToEdit.Content != null)
        {
            sql += @" ,""Content""  = EXCLUDED.""Content"" ";
        }

        // Likewise, a null Title keeps the stored title.
        if (itemToEdit.Title != null)
        {
            sql += @" ,""Title""  = EXCLUDED.""Title"" ";
        }

        // Every update refreshes LastUpdateTime and replaces StorageObjectId, while AddedTime
        // keeps its insert value. RETURNING gives the file Id.
        sql += @" ,""LastUpdateTime""  = now() 
        ,""StorageObjectId""  = EXCLUDED.""StorageObjectId""  
    RETURNING ""Id"";";

        // Passes null to CreateDbConnectionAsync and no transaction to the query.
        using var conn = await CreateDbConnectionAsync(null);
        // An AppFileId of 0 is sent as null, and the other values bind to the lower-case
        // placeholders.
        return await conn.QuerySingleAsync<int>(sql, new
        {
            appFileId = itemToEdit.AppFileId == 0 ? null : itemToEdit.AppFileId,
            companyId = itemToEdit.CompanyId,
            fileCategory = itemToEdit.FileCategory,
            storageDirectoryId = itemToEdit.StorageDirectoryId,
            fileName = itemToEdit.FileName,
            content = itemToEdit.Content,
            contentType = itemToEdit.ContentType,
            title = itemToEdit.Title,
            storageObjectId =itemToEdit.StorageObjectId
        });
    }
    

    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<AppStorageDirectoryToList> StorageDirectoryGetDefaultAsync(DbTransaction transaction = null)
    {
        // Picks the directory flagged IsDefault, exposing Id as StorageDirectoryId.
        const string sql = @"
SELECT  
	 ""Id"" as ""StorageDirectoryId""
	,""Name""
	,""Description""
FROM base.""StorageDirectory"" 
WHERE ""IsDefault"" = true";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Without ORDER BY, any one flagged row may be returned if several are flagged; null is
        // returned if none is.
        return await conn.QueryFirstOrDefaultAsync<AppStorageDirectoryToList>(sql, transaction: transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<AppStorageDirectoryToList> StorageDirectoryGetAsync(int storageDirectoryId, DbTransaction transaction = null)
    {
        // Same projection as the default lookup, but selected by Id.
        const string sql = @"
SELECT  
	 ""Id"" as ""StorageDirectoryId""
	,""Name""
	,""Description""
FROM base.""StorageDirectory"" 
WHERE ""Id"" = @storageDirectoryId";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Returns null when the id matches no directory.
        return await conn.QueryFirstOrDefaultAsync<AppStorageDirectoryToList>(sql, new
        {
            storageDirectoryId
        }, transaction);
    }
    
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<NumberingSearchResponse> Numbering_SearchAsync(NumberingSearchRequest request, DbTransaction transaction = null)
    {
        // Builds each numbering's Prefix plus today's date formatted with StringFormat plus
        // Suffix, and keeps the rows where that text contains the term, ignoring case (ilike). In
        // PostgreSQL || with a null operand gives null, so a row with a null Prefix or Suffix does
        // not match. FormattedDate shows the current date in the row's format.
        const string sql = @"
SELECT
	 n.""Id"" as ""NumberingId""
	,n.""Title""
	,n.""Suffix""
	,n.""Prefix""
	,n.""Counter""
	,n.""StringFormat""
	,TO_CHAR(now() , COALESCE(n.""StringFormat"", '')) as ""FormattedDate""

FROM base.""Numbering"" n
WHERE ((n.""Prefix"" || TO_CHAR(now() , COALESCE(n.""StringFormat"", '')) || n.""Suffix"" )  ilike ('%' || @term || '%')   );
";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Unpaged; Count is not set, and only Result is filled.
        return new NumberingSearchResponse()
        {
            Result = (await conn.QueryAsync<AppNumberingToList>(sql, new
            {
                term = ToNullIfZero(request.Term)
            }, transaction)).ToList()
        };
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<AppNumberingToEdit> Numbering_GetForEditAsync(int numberingId, DbTransaction transaction = null)
    {
        // Returns every Numbering column for one id.
        const string sql = @"
Select
 *
From base.""Numbering""
WHERE ""Id"" = @numberingId";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Returns null for an unknown id.
        return await conn.QueryFirstOrDefaultAsync<AppNumberingToEdit>(sql, new
        {
            numberingId
        }, transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<int?> Numbering_EditAsync(AppNumberingToEdit itemToEdit, DbTransaction transaction = null)
    {
        // On insert, a null counter starts at 0. On conflict only Suffix, Prefix and StringFormat
        // change, so Title and Counter keep their stored values when an existing numbering is
        // edited.
        const string sql = @"
INSERT INTO base.""Numbering"" 
        ( ""Id"",""Title"",""Suffix"",""Prefix"",""Counter"",""StringFormat"")
VALUES(
        @numberingid,@title,@suffix,@prefix,COALESCE(@counter, 0),@stringFormat)
ON CONFLICT(""Id"")
        DO UPDATE SET  ""Suffix"" = EXCLUDED.""Suffix"" 
        ,""Prefix"" = EXCLUDED.""Prefix"" 
        ,""StringFormat"" = EXCLUDED.""StringFormat""
RETURNING ""Id"";";

        // Passes null to CreateDbConnectionAsync and no transaction to the query.
        using var conn = await CreateDbConnectionAsync(null);
        // A NumberingId of 0 is sent as null.
        return await conn.QuerySingleAsync<int>(sql, new
        {
            numberingid = itemToEdit.NumberingId == 0 ? null : itemToEdit.NumberingId,
            title = itemToEdit.Title,
            suffix = itemToEdit.Suffix,
            prefix = itemToEdit.Prefix,
            counter = itemToEdit.Counter,
            stringFormat = itemToEdit.StringFormat
        });
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<NumberingGetDocumentNumberResponse> Numbering_GetDocumentNumberAsync(NumberingGetDocumentNumberRequest request, DbTransaction transaction = null)
    {

        // Loads the numbering's format parts, counter and LastUsedDate, which drive the period
        // check below.
        const string sql = @"
SELECT
	 n.""Id"" as ""NumberingId""
	,n.""Title""
	,n.""Suffix""
	,n.""Prefix""
	,n.""Counter""
	,n.""StringFormat""
	,n.""LastUsedDate""

FROM base.""Numbering"" n
WHERE ""Id"" = @numberingId";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // The row is mapped onto the edit model so that LastUsedDate is available.
        var numerbering = await conn.QueryFirstOrDefaultAsync<AppNumberingToEdit>(sql, new
        {
            numberingId = request.NumberingId
        }, transaction);

        // An unknown numbering id gives an Error result with an empty DocumentNo.
        if (numerbering == null) return new NumberingGetDocumentNumberResponse() { DocumentNo = "", Result = ResultType.Error };

        // When no DateValue is given the local current time is used, both for the period check and
        // for the date part of the number.
        var date = request.DateValue ?? DateTime.Now;

        // Refuses a second number within the same period. Day rejects any date on or before the
        // last used day, so an earlier date is refused too. Month compares the yyyy-MM texts, and
        // Year compares the year only. A numbering never used before, with a null LastUsedDate,
        // always passes.
        switch (request.IncreaseType)
        {
            case IncreaseType.Day:
                if (numerbering.LastUsedDate != null && date.Date <= numerbering.LastUsedDate.Value.Date)
                    return new NumberingGetDocumentNumberResponse() { DocumentNo = "", Result = ResultType.ExceedRange };
                break;
            case IncreaseType.Month:
                if (numerbering.LastUsedDate != null && $"{date:yyyy-MM}" == $"{numerbering.LastUsedDate.Value:yyyy-MM}")
                    return new NumberingGetDocumentNumberResponse() { DocumentNo = "", Result = ResultType.ExceedRange };
                break;
            case IncreaseType.Year:
                if (numerbering.LastUsedDate != null && date.Year == numerbering.LastUsedDate.Value.Year)
                    return new NumberingGetDocumentNumberResponse() { DocumentNo = "", Result = ResultType.ExceedRange };
                break;
            // Any other IncreaseType gives NotSet before any counter change.
            default:
                return new NumberingGetDocumentNumberResponse() { DocumentNo = "", Result = ResultType.NotSet };
        }

        // Only the three period types reach this point, so one of the cases below always replaces
        // this empty response.
        var counter = new NumberingSetCounterResponse();
        // Selects which reset flag goes to Numbering_SetCounterAsync: daily, monthly or yearly.
        // The counter argument is 0 in every case.
        switch (request.IncreaseType)
        {
            case IncreaseType.Day:
                counter = await Numbering_SetCounterAsync(request.NumberingId, 0, true, false, false, request.AuthenticatedUserId);
                break;
            case IncreaseType.Month:
                counter = await Numbering_SetCounterAsync(request.NumberingId, 0, false, true, false, request.AuthenticatedUserId);
                break;
            case IncreaseType.Year:
                counter = await Numbering_SetCounterAsync(request.NumberingId, 0, false, false, true, request.AuthenticatedUserId);
                break;
        }

        // The number is Prefix, the date formatted with StringFormat, the counter, then Suffix,
        // with null prefix or suffix treated as empty. For example prefix "INV-", format "yyyyMM",
        // counter 7 and no suffix give "INV-" followed by six date digits and then "7".
        return new NumberingGetDocumentNumberResponse()
        {
            Result = ResultType.Success,
            DocumentNo = (numerbering.Prefix ?? String.Empty) + date.ToString(numerbering.StringFormat) + counter.Counter + (numerbering.Suffix ?? String.Empty)
        };
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<NumberingSetCounterResponse> Numbering_SetCounterAsync(NumberingSetCounterRequest request, DbTransaction transaction = null)
    {
        // Unpacks the request into the overload taking separate arguments, passing the transaction
        // on.
        return await Numbering_SetCounterAsync(request.NumberingId, request.Counter, request.ResetDaily, request.ResetMonthly, request.ResetYearly, request.AuthenticatedUserId, transaction);
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<AppSoftwareSettingToList> GetSoftwareSettingAsync(DbTransaction transaction = null)
    {
        // Reads only AllowMultiSigning.
        const string sql = @"
SELECT 
        ss.""AllowMultiSigning"" 
FROM base.""SoftwareSetting"" ss";
        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Dapper's QueryFirstAsync throws when the table is empty; if there are several rows, the
        // first one returned is used.
        return await conn.QueryFirstAsync<AppSoftwareSettingToList>(sql, transaction: transaction);
    }

    /// <summary>
    /// Stores a new refresh token row. Id is not in the column list, so its value comes from the
    /// table.
    /// </summary>
    public override async Task TokenAddAsync(RefreshToken refreshToken, DbTransaction transaction = null)
    {
        // The parameter names match the RefreshToken property names, so the anonymous object below
        // binds them directly.
        const string sql = @"
INSERT INTO base.""RefreshToken"" 
        ( ""UserId"",""TokenValue"",""ExpirationDate"",""CreatedDate"",""UserAgent"",""IsManuallyRevoked"")
VALUES(
        @UserId, @TokenValue, @ExpirationDate, @CreatedDate, @UserAgent, @IsManuallyRevoked
);";
        // The connection is obtained with the caller's transaction, which is also passed to the
        // command.
        using var conn =
            await CreateDbConnectionAsync(transaction);
        await conn.ExecuteAsync(sql, new
        {
            refreshToken.UserId,
            refreshToken.TokenValue,
            refreshToken.ExpirationDate,
            refreshToken.CreatedDate,
            refreshToken.UserAgent,
            refreshToken.IsManuallyRevoked
        }, transaction);
    }

    /// <summary>
    /// Looks up a token by its exact value.
    /// </summary>
    public override async Task<RefreshToken> TokenGetByValueAsync(string tokenValue,
        DbTransaction transaction = null)
    {
        // Selects the whole row so that expiry, revocation and user agent can be checked by the
        // caller.
        const string sql = @"
SELECT * 
FROM base.""RefreshToken""
WHERE ""TokenValue"" = @tokenValue;";
        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Returns null when no token has this value; if several do, the first one returned is
        // used.
        return await conn.QueryFirstOrDefaultAsync<RefreshToken>(sql, new { tokenValue }, transaction: transaction);
    }

    /// <summary>
    /// Overwrites every stored field of the token row whose Id matches refreshToken.Id.
    /// </summary>
    public override async Task TokenUpdateAsync(RefreshToken refreshToken, DbTransaction transaction = null)
    {
        // @id is bound from the anonymous member Id; Dapper matches parameter names without regard
        // to case.
        const string sql = @"
UPDATE 
    base.""RefreshToken""
SET 
    ""UserId"" = @UserId,
    ""TokenValue"" = @TokenValue,
    ""ExpirationDate"" = @ExpirationDate,
    ""CreatedDate"" = @CreatedDate,
    ""UserAgent"" = @UserAgent,
    ""IsManuallyRevoked"" = @IsManuallyRevoked
WHERE ""Id"" = @id;";
        // Runs within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // The affected row count is discarded, so an unknown Id is not reported.
        await conn.ExecuteAsync(sql, new
        {
            refreshToken.UserId,
            refreshToken.TokenValue,
            refreshToken.ExpirationDate,
            refreshToken.CreatedDate,
            refreshToken.UserAgent,
            refreshToken.IsManuallyRevoked,
            refreshToken.Id
        }, transaction);
    }

    /// <summary>
    /// Purges tokens that expired before a cutoff and returns how many rows were deleted.
    /// </summary>
    public override async Task<int> DeleteOldRefreshTokensAsync(int daysToKeep = 30,
        DbTransaction transaction = null)
    {
        // The cutoff is UTC now minus daysToKeep: with the default 30, tokens that expired more
        // than 30 days ago are deleted. The comparison therefore assumes ExpirationDate is stored
        // in UTC.
        var oldestAllowedDate = DateTime.UtcNow.AddDays(-daysToKeep);
        // Uses ExpirationDate, not CreatedDate, so the age is measured from expiry.
        const string sql = @"
DELETE 
FROM base.""RefreshToken""
WHERE ""ExpirationDate"" < @oldestAllowedDate; ";
        // Runs within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Returns the number of token rows removed.
        return await conn.ExecuteAsync(sql, new { oldestAllowedDate }, transaction);
    }

    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>    
    public override async Task<TAuthenticatedUser> GetAuthenticatedUserDetailsAsync(int userId,
        DbTransaction transaction = null)
    {
        // Loads the listed AppUser columns, including lockout and failure-count state and
        // CompanyId; properties of TAuthenticatedUser with no matching column keep their defaults.
        const string sql = @"
SELECT 
     au.""Id""
    ,au.""AuthenticatedUserTypeId""
    ,au.""FullName""
    ,au.""UserName""
    ,au.""Email""
    ,au.""PhoneNumber""
    ,au.""EmailConfirmed""
    ,au.""PhoneNumberConfirmed""
    ,au.""TwoFactorEnabled""
    ,au.""AccessFailedCount""
    ,au.""LockoutEnabled""
    ,au.""LockoutEnd""
    ,au.""ModifiedBy""
    ,au.""ModifiedAt""
    ,au.""UserSID""
    ,au.""CompanyId""
FROM auth.""AppUser"" au
WHERE au.""Id""  = @userId";

        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Returns null when the user id does not exist.
        return await conn.QueryFirstOrDefaultAsync<TAuthenticatedUser>(sql, new
        {
            userId
        }, transaction);
    }

    #endregion
    #region user

    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<UserSearchResponse> Users_Search(UserSearchRequest request, DbTransaction transaction = null)
    {
        // The inner join keeps only users whose CompanyId matches a Company row, and the left join
        // keeps users without a user type. WHERE true lets the filters below be added as AND
        // clauses.
        var sqlFrom = @"
FROM auth.""AppUser"" au
INNER JOIN base.""Company"" c ON au.""CompanyId"" = c.""Id""
LEFT JOIN auth.""AuthenticatedUserType"" aut ON au.""AuthenticatedUserTypeId"" = aut.""Id""
WHERE true";
        // Callers with id 0 or 1 skip the company restriction and see users of all companies. Any
        // id above 1 adds the same visibility subquery as the company search; for those ids its
        // admin branch never matches, so only the UserRight-based branches apply.
        if (request.AuthenticatedUserId > 1) sqlFrom += @" 
and c.""Id"" in (
        SELECT * 
        FROM
        (
		 (
		 --->Get all companies
		 SELECT c.""Id""
         FROM base.""Company"" c
		   WHERE @authenticatedUserId = 1 -- Administrative User
		 )
		 UNION
         (
		 --->Get parent companies of allowed child
         SELECT c.""ParentId""
         FROM auth.""UserRight"" ur
         INNER JOIN   base.""Company"" c ON ur.""CompanyId"" = c.""Id"" 
         WHERE ur.""IsActive"" = true
			 and ur.""UserId"" = @authenticatedUserId
		 )
		 UNION
		 (
		 --->Get child companies of allowed parent & child
		SELECT c.""Id""
        FROM auth.""UserRight"" ur
        INNER JOIN base.""Company"" c on ur.""CompanyId"" = c.""ParentId""
		WHERE ur.""IsActive"" = true
			and ur.""UserId"" = @authenticatedUserId

         UNION
        
         SELECT c.""Id""
        FROM auth.""UserRight"" ur
        INNER JOIN base.""Company"" c on ur.""CompanyId"" = c.""Id""
        WHERE ur.""IsActive"" = true
			and ur.""UserId"" = @authenticatedUserId
		 )
	 ) AS ""CompanyIDs"" )";

        // The connection is obtained with the caller's transaction, which both queries below also
        // use.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Each text filter is added only when non-blank and is bound unchanged to LIKE, so a match
        // on part of a name needs the caller to include % wildcards.
        if (!string.IsNullOrWhiteSpace(request.FullName)) sqlFrom += @" AND ""FullName"" like @fullname";
        if (!string.IsNullOrWhiteSpace(request.UserName)) sqlFrom += @" AND ""UserName"" like @username";
        if (!string.IsNullOrWhiteSpace(request.Email)) sqlFrom += @" AND ""Email"" like @email";

        // The count uses the same fragment with the same filters as the paged query.
        var sql = "select count(*) " + sqlFrom;
        // Only one result set, the total, is read from this call.
        using var multi = await conn.QueryMultipleAsync(sql, new
        {
            fullName = request.FullName,
            username = request.UserName,
            email = request.Email,
            authenticatedUserId = request.AuthenticatedUserId
        }, transaction);
        var totalCount = await multi.ReadFirstAsync<int>();
        // Id is aliased UserId and the company Id CompanyId, so the list model gets both keys.
        sql = @"
SELECT 
     au.""Id"" as UserId
	,c.""Id"" as CompanyId
	,c.""CompanyName""
    ,""FullName""
    ,""UserName""
    ,""Email""
    ,aut.""UserType""
";
        sql += sqlFrom;
        // The sort column is not qualified with a table alias, so it must be a column name that
        // resolves to a single column across the joined tables.
        sql += " ORDER BY \"" + request.SortColumn?.Replace("\"", "\"\"") + "\" " + (request.IsSortAscending ? "asc" : "desc");
        // Paging comes last, after the filters and the order.
        sql += " LIMIT @take OFFSET @startIndex";

        // Count is the unpaged total, while Result holds only the requested page.
        return new UserSearchResponse()
        {
            Count = totalCount,
            Result = (await conn.QueryAsync<AppUserToList>(sql, new
            {
                fullName = request.FullName,
                username = request.UserName,
                email = request.Email,
                authenticatedUserId = request.AuthenticatedUserId,
                take = request.Take,
                startIndex = request.StartIndex
            }, transaction)).ToList()
        };
    }

    /// <summary>
    /// Returns the Rights value of each active UserRight row for the given user and company, one
    /// long per row, leaving the combining to the caller.
    /// </summary>
    public override async Task<List<long>> User_GetAllRights(int userId, int companyId, DbTransaction transaction = null)
    {
        const string sql = @"
SELECT coalesce(""Rights"") ""Rights""
FROM auth.""UserRight"" ur
LEFT JOIN LATERAL ( 
    SELECT @UserId ""UserId1241547""
) AS UserId1241547 ON ur.""UserId"" = UserId1241547.""UserId1241547""
LEFT JOIN LATERAL ( 
    SELECT @CompanyId ""CompanyId12352214""
) AS CompanyId12352214 ON ur.""CompanyId"" = CompanyId12352214.""CompanyId12352214""
WHERE   
    ur.""UserId"" = coalesce(UserId1241547.""UserId1241547"", 0) and
    ur.""CompanyId"" =  coalesce(CompanyId12352214.""CompanyId12352214"", 0)
	and coalesce(""IsActive"") = true";
        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);

        // The anonymous members bind @UserId and @CompanyId, and a pair with no active rows yields
        // an empty list.
        return (await conn.QueryAsync<long>(sql, new { UserId = userId,  CompanyId = companyId }, transaction)).ToList();
    }
    /// <summary>
    /// Merges every rights mask of the user in the company into one value.
    /// </summary>
    public override async Task<long?> User_GetRights(int userId, int companyId, DbTransaction transaction = null)
    {
        var rightsList = await User_GetAllRights( userId,  companyId,  transaction);

        // If the list is empty or null, return 0
        long rights = 0;
        // An empty list leaves rights at 0, so the method never returns null even though the type
        // allows it.
        if (rightsList != null && rightsList.Any())
        {
            foreach (var right in rightsList)
            {
                // Bitwise OR keeps a bit set if any row sets it: masks 1 and 4 combine to 5, and
                // duplicate masks leave the result unchanged.
                rights |= right; // Add each right using bitwise OR
            }
        }
        return rights ;
    }
    /// <see cref="DbAppRepositoryBase{TSettings, TAuthenticatedUser}"/>
    public override async Task<AppUserToEdit> User_GetForEdit(int userId, DbTransaction transaction = null)
    {
        // Id is repeated as UserId beside au.*, so the edit model gets both its UserId key and the
        // raw columns.
        const string sql = ""
                          + "Select au.\"Id\" as \"UserId\","
                          + "    au.* "
                          + "From auth.\"AppUser\" au "
                          + "WHERE au.\"Id\" = @userId ";
        // Reads within the caller's transaction, if one is given.
        using var conn = await CreateDbConnectionAsync(transaction);
        // Returns null when the user id does not exist.
        return await conn.QueryFirstOrDefaultAsync<AppUserToEdit>(sql, new
        {
            userId = userId
        }, transaction);
    }
    #endregion
}
