using Dapper;
using Microsoft.AspNetCore.Identity;
using Fenvanex.Framework.Net.Core.Extensions;

namespace Fenvanex.Framework.Net.Data.PostgreSQL;

public partial class DbAppRepositoryPostgres<TSettings, TAuthenticatedUser> : Core.DbAppRepositoryBase<TSettings, TAuthenticatedUser>
    where TSettings : Fenvanex.Framework.Net.Core.Model.Service.DataSettingsBase
    where TAuthenticatedUser : Fenvanex.Framework.Net.Core.Model.Base.AuthenticatedUserBase
{
    public override async Task<Fenvanex.Framework.Net.Core.Model.DTO.AppStorageDirectoryToList> StorageDirectoryGetDefaultAsync(System.Data.Common.DbTransaction? transaction)
    {
        var sql = @"
  SELECT S.*
    FROM app_storage_directory S
    WHERE (S.is_default=true)
    LIMIT 1";

        var result = await QueryFirstOrDefaultAsync<Fenvanex.Framework.Net.Core.Model.DTO.AppStorageDirectoryToList>(sql, new { }, transaction: transaction, member: nameof(this.StorageDirectoryGetDefaultAsync));

        // A missing or empty path skips directory creation, and the row is still returned.
        if (result != null && !string.IsNullOrEmpty(result.Path))
        {
            if (!System.IO.Directory.Exists(result.Path))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(result.Path);
                }
                catch { }
            }
        }

        // This is null when no row is flagged is_default.
        return result!;
    }

    public override async Task TokenAddAsync(WebApi.Core.Model.RefreshToken refreshToken, System.Data.Common.DbTransaction? transaction)
    {
        var sqlr = @"
INSERT INTO public.app_refresh_token (user_id, token, expires_at, created_at, created_by_ip)
  VALUES (@UserId, @Token, @Expires, @Created, @CreatedByIp)
  RETURNING id";
        // RETURNING id gives the generated key, which is written back onto the passed token.
        refreshToken.Id = await this.ExecuteScalarAsync<int>(sqlr, refreshToken, transaction: transaction, member: "TokenAddAsync");
    }

    public override async Task<WebApi.Core.Model.RefreshToken?> TokenGetByValueAsync(string tokenValue, System.Data.Common.DbTransaction? transaction)
    {
        // The column aliases map snake_case columns onto the RefreshToken property names. Without
        // a match on the token value, the result is null.
        return await this.QueryFirstOrDefaultAsync<WebApi.Core.Model.RefreshToken>(@"
SELECT id AS Id, user_id AS UserId, token AS Token, expires_at AS Expires, 
       created_at AS Created, created_by_ip AS CreatedByIp, 
       revoked_at AS Revoked, revoked_by_ip AS RevokedByIp, replaced_by_token AS ReplacedByToken
  FROM app_refresh_token 
  WHERE token = @token
", new { token = tokenValue }, transaction, member: "TokenGetByValueAsync");
    }

    public override async Task TokenUpdateAsync(WebApi.Core.Model.RefreshToken refreshToken, System.Data.Common.DbTransaction? transaction)
    {
        // Only the revocation fields are written. Expiry, creation data and the token value are
        // left unchanged.
        await this.ExecuteAsync(@"
UPDATE app_refresh_token 
  SET revoked_at = @Revoked, 
      revoked_by_ip = @RevokedByIp, 
      replaced_by_token = @ReplacedByToken 
  WHERE id = @Id", refreshToken, transaction, member: "TokenUpdateAsync");
    }

    public override async Task<bool> UpdatePasswordForUserAsync(int userId, string oldPassword, string newPassword, System.Data.Common.DbTransaction? transaction)
    {
        // 1. Charger l'utilisateur par son ID
        var sqlSelect = "SELECT * FROM app_user WHERE id = @Id";
        var user = await QueryFirstOrDefaultAsync<TAuthenticatedUser>(sqlSelect, new { Id = userId }, transaction, member: nameof(this.UpdatePasswordForUserAsync));

        // Users with a security identifier are skipped and the method returns false. Their
        // password is not stored here.
        if (user == null || !String.IsNullOrWhiteSpace(user.SecurityIdentifier)) // si l'utilisateur est un WindowsIdentifier on ignore
            return false;

        // 2. Valider l'ancien mot de passe avec IPasswordHasher
        var verificationResult = this._passwordHasher.VerifyHashedPassword(user, user.PasswordHash, oldPassword);
        // Only Failed is rejected. SuccessRehashNeeded counts as a match.
        if (verificationResult == PasswordVerificationResult.Failed)
            return false;

        // 3. Hasher le nouveau mot de passe
        var hashedPassword = this._passwordHasher.HashPassword(user, newPassword);

        // 4. Mettre à jour l'utilisateur et valider le changement
        var sqlUpdate = @"
        UPDATE app_user 
        SET password_hash = @NewHash, 
            must_change_password = false
        WHERE id = @Id";

        // The audit entry is written before the UPDATE and without the transaction. It is
        // therefore recorded even if the update later affects no rows.
        await this.AuditTrailAddAsync(new Fenvanex.Framework.Net.Core.Model.AuditTrail(userId, Fenvanex.Framework.Net.Core.Model.AuditTrail.EventCategory.Edit, "Changement de mot de passe", null, null, $"Mot de passe changé app_user={user.UserName}, id={userId}"));

        var affected = await ExecuteAsync(sqlUpdate, new { NewHash = hashedPassword, Id = userId }, transaction, member: nameof(this.UpdatePasswordForUserAsync));
        // The method returns false when no row matched the id.
        return affected > 0;
    }

    #region usergroup

    public override async Task<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult> UserGroup_Delete(int userGroupId, System.Data.Common.DbTransaction? transaction = null)
    {
        // The result stays Failed only when both the delete and the deactivation throw.
        Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult result = Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult.Failed;

        // 1. vérifier l'existence
        var sqlExist = "SELECT COUNT(id) FROM app_user_group WHERE id=@Id;";
        // This check, the delete and the fallback run without a transaction. Each statement
        // commits on its own.
        int countExist = await this.ExecuteScalarAsync<int>(sqlExist, new { Id = userGroupId }, null, member: "UserGroup_Delete");
        if (countExist == 0)
        {
            return Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult.NotFound;
        }

        // 2. tentative de suppression physique du groupe
        // NB: la contrainte ON DELETE RESTRICT sur app_user_group_membership.user_group_id empêchera la suppression si des membres existent.
        bool hasDependencies = false;
        // Any exception from the DELETE is treated as a dependency block, not only the RESTRICT
        // violation on memberships.
        try
        {
            var sqlDelete = "DELETE FROM app_user_group WHERE id=@Id;";
            await this.ExecuteAsync(sqlDelete, new { Id = userGroupId }, null, member: "UserGroup_Delete");
            result = Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult.Deleted;
        }
        catch
        {
            hasDependencies = true;
        }

        if (!hasDependencies) return result;

        // 3. Repli logique : on désactive le groupe
        try
        {
            var sqlDesactive = "UPDATE app_user_group SET is_active=false WHERE id=@Id;";
            await this.ExecuteAsync(sqlDesactive, new { Id = userGroupId }, null, member: "UserGroup_Delete");
            // The row is kept but marked inactive, so callers see Deactivated rather than Deleted.
            result = Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult.Deactivated;
        }
        catch
        {
        }

        return result;
    }

    #endregion

    #region user group edit

#if OTHER_VERSION // autre version de UserGroup_Edit (colonnes code/*_p, StorageProvider, IdRow, Memberships absents) : celle de .UserGroups.cs est construite
    public override async Task<int?> UserGroup_SaveAsync(Fenvanex.Framework.Net.Core.Model.DTO.AppUserGroupToEdit userGroup, System.Data.Common.DbTransaction? transaction)
    {
        // Upsert du groupe (profil d'autorisation)
        var sqlSave = @"
            UPDATE app_user_group SET
                code        = @Code_p,
                description = @Description_p,
                is_active   = @IsActive_p
            WHERE id = @Id_p
            RETURNING id";

        int? iid = await this.ExecuteScalarAsync<int?>(sqlSave, userGroup, transaction, member: nameof(this.UserGroup_SaveAsync));

        // The UPDATE returns null when no row has that id, including when Id_p is null. The INSERT
        // then runs and its generated id is used. For example, a new group with Id_p null gets
        // whatever id the INSERT returns.
        if (iid == null || iid == 0)
        {
            sqlSave = @"
                INSERT INTO app_user_group (
                    code, description, is_active
                ) VALUES (
                    @Code_p, @Description_p, @IsActive_p
                )
                RETURNING id";
            int created_iid = await this.ExecuteScalarAsync<int>(sqlSave, userGroup, transaction, member: nameof(this.UserGroup_SaveAsync));
            iid = created_iid;
        }
        // IdRow is set before memberships are synced because both the SELECT and the provider
        // calls below key on it.
        userGroup.IdRow = iid;

        // Synchroniser les droits (Memberships) uniquement si la liste est présente
        if (userGroup.Memberships != null)
        {
            // Récupérer l'état actuel en base (dans la transaction courante)
            var sqlGetMemberships = @"SELECT * FROM app_user_group_membership WHERE user_group_id=@Id;";

            // This path runs only when Memberships is non-null. A null list leaves stored
            // memberships untouched, while an empty list makes every existing membership a
            // candidate for removal.
            var existingMembershipsList = (await this.QueryAsync<CompanyMembershipComplexResult>(sqlGetMemberships, new { Id = userGroup.IdRow }, transaction, member: nameof(this.UserGroup_SaveAsync))).ToList();

            // Provider memberships are added to the stored ones so that they are also removed when
            // they are absent from the incoming list.
            if (this.StorageProvider?.Membership_GetAllAsync != null)
            {
                var providedMemberships = await this.StorageProvider.Membership_GetAllAsync([userGroup.IdRow!.Value], this);

                if (providedMemberships != null && providedMemberships.Any())
                    existingMembershipsList.AddRange(providedMemberships);
            }

            // An existing membership is kept only when the incoming list has an entry with the
            // same IdMembership. Incoming entries with a null IdMembership never keep an existing
            // one.
            var membershipsToRemove = from fm in existingMembershipsList
                                      where !(from m in userGroup.Memberships
                                              where m.IdMembership != null && fm.IdMembership != null && m.IdMembership.Value == fm.IdMembership!.Value
                                              select m.IdMembership!.Value).Contains(fm.IdMembership!.Value)
                                      select fm;

            foreach (var membershipToRemove in membershipsToRemove)
            {
                if (this.StorageProvider != null && this.StorageProvider.Membership_DeleteAsync != null)
                {
                    // The provider delete runs before the row delete, for each membership being
                    // removed.
                    await this.StorageProvider.Membership_DeleteAsync(membershipToRemove.IdMembership!, this);
                }

                var sqlRemove = @"DELETE FROM app_user_group_membership WHERE id=@IdMembership;";
                await this.ExecuteScalarAsync<int>(sqlRemove, membershipToRemove, transaction, member: nameof(this.UserGroup_SaveAsync));
            }

            // Save provider memberships for this group
            if (this.StorageProvider != null && this.StorageProvider.Membership_SaveAsync != null)
            {
                // Every incoming membership is passed to the provider, including ones that already
                // existed. Only the provider receives them here.
                foreach (var membership in userGroup.Memberships)
                {
                    await this.StorageProvider.Membership_SaveAsync(membership, userGroup.IdRow!.Value, this);
                }
            }
            else
            {
                // Without a save hook, the new memberships are written to the table here
                var sqlInsert = @"INSERT INTO app_user_group_membership (user_group_id, company_id, user_id) VALUES (@UserGroupId, @CompanyId, @UserId);";
                foreach (var membership in userGroup.Memberships.Where(m => m.IdMembership == null))
                {
                    await this.ExecuteAsync(sqlInsert, new { UserGroupId = userGroup.IdRow, membership.CompanyId, membership.UserId }, transaction, member: nameof(this.UserGroup_SaveAsync));
                }
            }
        }

        return iid;
    }
#endif

    #endregion
}
