using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Data.Core;
using System.Data.Common;
using Dapper;
using Npgsql;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Model.Base;

namespace Fenvanex.Framework.Net.Data.PostgreSQL;

public partial class DbAppRepositoryPostgres<TSettings, TAuthenticatedUser>
    : DbAppRepositoryBase<TSettings, TAuthenticatedUser>
    where TSettings : DataSettingsBase
    where TAuthenticatedUser : AuthenticatedUserBase
{
    /// <summary>
    /// Clears the failed login counter and lockout time together so the user can sign in again at
    /// once.
    /// </summary>
    public override async Task UserResetFailedAttempsAsync(
        int userId,
        DbTransaction? transaction = null
    )
    {
        const string sql =
    @"
UPDATE app_user 
  SET login_failed_attempts = 0, 
      locked_out_ts = null 
  WHERE id = @userId";

        var result = await ExecuteAsync(
            sql,
            new
            {
                userId
            },
            transaction,
            member: nameof(UserResetFailedAttempsAsync)
        );
    }

    /// <summary>
    /// Adds the company/group membership for a user unless that exact triple already exists;
    /// returns true when the membership is present afterwards.
    /// </summary>
    public override async Task<bool> User_AddMembership(
        int companyId,
        int userGroupId,
        int userId,
        DbTransaction? transaction = null
    )
    {
        bool result = false;
        const string sql1 =
    @"
SELECT COUNT(id) 
  FROM app_company_membership 
  WHERE company_id=@CompanyId
    AND user_group_id=@UserGroupId
    AND user_id=@UserId
;";
        int resultCountUser = await ExecuteScalarAsync<int>(
            sql1,
            new
            {
                CompanyId = companyId,
                UserGroupId = userGroupId,
                UserId = userId
            },
            member: "User_AddMembership"
        );
        // Only a count of 0 inserts; a count above 1 matches no case and returns false without
        // writing.
        switch (resultCountUser)
        {
            case 1:
                result = true;
                break;
            case 0:
                const string sql2 =
    @"
INSERT INTO app_company_membership (company_id, user_group_id, user_id)
  VALUES (@CompanyId, @UserGroupId, @UserId);
";
                _ = await ExecuteAsync(
                    sql2,
                    new
                    {
                        CompanyId = companyId,
                        UserGroupId = userGroupId,
                        UserId = userId
                    },
                    member: "User_AddMembership"
                );
                result = true;
                break;

        }
        return result;
    }

    public override async Task<DeleteResult> User_Delete(
        int userId,
        DbTransaction? transaction = null
    )
    {
        DeleteResult result = DeleteResult.Failed;

        const string sql1 = @"SELECT COUNT(id) FROM app_user WHERE id=@Id;";
        int resultCountUser = await ExecuteScalarAsync<int>(sql1, new { Id = userId}, member: "User_Delete");

        // A missing user is reported as NotFound rather than attempting the delete.
        if (resultCountUser > 0)
        {
            try
            {
                const string sql2 = @"DELETE FROM app_user WHERE id=@Id;";
                _ = await ExecuteAsync(sql2, new { Id = userId }, member: "User_Delete");
                result = DeleteResult.Deleted;

            }
            catch
            {
                // Deletion failing is taken to mean child rows still point at the user, so the
                // user is kept and marked inactive instead; if that update also fails the result
                // stays Failed.
                try
                {
                    //This means there are child items
                    const string sql3 = @"UPDATE app_user SET is_active=false WHERE id=@Id;";
                    _ = await ExecuteAsync(sql3, new { Id = userId }, member: "User_Delete");
                    result = DeleteResult.Deactivated;
                }
                catch
                {

                }
            }
        }
        else
        {
            result = DeleteResult.NotFound;
        }
        return result;
    }

    public override async Task<int?> User_Edit(
        AppUserToEdit user,
        DbTransaction? transaction = null
    )
    {
        // Encryption runs before either branch so the stored columns always carry the processed
        // values; User_ForEditAsync reverses it with ProcessDecrypt after loading.
        ProcessEncrypt(user);
        // A null Id means a new user: the insert's RETURNING id fills user.Id, which the
        // membership sync below needs as its user_id.
        if (user.Id == null) //ADD
        {
            const string sqlForNews =
    @"
INSERT INTO app_user (first_name, last_name, email, primary_hex_color, security_identifier, user_name,
                      is_active, locked_out_ts, login_failed_attempts, must_change_password)
  VALUES (@FirstName, @LastName, @Email, @PrimaryHexColor, @SecurityIdentifier, @UserName,
          @IsActive, @LockedOutTS, @LoginFailedAttempts, @MustChangePassword)
  RETURNING id;
";

            user.Id = await ExecuteScalarAsync<int?>(
                sqlForNews,
                new
                {
                    user.FirstName,
                    user.LastName,
                    user.Email,
                    user.PrimaryHexColor,
                    user.SecurityIdentifier,
                    user.UserName,
                    user.IsActive,
                    user.LockedOutTS,
                    user.LoginFailedAttempts,
                    user.MustChangePassword
                },
                transaction,
                member: "User_Edit"
            );
        }

        else //EDIT
        {
            const string sqlForEdit =
    @"
UPDATE app_user
  SET first_name=@FirstName
     ,last_name=@LastName
     ,email=@Email
     ,primary_hex_color=@PrimaryHexColor
     ,security_identifier=@SecurityIdentifier
     ,user_name=@UserName
     ,is_active=@IsActive
     ,locked_out_ts=@LockedOutTS
     ,login_failed_attempts=@LoginFailedAttempts
     ,must_change_password=@MustChangePassword

  WHERE id=@Id;
                ";
            _ = await ExecuteAsync(
                sqlForEdit,
                new
                {
                    user.Id,
                    user.FirstName,
                    user.LastName,
                    user.Email,
                    user.PrimaryHexColor,
                    user.SecurityIdentifier,
                    user.UserName,
                    user.IsActive,
                    user.LockedOutTS,
                    user.LoginFailedAttempts,
                    user.MustChangePassword
                },
                transaction,
                member: "User_Edit"
            );
        }


        //USER MEMBERSHIPS
        if (user.Id != null)
        {
            const string sqlMemberships = 
    @"
SELECT CM.*
  FROM app_company_membership CM
  WHERE CM.user_id=@UserId
";
            // Reads with the caller's transaction, as the user row above and the inserts and
            // deletes below do.
            IReadOnlyList<CompanyMembershipComplexResult>? currentMemberships =
                await
                QueryAsync<CompanyMembershipComplexResult>(sqlMemberships
                , new { UserId = user.Id },
                transaction,
                member: "User_Edit");

            // Only pairs not yet stored are inserted, so saving the same list twice adds no
            // duplicate rows; a null UserMemberships inserts nothing.
            var membershipsToEdit = user.UserMemberships?.Where(
                m => m.IsInGroup && (currentMemberships == null
                     || !currentMemberships.Any(cms => cms.CompanyId == m.CompanyId && cms.UserGroupId == m.UserGroup?.Id)));
            if (membershipsToEdit != null
                && membershipsToEdit.Any())
            {
                foreach (var mte in membershipsToEdit)
                {
                    const string sqlInsertMembership =
    @"
INSERT INTO app_company_membership(company_id, user_group_id, user_id)
  VALUES (@CompanyId, @UserGroupId, @UserId);
";
                    _ = await ExecuteScalarAsync<int?>(
                        sqlInsertMembership,
                        new
                        {
                            CompanyId = mte.CompanyId,
                            UserGroupId = mte.UserGroup.Id,
                            UserId = user.Id
                        },
                        transaction,
                        member: "User_Edit"
                    );
                }
            }

            // A current row survives only if the incoming list holds a membership with the same
            // company and group; a null incoming list removes every current membership, so callers
            // that mean "leave memberships alone" must pass the loaded list back rather than null.
            var membershipsToDelete = currentMemberships?.Where(
                cms => user.UserMemberships == null
                       || !user.UserMemberships.Any(m => m.IsInGroup && m.CompanyId == cms.CompanyId && m.UserGroup?.Id == cms.UserGroupId));
            if (membershipsToDelete != null
                && membershipsToDelete.Any())
            {
                foreach (var membership in membershipsToDelete)
                {
                    const string sqlDeleteMembership =
    @"
DELETE FROM app_company_membership
  WHERE company_id=@CompanyId
    AND user_group_id=@UserGroupId
    AND user_id=@UserId;
";
                    _ = await ExecuteScalarAsync<int?>(
                        sqlDeleteMembership,
                        new
                        {
                            CompanyId = membership.CompanyId,
                            UserGroupId = membership.UserGroupId,
                            UserId = user.Id
                        },
                        transaction,
                        member: "User_Edit"
                    );
                }
            }
        }

        return user?.Id;
    }

    public override async Task<List<long>?> User_GetAllRights(
        int userId,
        int companyId,
        DbTransaction? transaction = null
    )
    {
        // Each active group the user belongs to in an active company contributes its access_rights
        // value once; DISTINCT drops groups sharing the same value. The IS NULL test never matches
        // since companyId is a non-nullable int, so results are always limited to that one
        // company.
        var result = (await QueryAsync<long>(
            @"
SELECT DISTINCT UG.access_rights
  FROM app_user_group UG
  INNER JOIN app_company_membership CM ON CM.user_group_id = UG.id
  INNER JOIN app_user U ON CM.user_id = U.id
  INNER JOIN app_company C ON CM.company_id = C.id
 WHERE CM.user_id = @UserId
   AND UG.is_active=true 
   AND U.is_active=true
   AND C.is_active=true
   AND (@CompanyId IS NULL OR CM.company_id = @CompanyId)",
            new { UserId = userId, CompanyId = companyId },
            transaction: transaction,
            member: "User_GetAllRights"
        ))?.ToList();

        return result;
    }

#if OTHER_VERSION // autre version de User_GetForEdit (type AppUser absent) : celle de .UserSearch.cs est construite
    public virtual async Task<AppUserToEdit> User_ForEditAsync(
        int userId,
        DbTransaction? transaction
    )
    {
        var user = new AppUserToEdit();

        var u = await QueryFirstOrDefaultAsync<AppUser>(
            @"SELECT * FROM app_user AU WHERE AU.id=@UserId",
            new
            {
                UserId = userId
            },
            transaction,
            true,
            nameof(User_ForEditAsync)
        );

        // An unknown id yields an empty AppUserToEdit with a null Id rather than null, which
        // User_EditAsync would treat as a new user.
        if (u == null) return user;

        user.Id = u.Id;
        user.FirstName = u.FirstName;
        user.LastName = u.LastName;
        user.Email = u.Email;
        user.PrimaryHexColor = u.PrimaryHexColor;
        user.SecurityIdentifier = u.SecurityIdentifier;
        user.UserName = u.UserName;
        user.IsActive = u.IsActive;
        user.LockedOutTS = u.LockedOutTS;
        user.LoginFailedAttempts = u.LoginFailedAttempts;
        user.MustChangePassword = u.MustChangePassword;

        // Decrypts after the copy, so it acts on the edit object and leaves the loaded row
        // untouched.
        _ = ProcessDecrypt(user);

        const string sqlMem =
    @"
select company_id, user_group_id
  from app_company_membership acm 
  where user_id = @UserId;
";
        IReadOnlyList<CompanyMembershipComplexResult>? tmpMemberships =
            await
            QueryAsync<CompanyMembershipComplexResult>(
                sqlMem,
                new { UserId = userId },
                member: nameof(User_ForEditAsync)
                );

        // Memberships are rebuilt with only the group Id filled, which is all User_EditAsync
        // compares on.
        if (tmpMemberships != null)
        {
            user.UserMemberships = tmpMemberships.Select(
                m => new AppUserMembershipToEdit
                {
                    CompanyId = m.CompanyId,
                    UserGroup = new AppUserGroupToList { Id = m.UserGroupId }
                }).ToList();
        }

        return user;
    }
#endif
}
