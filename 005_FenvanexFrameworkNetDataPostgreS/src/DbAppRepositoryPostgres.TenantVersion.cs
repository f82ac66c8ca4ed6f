/*
 * Stores and reads tenant users, user groups, company memberships, file records, audit entries and
 * sign-in state with parameterised SQL against PostgreSQL, as one part of a partial repository
 * class. The user and group edit methods pick INSERT ... RETURNING id or UPDATE from the incoming
 * Id. They then reconcile company memberships through GetCompanyMembershipsCore,
 * UpdateCompanyMembershipsForUserGroup and InsertCompanyMemberships, and refill the cached user
 * and group lists from the *_ListForCurrentTenantCore queries. The user and membership writers
 * drop those cache entries first, so readers do not get stale lists. Sign-in looks the user up by
 * name, checks the tenant and password, records the last login, grants a first membership on first
 * login and loads the authorized user.
 */
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Exception;
using Fenvanex.Framework.Net.Core.Helper;
using Fenvanex.Framework.Net.Core.Interface;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Data;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using Dapper;
using Microsoft.AspNetCore.Identity;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.Data.PostgreSQL
{
    public partial class DbAppRepositoryPostgres<TSettings, TAuthenticatedUser> : DbAppRepositoryBase<TSettings, TAuthenticatedUser> 
        where TSettings : DataSettingsBase
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        #region User handling

        /// <summary>
        /// Returns the user's Id, which the insert assigns. Before writing, it reads the cached
        /// user list and clears that entry only when the edited user appears in it after filtering
        /// by the request company. An uncached list is left alone.
        /// </summary>
        public override async Task<int?> User_Edit(AppUserToEdit user, DbTransaction? transaction = null)
        {
            var redisCached = GetFromCache<IReadOnlyList<AppUserToList>>(Constants.ServiceCacheItemPolicyKey_App_ListAppUsers);
            if (redisCached is not null)
            {
                var dapperFilter2 = new DapperFilterGroup(DapperFilterGroupLogic.And, Host.RequestDbCompanyId);
                // The filter group carries only the request company id. The lambda supplies the
                // joined name, email and user-name text that each cached user is matched against.
                var users = redisCached.Applyfilter(dapperFilter2, o => string.Join(' ', o.FirstName, o.LastName, o.Email, o.UserName)).ToList();
                // FirstOrDefault yields the default when no cached user has this Id, so the check
                // below clears the cache only on a real match.
                var userId = users.Where(o => o.Id == user.Id).Select(o => o.Id).FirstOrDefault();
                if (userId > 0)
                    RemoveFromCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUsers);
            }

            #region sql generation (when needed) and execution

            // A null or zero Id means a new row. The insert writes password_hash from the object,
            // while the update never touches it, so existing passwords change only through the
            // password methods below.
            if (user.Id == null || user.Id == 0)
            {
                // INSERT
                var sql = @"
INSERT INTO app_user (is_active, display_name, first_name, last_name, user_name, email_address, phone_number, password_hash)
  VALUES (@IsActive, @DisplayName, @FirstName, @LastName, @UserName, @EmailAddress, @PhoneNumber, @Password_Hash) 
                RETURNING id;
            ";

                // RETURNING id makes the scalar the generated key, which is written back onto the
                // object so the membership step below can use it.
                user.Id = await ExecuteScalarAsync<int>(sql, user, transaction);
            }
            else
            {
                // UPDATE
                var sql = @"
UPDATE app_user 
  SET is_active = @IsActive, display_name = @DisplayName, 
      first_name = @FirstName, last_name = @LastName, 
      user_name = @UserName, email_address = @EmailAddress, 
      phone_number = @PhoneNumber
  WHERE id = @Id;";

                await ExecuteAsync(sql, user, transaction);
            }

            if (user.Id == null)
                throw new BusinessException(StaticMessages.ItemNotFoundOrUpdated);

            #endregion sql generation (when needed) and execution

            // handle company memberships
            var currentMemberships = (from i in await GetCompanyMembershipsCore(false, true, false, user.Id) where i.CreatedDate != null select i).AsList();
            (from j in user.UserMemberships where j.IsInGroup && !currentMemberships.Any(cm => cm.CompanyId == j.CompanyId && cm.UserGroupId == j.UserGroup.Id) select j).ToList().ForEach(c => c.UserGroup = null);
            // The persisted memberships are those with a CreatedDate. Requested entries marked
            // IsInGroup with no persisted match for the same company and group have their
            // UserGroup cleared. The outer where tests user.UserMemberships, not the row, so
            // candidates is either every membership of the user or empty. The second
            // GetCompanyMembershipsCore call returns a fresh list rather than the filtered one.
            var candidates = (from t in (await GetCompanyMembershipsCore(false, true, false, user.Id)) where user.UserMemberships != null select t).ToList();
            // Each candidate is adjusted from the user's requested memberships before the batch
            // insert.
            candidates.ForEach(cm => UpdateCompanyMembershipsForUserGroup(user, cm));

            // The whole candidate list is handed over. Which rows are actually written is decided
            // inside InsertCompanyMemberships.
            await InsertCompanyMemberships(candidates);

            // Both lists are rebuilt from the database after the writes, so the next cached read
            // reflects this edit, including membership changes that affect group lists.
            SetInCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUsers, await User_ListForCurrentTenantCore());
            SetInCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUserGroups, await UserGroup_ListForCurrentTenantCore());

            return user.Id;
        }

        /// <summary>
        /// The cache is cleared before the lookup, even when the user is not found.
        /// </summary>
        public override async Task<DeleteResult> User_Delete(int userId, DbTransaction? transaction = null)
        {
            RemoveFromCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUsers);

            // The user is loaded to read IsLocked and to supply the SQL parameters.
            var users = await Users_GetForEditByIds(new List<int>() { userId });
            var user = users.AsList().FirstOrDefault();

            #region sql generation (when needed) and execution

            // An unknown id runs no SQL and still falls through to ItemWasDeleted.
            if (user != null)
            {
                // Locked users are never removed. The caller gets ItemIsUndeletable and no rows
                // change.
                if (user.IsLocked)
                    return DeleteResult.ItemIsUndeletable;

                // Rows that reference the user go first and the app_user row last, in one batch.
                // The third statement binds @UserId, taken from the loaded user object, while the
                // others bind @Id.
                var sql = "DELETE FROM app_company_membership_group WHERE user_id = @Id;"
                    + " DELETE FROM app_user_role WHERE user_id = @Id;"
                    + " DELETE FROM app_user_group_membership WHERE user_id = @UserId;"
                    + " DELETE FROM app_user WHERE id = @Id; ";

                await ExecuteAsync(sql, user);
            }

            #endregion sql generation (when needed) and execution

            return DeleteResult.ItemWasDeleted;
        }

        /// <summary>
        /// A membership change alters both the user list and the group list, so both cache entries
        /// are dropped.
        /// </summary>
        public override async Task<bool> User_AddMembership(int companyId, int userGroupId, int userId, DbTransaction? transaction = null)
        {
            RemoveFromCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUserGroups);
            RemoveFromCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUsers);

            #region sql generation (when needed) and execution

            // The row is identified by the triple of group, company and user.
            var sql = @"UPSERT INTO app_user_group_membership (user_group_id, company_id, user_id) 
                        VALUES (@UserGroupId, @CompanyId, @UserId);
            ";
            var parameters = new { UserGroupId = userGroupId, CompanyId = companyId, UserId = userId };
            await ExecuteAsync<dynamic>(sql, parameters, returnRowsAffected: false);

            #endregion sql generation (when needed) and execution

            // Always true once the statement returns. Failures surface as exceptions, not false.
            return true;
        }

        /// <summary>
        /// Both caches are dropped for the same reason as in User_AddMembership.
        /// </summary>
        public override async Task<bool> User_RemoveMembership(int companyId, int userGroupId, int userId, DbTransaction? transaction = null)
        {
            RemoveFromCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUserGroups);
            RemoveFromCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUsers);

            #region sql generation (when needed) and execution

            var sql = @"DELETE FROM app_user_group_membership
                        WHERE user_group_id = @UserGroupId AND company_id = @CompanyId AND user_id = @UserId;
            ";
            var parameters = new { UserGroupId = userGroupId, CompanyId = companyId, UserId = userId };
            await ExecuteAsync<dynamic>(sql, parameters, returnRowsAffected: false);

            #endregion sql generation (when needed) and execution

            // True even when no row matched the triple, because rows affected are not requested.
            return true;
        }

        /// <summary>
        /// Sets a temporary password beside the regular one. password_hash itself stays unchanged
        /// until UpdatePasswordForUserAsync runs.
        /// </summary>
        public override async Task<bool> ForcePasswordResetAsync(int userId, string temporaryPassword)
        {
            // Any exception, from hashing or from the update, is swallowed and reported as false.
            // An id with no row still returns true.
            try
            {
                RemoveFromCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUsers);

                #region sql generation (when needed) and execution

                var sql = @"UPDATE app_user
                            SET temporary_password_hash = @TemporaryPasswordHash, temporary_password_is_active = 1
                            WHERE id = @UserId ";
                var user = new { UserId = userId, TemporaryPasswordHash = Host.SecurityInstance.CreatePasswordHash(temporaryPassword) };

                await ExecuteAsync(sql, user);

                #endregion sql generation (when needed) and execution

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The update runs only when the row has an active temporary password or its stored hash
        /// equals the hash computed from oldPassword. It also clears the temporary password, so it
        /// can be used only once.
        /// </summary>
        public override async Task<bool> UpdatePasswordForUserAsync(int userId, string? oldPassword, string newPassword, DbTransaction? transaction = null)
        {
            RemoveFromCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUsers);

            #region sql generation (when needed) and execution

            var sql = @"UPDATE app_user
                        SET password_hash = @PasswordHash, temporary_password_is_active = 0, temporary_password_hash = null 
                        WHERE id = @UserId AND (temporary_password_is_active = 1 OR password_hash = @OldPasswordHash);";

            var parameters = new { UserId = userId, PasswordHash = Host.SecurityInstance.CreatePasswordHash(newPassword), OldPasswordHash = Host.SecurityInstance.CreatePasswordHash(oldPassword) };

            // The result is the number of affected rows. For example, a user with
            // temporary_password_is_active = 1 is updated whatever oldPassword holds, giving 1 and
            // true, while a wrong old password with no active temporary password gives 0 and
            // false.
            var tmpAffected = await ExecuteAsync(sql, parameters, transaction);

            #endregion sql generation (when needed) and execution

            return tmpAffected > 0;
        }

        #endregion

        #region UserGroup handling

        /// <summary>
        /// Returns one page of active groups plus two counts, and caches the page under the
        /// group-list key.
        /// </summary>
        public override async Task<UserGroupSearchResponse> UserGroups_Search(UserGroupSearchRequest request, DbTransaction? transaction = null)
        {
            // The request override wins. Otherwise the tenant setting caps the hits.
            var maxHits = request.MaxHitsOverride ?? Host.TenantSettings!.Other_DB_MaxSearchHits;

            // When the primary company is the request company, or is the net primary company, the
            // id stays null and no company filter is added. Otherwise the request company narrows
            // the join.
            var companyDbId = Host.PrimaryDbCompanyId == Host.RequestDbCompanyId || Host.PrimaryDbCompanyId == Host.Data.PrimaryDbCompanyNetId ? null : Host.RequestDbCompanyId;

            var params1 = new { MaxHits = maxHits, DbCompanyId = companyDbId, SearchString = request.SearchString, SearchSelection = request.SearchSelection };

            // Both sides are wrapped in '%', and ILIKE makes the match case-insensitive. An empty
            // or null search string adds no clause.
            var sqlSearchString = string.IsNullOrEmpty(params1.SearchString) ? "" : "AND ('%' || ug.name || '%' ILIKE '%' || @SearchString || '%' OR '%' || ug.description || '%' ILIKE '%' || @SearchString || '%')";
            // The selected ids are joined straight into an IN list. A null or empty selection adds
            // nothing.
            var sqlSearchSelection = params1.SearchSelection is null || !params1.SearchSelection.Any() ? "" : $"AND ug.id IN ({string.Join(',', params1.SearchSelection)})";
            var sqlCompanyId = params1.DbCompanyId is null ? "" : "AND cmg.company_id = @DbCompanyId";
            // Keeps only groups whose membership company is active and has an access row for
            // @DbTenantId.
            var sqlAppCompanyConstraint = $@"
  AND EXISTS (
    SELECT c.id   
    FROM app_company c
      INNER JOIN app_company_access cax ON cax.company_id = c.id AND cax.tenant_id = @DbTenantId
    WHERE c.id = cmg.company_id AND c.is_active = 1
  )";

            // LIMIT caps the joined rows inside the subquery, not distinct groups. A group linked
            // to several companies can therefore use several slots, and the outer query may return
            // fewer than MaxHits groups.
            var sql1 = $@"
            SELECT ug.*
              FROM app_user_group ug                 
              WHERE (ug.id IN 
                (SELECT ug.id
                FROM app_user_group ug
                    INNER JOIN app_company_membership_group cmg ON cmg.user_group_id = ug.id {sqlCompanyId}
                WHERE ug.is_active = 1 {sqlSearchString}
                {sqlSearchSelection}
                {sqlAppCompanyConstraint}
                LIMIT @MaxHits
                ))
              ORDER BY ug.name
            ";
            var bp1 = await ExecuteReaderAsync<AppUserGroupToEdit>(sql1, params1, transaction, returnRowsAffected: false);

            // Only the limited page is cached, not the full match set.
            await SetCacheForList(bp1, Constants.ServiceCacheItemPolicyKey_App_ListAppUserGroups);

            // Counts every row in app_user_group with no filter at all, so it is the table total,
            // not the match total.
            var sqlc = $"SELECT count(1) FROM app_user_group ug";
            var totalHitCount = await GetCount(sqlc, transaction);

            // This is the same filter as the page query without is_active and without LIMIT. For
            // example, 120 matching groups with MaxHits 50 give a page of at most 50 and a
            // selectedHitCount of 120, including inactive ones.
            var sql2 = $@"
            SELECT ug.*
              FROM app_user_group ug                 
              WHERE (ug.id IN 
                (SELECT ug.id
                FROM app_user_group ug
                    INNER JOIN app_company_membership_group cmg ON cmg.user_group_id = ug.id {sqlCompanyId}
                WHERE 1=1 {sqlSearchString}
                {sqlSearchSelection}
                {sqlAppCompanyConstraint}
                ))
              ORDER BY ug.name
            ";
            var params2 = new { DbCompanyId = companyDbId, SearchString = request.SearchString, SearchSelection = request.SearchSelection };
            var bp2 = await ExecuteReaderAsync<AppUserGroupToEdit>(sql2, params2, transaction, returnRowsAffected: false);
            var selectedHitCount = bp2.Count();
            
            return new UserGroupSearchResponse(bp1, totalHitCount, selectedHitCount, request.MaxHitsOverride);
        }

        /// <summary>
        /// Loads the group and adjusts its in-memory memberships for display. Nothing is written to
        /// the database here.
        /// </summary>
        public override async Task<AppUserGroupToEdit> UserGroup_GetForEdit(int userGroupId, DbTransaction? transaction = null)
        {
            #region sql generation (when needed) and execution

            var sql = @"SELECT * 
                        FROM app_user_group
                        WHERE id = @UserGroupId";
            var parameters = new { UserGroupId = userGroupId };
            var tmp = await QueryFirstOrDefaultAsync<AppUserGroupToEdit>(sql, parameters, transaction);

            #endregion sql generation (when needed) and execution

            // Requested entries marked IsInGroup with no persisted row for the same company, group
            // and user get their User cleared.
            var currentMemberships = (from i in await GetCompanyMembershipsCore(false, true, false, userGroupId: userGroupId) where i.CreatedDate != null select i).AsList();
            (from j in tmp.UserGroupMemberships where j.IsInGroup && !currentMemberships.Any(cm => cm.CompanyId == j.CompanyId && cm.UserGroupId == tmp.Id && cm.UserId == j.User.Id) select j).ToList().ForEach(c => c.User = null);
            // This call passes no user or group id, and the outer where tests the group's list
            // rather than the row, so the candidates are all memberships returned for these flags
            // or none.
            var candidates = (from t in (await GetCompanyMembershipsCore(false, false, true)) where tmp.UserGroupMemberships != null select t).ToList();
            candidates.ForEach(cm => UpdateCompanyMembershipsForUserGroup(tmp, cm));

            return tmp;
        }

        /// <summary>
        /// Mirrors User_Edit for groups: insert or update chosen by the Id, membership
        /// reconciliation, then cache refresh. It returns the group's Id.
        /// </summary>
        public override async Task<int?> UserGroup_Edit(AppUserGroupToEdit userGroup, DbTransaction? transaction = null)
        {
            #region sql generation (when needed) and execution

            if (userGroup.Id == null || userGroup.Id == 0)
            {
                // INSERT
                var sql = @"
INSERT INTO app_user_group (is_active, name, description)
  VALUES (@IsActive, @Name, @Description) 
                RETURNING id;
            ";

                userGroup.Id = await ExecuteScalarAsync<int>(sql, userGroup, transaction);
            }
            else
            {
                // UPDATE
                var sql = @"
UPDATE app_user_group 
  SET is_active = @IsActive, name = @Name, description = @Description 
  WHERE id = @Id;";

                await ExecuteAsync(sql, userGroup, transaction);
            }

            if (userGroup.Id == null)
                throw new BusinessException(StaticMessages.ItemNotFoundOrUpdated);

            #endregion sql generation (when needed) and execution

            // handle company memberships
            var currentMemberships = (from i in await GetCompanyMembershipsCore(false, true, false, userGroupId: userGroup.Id) where i.CreatedDate != null select i).AsList();
            (from j in userGroup.UserGroupMemberships where j.IsInGroup && !currentMemberships.Any(cm => cm.CompanyId == j.CompanyId && cm.UserId == j.User.Id) select j).ToList().ForEach(c => c.User = null);
            // The candidates come from an unfiltered membership call and are kept whole or dropped
            // whole depending on whether UserGroupMemberships is null.
            var candidates = (from t in (await GetCompanyMembershipsCore(false, false, true)) where userGroup.UserGroupMemberships != null select t).ToList();
            candidates.ForEach(cm => UpdateCompanyMembershipsForUserGroup(userGroup, cm));

            // The adjusted candidates are persisted only after the group row exists, so they can
            // refer to its Id.
            await InsertCompanyMemberships(candidates);
            
            // Unlike User_Edit, both entries are dropped unconditionally before being rebuilt.
            RemoveFromCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUsers);
            RemoveFromCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUserGroups);

            SetInCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUsers, await User_ListForCurrentTenantCore());
            SetInCache(Constants.ServiceCacheItemPolicyKey_App_ListAppUserGroups, await UserGroup_ListForCurrentTenantCore());
            
            return userGroup.Id;
        }

        /// <summary>
        /// Deletes rows that reference the group first and the group row last. It reports
        /// ItemWasDeleted whether or not any row existed, and it leaves the caches untouched.
        /// </summary>
        public override async Task<DeleteResult> UserGroup_Delete(int userGroupId, DbTransaction? transaction = null)
        {
            #region sql generation (when needed) and execution

            var sql = "DELETE FROM app_company_membership_group WHERE user_group_id = @UserGroupId;"
                + " DELETE FROM app_user_role WHERE user_group_id = @UserGroupId;"
                + " DELETE FROM app_user_group_membership WHERE user_group_id = @UserGroupId;"
                + " DELETE FROM app_user_group WHERE id = @UserGroupId; ";

            // The @ prefix is C# verbatim-identifier syntax, so the property is plain UserGroupId
            // and matches the SQL parameter.
            await ExecuteAsync<dynamic>(sql, new { @UserGroupId = userGroupId });

            #endregion sql generation (when needed) and execution

            return DeleteResult.ItemWasDeleted;
        }

        #endregion

        /// <summary>
        /// Only a null Id inserts, so an Id of 0 takes the update branch and matches no row.
        /// </summary>
        public override async Task<int?> AppFile_EditAsync(AppFileToEdit itemToEdit)
        {
            // encryption_key_size is written only here. Later updates leave it as first stored.
            if (itemToEdit.Id == null)
                itemToEdit.Id = await ExecuteScalarAsync<int?>(@"
INSERT INTO app_file(storage_directory_id, size, checksum, created_date, extension, name, storage_name, comment, encryption_key_size)
  VALUES (@StorageDirectoryId, @Size, @Checksum, @CreatedDate, @Extension, @Name, @StorageName, @Comment, @EncryptionKeySize)
  RETURNING id;
", new
                {
                    itemToEdit.StorageDirectoryId,
                    itemToEdit.Size,
                    itemToEdit.Checksum,
                    itemToEdit.CreatedDate,
                    itemToEdit.Extension,
                    itemToEdit.Name,
                    itemToEdit.StorageName,
                    itemToEdit.Comment,
                    itemToEdit.EncryptionKeySize
                });
            else
                await ExecuteAsync(@"
UPDATE app_file
  SET storage_directory_id=@StorageDirectoryId, 
      size=@Size,
      checksum=@Checksum,
      created_date=@CreatedDate,
      extension=@Extension,
      name=@Name,
      storage_name=@StorageName,
      comment=@Comment
  WHERE id = @Id;
                ", new
                {
                    itemToEdit.Id,
                    itemToEdit.StorageDirectoryId,
                    itemToEdit.Size,
                    itemToEdit.Checksum,
                    itemToEdit.CreatedDate,
                    itemToEdit.Extension,
                    itemToEdit.Name,
                    itemToEdit.StorageName,
                    itemToEdit.Comment
                });

            // After an insert this is the generated key; after an update it is the caller's own
            // Id.
            return itemToEdit.Id;

        }

        public override async Task<AppFileToEdit?> AppFile_GetForEdit(int appFileId, DbTransaction? transaction = null)
        {
            // Returns null when no file row has this id.
            return await QueryFirstOrDefaultAsync<AppFileToEdit>("SELECT * FROM app_file WHERE id = @AppFileId", new { AppFileId = appFileId }, transaction);
        }

        public override async Task AuditTrailAddAsync(AuditTrail audit, DbTransaction? transaction = null)
        {
            // OldObject and NewObject are cast to jsonb in SQL, so they must hold valid JSON text
            // or the insert fails.
            await ExecuteAsync(@"
        insert into app_audit_trail (
            user_id, software_version, event_ts, event_type, 
            old_object, new_object, event_summary
        ) values (
            @UserId, @SoftwareVersion, @Event_TS, @Event_Type, 
            @OldObject::jsonb, @NewObject::jsonb, @Event_Summary
        )", audit, transaction, "AuditTrailAddAsync", true, true);
        }

        /// <summary>
        /// Returns null for an unknown user, an inactive user, an inactive tenant or a wrong
        /// password. It throws when the verified user cannot be loaded as an authorized user.
        /// </summary>
        public override async Task<AppSignInResult?> AuthenticatedUserSignInAsync(string userName, string password, DbTransaction? transaction = null)
        {
            // A fresh connection is opened for the lookup and the first-user update, and disposed
            // when the method ends.
            using (var transactionAuto = await new DBConnectionFactory(Host, false).CreateConnectionAsync())
            {
                var users = await GetAppUserForSignInByUsername(userName, transaction: transactionAuto);
                var user = users.AsList().FirstOrDefault();

                if (user == null)
                    return null;

                // The tenant row is fetched for the user's own tenant id. Both its IsActive and
                // TenantIsActive flags must be non-zero.
                var tResult = (await GetTenantNamesById(user.UserId, true, user.DbTenantId)).AsList().FirstOrDefault();

                if (user.IsActive == 0 || tResult is null || tResult.IsActive == 0 || tResult.TenantIsActive == 0)
                    return null;

                /// Special condition: Current User creates the first User in this tenant! /// 
                var result2 = await ExecuteScalarAsync<object>("SELECT 1 FROM app_user u WHERE u.id = @Id AND u.created_date IS NULL AND u.created_by IS NULL AND u.is_locked=1",
                   new { user.Id });
                // A locked user with no created date and no creator is treated as the tenant's
                // first user. The password typed now becomes the stored hash, and the result is
                // flagged as using a default password.
                if (result2 != null)
                {
                    await ExecuteAsync("UPDATE app_user SET password_hash = @PasswordHash, temporary_password_is_active = 0, temporary_password_hash = null WHERE id = @Id;",
                       new { user.Id, PasswordHash = Host.SecurityInstance.CreatePasswordHash(password) }, transactionAuto);

                    user.HasDefaultPassword = "1";
                }

                // For locked users the temporary hash is tried first, together with the SignInUser
                // value from Host.Data. If it matches, the result is marked as a
                // temporary-password sign-in and the regular hash check is skipped.
                if (user.IsLocked == 1 && Host.SecurityInstance.VerifyPasswordCookie(password, user.TemporaryPasswordHash, (string)Host.Data["SignInUser"]!))
                {
                    user.TemporaryPasswordIsActive = "1";
                }
                else
                {
                    // Check the password!
                    if (!Host.SecurityInstance.VerifyPasswordHash(password, user.PasswordHash, (string)Host.Data["SignInUser"]!))
                        return null;
                }

                // The same SignInUser value is stored as last_login_from_this_browser, with the
                // time in UTC.
                var data = new
                {
                    @UserId = user.UserId,
                    @LastLogin = DateTime.UtcNow,
                    @LastLoginFromThisBrowser = (string)Host.Data["SignInUser"]!
                };

                await ExecuteAsync("UPDATE app_user SET last_login = @LastLogin, last_login_from_this_browser = @LastLoginFromThisBrowser WHERE id = @UserId;", data, transaction);

                // handle company memberships at first login
                var bAtFirstLogin = (from i in await GetCompanyMembershipsCore(true, false, false, user.UserId) where i.CreatedDate != null select i).AsList().Count == 0;
                // A first login means no persisted membership exists for the user. Only then is
                // one membership granted in the base company.
                if (bAtFirstLogin)
                {
                    var dbCompanyBaseId = Host.Data.PrimaryDbCompanyBaseId;
                    // Only memberships not yet created in the base company are candidates.
                    var candidates = (from t in (await GetCompanyMembershipsCore(false, true, false, user.UserId, dbCompanyId: dbCompanyBaseId)) where t.CreatedDate == null select t).ToList();
                    // First() throws InvalidOperationException when the base company has no
                    // uncreated membership. The `with` expression copies the record with the
                    // signed-in user's id set.
                    var insertParams = candidates.First() with { UserId = user.UserId };  // first user group == superadmin group!
                    await InsertCompanyMemberships(new List<CompanyMembershipComplexResult>() { insertParams });
                }

                // load and authorize user
                var authorizedUser = await LoadAuthorizedUsersByUserNameAsync(user.UserName, transaction);

                // A verified password without a loadable authorized user is a business error, not
                // a null result.
                if (authorizedUser == null)
                    throw new BusinessException(StaticMessages.NotAuthorized);

                // Combines the tenant row from the earlier check with the authorized user.
                return new AppSignInResult(tResult, authorizedUser);
            }


        }
    }
}
