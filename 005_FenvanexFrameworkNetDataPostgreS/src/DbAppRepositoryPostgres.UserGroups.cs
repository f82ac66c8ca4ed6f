/*
 * Handles PostgreSQL persistence for user groups and two login-failure operations on users. Every
 * statement goes through the base class helpers, which take the optional transaction and a label
 * naming the operation. UserGroup_GetForEdit builds a grid with one entry per company and user
 * pair, flagged by whether a membership row exists for the group. UserGroup_Edit takes that list
 * back, saves the group row, and then makes the group's app_company_membership rows match the
 * entries flagged IsInGroup. The user methods increment the failed-attempt counter and set the
 * lockout timestamp.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Data.Core;
using Dapper;

namespace Fenvanex.Framework.Net.Data.PostgreSQL;

/// <summary>
/// Implements database operations for authentication using PostgreSQL.
/// </summary>
/// <typeparam name="TSettings">The settings type used for the database connection.</typeparam>
public partial class DbAppRepositoryPostgres<TSettings,TAuthenticatedUser> : DbAppRepositoryBase<TSettings, TAuthenticatedUser>
 where TSettings : DataSettingsBase
  where TAuthenticatedUser : AuthenticatedUserBase
{

        #region User Groups

/// <summary>
/// Only the active flag is filtered in SQL. The text search runs in memory afterwards, and
/// FillFromQuery builds the response from the request and the filtered rows.
/// </summary>
public override async Task<UserGroupSearchResponse> UserGroups_Search(UserGroupSearchRequest request, DbTransaction transaction = null)
{
    // The IS NULL test lets one statement serve both cases: IsActive true returns only active
    // groups, and null returns every group.
    var sql = @"
SELECT UG.id, UG.name, UG.description, UG.access_rights, UG.is_active
  FROM app_user_group UG
  WHERE (@IsActive IS NULL OR UG.is_active=@IsActive)";
    var response = new UserGroupSearchResponse();
    var query = await QueryAsync<AppUserGroupToList>(sql, new
    {
        request.IsActive
    }, transaction, "UserGroups_Search");
    // When the query yields null, the new response is returned as it was constructed.
    if (query is not null)
    {
        var filteredQuery = query.AsEnumerable();
        // A null or empty term skips filtering; otherwise the name, a space and the description
        // are joined into one text and passed to FilterWithText.
        if (!string.IsNullOrEmpty(request.SearchTerm))
            filteredQuery = filteredQuery.FilterWithText(o => o.Name + " " + o.Description, request.SearchTerm);
        response.FillFromQuery(request, filteredQuery);
    }
    return response;
}

/// <summary>
/// A missing Id means insert and an Id means update; either way the group's memberships are then
/// synchronised and the Id is returned.
/// </summary>
public override async Task<int?> UserGroup_Edit(AppUserGroupToEdit userGroup, DbTransaction transaction = null)
{
    ProcessEncrypt(userGroup);
    var sql = string.Empty;
    if (!userGroup.Id.HasValue)
    {
        sql = @"
INSERT INTO app_user_group (name, description, access_rights, is_active)
  VALUES (@Name, @Description, @AccessRights, @IsActive)
  RETURNING id;
";
        // RETURNING id makes the scalar the generated key, which is stored back on userGroup so
        // the membership sync below can use it.
        userGroup.Id = await ExecuteScalarAsync<int?>(sql, new
        {
            userGroup.Name,
            userGroup.Description,
            userGroup.AccessRights,
            userGroup.IsActive
        }, transaction, "UserGroup_Edit");
    }
    else
    {
        sql = @"
UPDATE app_user_group
  SET name=@Name,
      description=@Description,
      access_rights=@AccessRights,
      is_active=@IsActive
  WHERE id=@Id;
                ";
        await ExecuteAsync(sql, new
        {
            userGroup.Id,
            userGroup.Name,
            userGroup.Description,
            userGroup.AccessRights,
            userGroup.IsActive
        }, transaction, "UserGroup_Edit");
    }
    // Membership sync follows both the insert and the update, and is skipped only when no Id is
    // available.
    if (userGroup.Id.HasValue)
    {
        //... check if there are membership records that needs to be insert or deleted.
        var query = @"
SELECT CM.*
  FROM app_company_membership CM
  WHERE CM.user_group_id=@UserGroupId
";
        var currentMemberships = await QueryAsync<CompanyMembershipComplexResult>(query, new
        {
            UserGroupId = userGroup.Id
        }, transaction, "UserGroup_Edit");
        // An entry is added when it is flagged IsInGroup and no current row has the same company
        // and user; for example, entry (company 3, user 7, true) with no matching row gets
        // inserted. A null list adds nothing.
        var membershipsToAdd = userGroup.UserGroupMemberships?.Where(o => o.IsInGroup && currentMemberships?.Any(c => c.CompanyId == o.CompanyId && c.UserId == o.User.Id) != true);
        if (membershipsToAdd?.Any() == true)
        {
            //... insert start
            var sqlInsert = @"
INSERT INTO app_company_membership(company_id, user_group_id, user_id)
  VALUES (@CompanyId, @UserGroupId, @UserId);
";
            foreach (AppUserGroupMembershipToEdit membershipToAdd in membershipsToAdd)
            {
                await ExecuteScalarAsync<int?>(sqlInsert, new
                {
                    CompanyId = membershipToAdd.CompanyId,
                    UserGroupId = userGroup.Id,
                    UserId = membershipToAdd.User.Id
                }, transaction, "UserGroup_Edit");
            }
        }
        // A current row is removed unless the submitted list holds a flagged entry with the same
        // company and user. If UserGroupMemberships is null, Any yields null, the test "!= true"
        // holds, and every existing membership of the group is deleted.
        var membershipsToRemove = currentMemberships?.Where(o => userGroup.UserGroupMemberships?.Any(m => m.IsInGroup && m.CompanyId == o.CompanyId && m.User.Id == o.UserId) != true);
            if (membershipsToRemove?.Any()==true)          
            {
            //... delete start
            var sqlRemove = @"
DELETE FROM app_company_membership
  WHERE company_id=@CompanyId
    AND user_group_id=@UserGroupId
    AND user_id=@UserId;
";
            // Each delete is keyed on company, group and user together, so only that one
            // membership row is removed.
            foreach (CompanyMembershipComplexResult membershipToRemove in membershipsToRemove)
            {
                await ExecuteScalarAsync<int?>(sqlRemove, new
                {
                    CompanyId = membershipToRemove.CompanyId,
                    UserGroupId = userGroup.Id,
                    UserId = membershipToRemove.UserId
                }, transaction, "UserGroup_Edit");
            }
        }
    }
    return userGroup?.Id;
}

/// <summary>
/// Returns null when the group does not exist. Otherwise every company is paired with every user;
/// for example, 2 companies and 3 users give 6 entries, each marked IsInGroup only if a membership
/// row matches.
/// </summary>
public override async Task<AppUserGroupToEdit?> UserGroup_GetForEdit(int userGroupId, DbTransaction transaction = null)
{
    var sqlUserGroup = @"
SELECT UG.id, UG.name, UG.description, UG.access_rights, UG.is_active
  FROM app_user_group UG
  WHERE UG.id=@UserGroupId
";

    var sqlCompanies = @"
SELECT C.id
  FROM app_company C
";
    var sqlUsers = @"
SELECT U.*
  FROM app_user U
";
    var sqlMemberships = @"
SELECT CM.*
  FROM app_company_membership CM
  WHERE CM.user_group_id=@UserGroupId
";
    AppUserGroupToEdit? result = null;
    var usergroup_task = QueryFirstOrDefaultAsync<AppUserGroupToEdit>(sqlUserGroup, new
    {
        UserGroupId = userGroupId
    }, transaction, "UserGroup_GetForEdit");
    // With a transaction, each query is awaited before the next starts, so they run one after
    // another. Without one, all four start at once and are awaited together by WhenAll.
    if (transaction is not null) await usergroup_task;
    var companies_task = QueryAsync<int>(sqlCompanies, new { }, transaction, "UserGroup_GetForEdit");
    if (transaction is not null) await companies_task;
    var users_task = QueryAsync<AppUserToList>(sqlUsers, new { }, transaction, "UserGroup_GetForEdit");
    if (transaction is not null) await users_task;
    var memberships_task = QueryAsync<CompanyMembershipComplexResult>(sqlMemberships, new
    {
        UserGroupId = userGroupId
    }, transaction, "UserGroup_GetForEdit");
    await Task.WhenAll(usergroup_task, companies_task, users_task, memberships_task);
    if (usergroup_task.Result is not null)
    {
        result = usergroup_task.Result;
        result.UserGroupMemberships = new List<AppUserGroupMembershipToEdit>();
        if (companies_task.Result is not null && users_task.Result is not null)
        {   
          // Null membership results are treated as empty, which leaves every entry with IsInGroup
          // false.
          var currentMemberships = memberships_task.Result?.ToList() ?? new List<CompanyMembershipComplexResult>();
            foreach (int companyId in companies_task.Result)
                foreach (var user in users_task.Result)
                {
                    // The match uses company, group and user; a null result means the pair is not
                    // in the group.
                    CompanyMembershipComplexResult? membership = currentMemberships.FirstOrDefault(o => o.CompanyId == companyId && o.UserGroupId == userGroupId && o.UserId == user.Id);
                    result.UserGroupMemberships.Add(new AppUserGroupMembershipToEdit()
                    {
                        CompanyId = companyId,
                        UserGroupId = userGroupId,
                        User = user,
                        IsInGroup = membership is not null
                    });
                }
        }
    }
    return result;
}


        #endregion User Groups


    #region User
    /// <summary>
    /// Increases the failed login attempts of the user.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    public override async Task<int> UserIncreaseLoginFailedAttemptsAsync(int userId, DbTransaction transaction = null)
    {
        // The increment and the read of the new count happen in one statement through RETURNING,
        // so the caller gets the value as it stands after this update.
        string sql = @"
UPDATE app_user 
  SET login_failed_attempts = login_failed_attempts + 1 
  WHERE id = @userId 
  RETURNING login_failed_attempts";

        var attempts = await ExecuteScalarAsync<int>(sql, new
        {
            userId
        }, transaction);

        return attempts;
    }
    /// <summary>
    /// Locks out the user for a fixed amount of time.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    public override async Task UserLockoutAsync(int userId, DbTransaction transaction = null)
    {
        string sql = @"
UPDATE app_user 
  SET locked_out_ts = @lockoutDate 
  WHERE id = @userId";

        // The lockout timestamp is the current UTC time at the moment of the call.
        DateTime lockOutDate = DateTime.UtcNow;

        await ExecuteAsync(sql, new
        {
            userId,
            lockOutDate
        }, transaction);
    }

    #endregion User

}
