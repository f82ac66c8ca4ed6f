/*
 * Loads a user for editing, removes one group membership and searches users, all in PostgreSQL.
 * User_GetForEdit reads the user, every company id, every user group and that user's memberships,
 * then expands them into one entry per company and group pair, each marked by whether a membership
 * row exists. User_RemoveMembership deletes only when exactly one row matches. Users_Search
 * filters by company and active flag in SQL, then by free text in memory.
 */
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using System.Data;
using System.Data.Common;

namespace Fenvanex.Framework.Net.Data.PostgreSQL;

public partial class DbAppRepositoryPostgres<TSettings, TAuthenticatedUser>
    : DbAppRepositoryBase<TSettings, TAuthenticatedUser>
    where TSettings : DataSettingsBase
    where TAuthenticatedUser : AuthenticatedUserBase
{
    public override async Task<AppUserToEdit?> User_GetForEdit(int userId, DbTransaction transaction = null)
    {
        string sqlUser = @"
SELECT U.id, U.first_name, U.last_name, U.email, U.primary_hex_color, U.security_identifier,
       U.user_name, U.password_hash, U.is_active, U.locked_out_ts, U.login_failed_attempts,
       U.must_change_password

  FROM app_user U
  WHERE U.id=@UserId
";
        var tUser = QueryFirstOrDefaultAsync<AppUserToEdit>(sqlUser, new { UserId = userId }, transaction, "User_GetForEdit", true, true);
        if (transaction is not null) await tUser;

        string sqlCompanies = @"
SELECT C.id
  FROM app_company C
";
        // Without a transaction the four queries are started before any is awaited and run concurrently;
        // nothing here orders them relative to one another. With a transaction they run one after another.
        var tCompanies = QueryAsync<int>(sqlCompanies, new { }, transaction, "User_GetForEdit", true, true);
        if (transaction is not null) await tCompanies;

        string sqlGroups = @"
SELECT UG.*
  FROM app_user_group UG
";
        var tGroups = QueryAsync<AppUserGroupToList>(sqlGroups, new { }, transaction, "User_GetForEdit", true, true);
        if (transaction is not null) await tGroups;

        string sqlMemberships = @"
SELECT CM.*
  FROM app_user_group UG
    INNER JOIN app_company_membership CM ON CM.user_group_id=UG.id
  WHERE CM.user_id=@UserId
";
        var tMemberships = QueryAsync<CompanyMembershipComplexResult>(sqlMemberships, new { UserId = userId }, transaction, "User_GetForEdit", true, true);

        // Every task has finished after this, so the .Result reads below do not block; with a
        // transaction the first three were already awaited above.
        await Task.WhenAll(tUser, tCompanies, tGroups, tMemberships);

        AppUserToEdit? response = null;

        // An unknown user id returns null and builds no membership list at all.
        if (tUser.Result is not null)
        {
            response = tUser.Result;
            response.UserMemberships = new List<AppUserMembershipToEdit>();

            // The list is a full grid, not just existing memberships: 2 companies and 3 groups
            // give 6 entries, with IsInGroup true only on pairs that have a membership row.
            if (tCompanies.Result is not null && tGroups.Result is not null)
            {
                var memberships = tMemberships.Result?.ToList() ?? new List<CompanyMembershipComplexResult>();
                foreach (var companyId in tCompanies.Result)
                {
                    foreach (var group in tGroups.Result)
                    {
                        // A row counts only when both its company and its group match the pair; a
                        // linear scan runs for each pair.
                        var membership = memberships.FirstOrDefault(m => m.CompanyId == companyId && m.UserGroupId == group.Id);

                        response.UserMemberships.Add(new AppUserMembershipToEdit
                        {
                            CompanyId = companyId,
                            UserGroup = group,
                            UserId = userId,
                            IsInGroup = membership != null
                        });
                    }
                }
            }
        }

        return response;
    }

    public override async Task<bool> User_RemoveMembership(int companyId, int userGroupId, int userId, DbTransaction? transaction = null)
    {
        bool response = false;

        string sql = @"
SELECT COUNT(id) 
  FROM app_company_membership 
  WHERE company_id=@CompanyId
    AND user_group_id=@UserGroupId
    AND user_id=@UserId
;";

        // The count is issued with a null transaction, not the caller's one.
        var total = await ExecuteScalarAsync<int>(sql, new { CompanyId = companyId, UserGroupId = userGroupId, UserId = userId }, null, "User_RemoveMembership", true, true);

        // Zero matches, or several duplicate rows for the same triple, return false and delete
        // nothing.
        if (total == 1)
        {
            // An exception from the delete is caught here, so the method returns false instead of
            // throwing.
            try
            {
                string sqlDelete = @"
DELETE 
  FROM app_company_membership 
  WHERE company_id=@CompanyId
    AND user_group_id=@UserGroupId
    AND user_id=@UserId
";

                await ExecuteAsync(sqlDelete, new { CompanyId = companyId, UserGroupId = userGroupId, UserId = userId }, null, "User_RemoveMembership", true, true);

                response = true;
            }
            catch
            {
            }
        }

        return response;
    }

    public override async Task<UserSearchResponse> Users_Search(UserSearchRequest request, DbTransaction? transaction = null)
    {
        // The LEFT JOIN keeps users with no membership when CompanyId is null, and DISTINCT
        // collapses the repeated rows a user gets from several memberships; a null CompanyId or
        // IsActive switches that filter off.
        string sql = @"
SELECT DISTINCT U.id, U.first_name, U.last_name, U.email, U.primary_hex_color,
                U.security_identifier, U.user_name, U.is_active,
                U.locked_out_ts, U.login_failed_attempts,
                U.must_change_password
  FROM app_user U
    LEFT OUTER JOIN app_company_membership CM ON CM.user_id=U.id
  WHERE (@CompanyId IS NULL OR CM.company_id = @CompanyId)
    AND (@IsActive IS NULL OR U.is_active=@IsActive)";

        var users = await QueryAsync<AppUserToList>(sql, new { request.CompanyId, request.IsActive }, transaction, "Users_Search", true, true);

        var response = new UserSearchResponse();

        if (users is not null)
        {
            var data = users.AsEnumerable();

            // The term is matched against first name, last name, email and user name joined by
            // spaces; a null or empty term keeps every row.
            if (!string.IsNullOrEmpty(request.SearchTerm))
            {
                data = data.FilterWithText(o => string.Join(' ', o.FirstName, o.LastName, o.Email, o.UserName), request.SearchTerm);
            }
            // When the query returns null, the response goes back in its default state, without
            // this fill step.
            response.FillFromQuery(request, data);
        }

        return response;
    }
}
