/*
 * Stores, loads, deletes and deactivates company rows in app_company, reads the software settings
 * row, purges old refresh tokens and resets or loads app_user records. Each method builds one SQL
 * text with named @ parameters. It passes that text to a shared ExecuteAsync, ExecuteScalarAsync
 * or QueryFirstOrDefaultAsync helper, with an anonymous object whose property names match those
 * parameters and a label naming the calling method. ForcePasswordResetAsync first calls
 * GetAuthenticatedUserDetailsAsync to get the user it hands to the password hasher, so a reset
 * only reaches users that lookup can find.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using Microsoft.AspNetCore.Identity;
using System;
using System.Data.Common;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.Data.PostgreSQL
{
    public partial class DbAppRepositoryPostgres<TSettings, TAuthenticatedUser> : DbAppRepositoryBase<TSettings, TAuthenticatedUser>
        where TSettings : DataSettingsBase
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        /// <summary>
        /// Inserts when company.Id is null and updates otherwise, and returns an id in both cases:
        /// after an insert it is the new id from RETURNING, after an update it is the Id already on
        /// the object. The insert writes the new id back onto the passed object.
        /// </summary>
        public override async Task<int?> Company_Edit(AppCompanyToEdit company, DbTransaction? transaction = null)
        {
            // Runs before any parameter object is built, so the values bound to both statements
            // are whatever ProcessEncrypt leaves on the company.
            ProcessEncrypt(company);

            string sql = string.Empty;

            // Main
            if (company.Id is null)
            {
                // The id column is left out so the database assigns it, and RETURNING id sends
                // that value back as the single scalar result. Each column in the list must line
                // up position by position with its parameter in VALUES.
                sql = @"
INSERT INTO app_company(company_name, is_active, raison_sociale, 
                        adresse, code_postal, ville, code_pays, 
                        siret, numero_tva_intra, telephone, email,
                        logo_data, primary_hex_color, compta_connection_string,
                        forme_juridique, capital_social, rcs_ville, rm_numero,
                        assurance_decennale_compagnie, assurance_decennale_police, assurance_decennale_couverture,
                        site_web, code_ape,
                        tax_regime, is_vat_on_debit,
                        rtf_default_fontfamily, rtf_default_fontsize,
                        rtf_available_fontfamilies, rtf_limit_fontfamilies,
                        rtf_available_fontsizes, rtf_limit_fontsizes)
  VALUES (@CompanyName, @IsActive, @RaisonSociale, 
          @Adresse, @CodePostal, @Ville, @CodePays, 
          @Siret, @NumeroTVAIntra, @Telephone, @Email,
          @Logo_Data, @PrimaryHexColor, @ComptaConnectionString,
          @FormeJuridique, @CapitalSocial, @RcsVille, @RmNumero,
          @AssuranceDecennaleCompagnie, @AssuranceDecennalePolice, @AssuranceDecennaleCouverture,
          @SiteWeb, @CodeApe,
          @TaxRegime, @IsVatOnDebit,
          @RtfDefaultFontFamily, @RtfDefaultFontSize,
          @RtfAvailableFontFamilies, @RtfLimitFontFamilies,
          @RtfAvailableFontSizes, @RtfLimitFontSizes)
  RETURNING id;
";

                // The anonymous object's property names supply the @ parameter values, so renaming
                // a property here without changing the SQL leaves that parameter unbound.
                company.Id = await ExecuteScalarAsync<int?>(sql, new
                {
                    company?.CompanyName,
                    company?.IsActive,
                    company?.RaisonSociale,
                    company?.Adresse,
                    company?.CodePostal,
                    company?.Ville,
                    company?.CodePays,
                    company?.Siret,
                    company?.NumeroTvaIntra,
                    company?.Telephone,
                    company?.Email,
                    company?.Logo_Data,
                    company?.PrimaryHexColor,
                    company?.ComptaConnectionString,
                    company?.FormeJuridique,
                    company?.CapitalSocial,
                    company?.RcsVille,
                    company?.RmNumero,
                    company?.AssuranceDecennaleCompagnie,
                    company?.AssuranceDecennalePolice,
                    company?.AssuranceDecennaleCouverture,
                    company?.SiteWeb,
                    company?.CodeApe,
                    company?.TaxRegime,
                    company?.IsVatOnDebit,
                    company?.RtfDefaultFontFamily,
                    company?.RtfDefaultFontSize,
                    company?.RtfAvailableFontFamilies,
                    company?.RtfLimitFontFamilies,
                    company?.RtfAvailableFontSizes,
                    company?.RtfLimitFontSizes
                }, null,
                "Company_Edit");
            }
            else
            {
                // Every column is overwritten, so a property left null on the object clears the
                // stored value rather than keeping it. If no row has this id, nothing changes and
                // the method still returns the given Id.
                sql = @"
UPDATE app_company
  SET company_name=@CompanyName,
      is_active=@IsActive,
      raison_sociale=@RaisonSociale,
      adresse=@Adresse,
      code_postal=@CodePostal,
      ville=@Ville,
      code_pays=@CodePays,
      siret=@Siret,
      numero_tva_intra=@NumeroTVAIntra,
      telephone=@Telephone,
      email=@Email,
      logo_data=@Logo_Data,
      primary_hex_color=@PrimaryHexColor,
      compta_connection_string=@ComptaConnectionString,
      forme_juridique=@FormeJuridique,
      capital_social=@CapitalSocial,
      rcs_ville=@RcsVille,
      rm_numero=@RmNumero,
      assurance_decennale_compagnie=@AssuranceDecennaleCompagnie,
      assurance_decennale_police=@AssuranceDecennalePolice,
      assurance_decennale_couverture=@AssuranceDecennaleCouverture,
      site_web=@SiteWeb,
      code_ape=@CodeApe,
      tax_regime=@TaxRegime,
      is_vat_on_debit=@IsVatOnDebit,
      rtf_default_fontfamily=@RtfDefaultFontFamily,
      rtf_default_fontsize=@RtfDefaultFontSize,
      rtf_available_fontfamilies=@RtfAvailableFontFamilies,
      rtf_limit_fontfamilies=@RtfLimitFontFamilies,
      rtf_available_fontsizes=@RtfAvailableFontSizes,
      rtf_limit_fontsizes=@RtfLimitFontSizes
  WHERE id=@Id;
                ";

                await ExecuteAsync(sql, new
                {
                    company?.Id,
                    company?.CompanyName,
                    company?.IsActive,
                    company?.RaisonSociale,
                    company?.Adresse,
                    company?.CodePostal,
                    company?.Ville,
                    company?.CodePays,
                    company?.Siret,
                    company?.NumeroTvaIntra,
                    company?.Telephone,
                    company?.Email,
                    company?.Logo_Data,
                    company?.PrimaryHexColor,
                    company?.ComptaConnectionString,
                    company?.FormeJuridique,
                    company?.CapitalSocial,
                    company?.RcsVille,
                    company?.RmNumero,
                    company?.AssuranceDecennaleCompagnie,
                    company?.AssuranceDecennalePolice,
                    company?.AssuranceDecennaleCouverture,
                    company?.SiteWeb,
                    company?.CodeApe,
                    company?.TaxRegime,
                    company?.IsVatOnDebit,
                    company?.RtfDefaultFontFamily,
                    company?.RtfDefaultFontSize,
                    company?.RtfAvailableFontFamilies,
                    company?.RtfLimitFontFamilies,
                    company?.RtfAvailableFontSizes,
                    company?.RtfLimitFontSizes
                }, null,
                "Company_Edit");
            }

            // For example, inserting a company with Id null returns the generated id, such as 7,
            // and the caller's object now also carries 7.
            return company?.Id;
        }
        /// <summary>
        /// Returns null when no row has the id. It does not filter on is_active, so deactivated
        /// companies are still loaded for editing.
        /// </summary>
        public override async Task<AppCompanyToEdit> Company_GetForEdit(int companyId, DbTransaction transaction = null)
        {
            string sql = @"
SELECT C.id, C.company_name, C.is_active, C.raison_sociale, 
       C.adresse, C.code_postal, C.ville, C.code_pays, 
       C.siret, C.numero_tva_intra, C.telephone, C.email,
       C.logo_data, C.primary_hex_color, C.compta_connection_string,
       C.forme_juridique, C.capital_social, C.rcs_ville, C.rm_numero,
       C.assurance_decennale_compagnie, C.assurance_decennale_police, C.assurance_decennale_couverture,
       C.site_web, C.code_ape,
       C.tax_regime, C.is_vat_on_debit,
       C.rtf_default_fontfamily, C.rtf_default_fontsize,
       C.rtf_available_fontfamilies, C.rtf_limit_fontfamilies,
       C.rtf_available_fontsizes, C.rtf_limit_fontsizes
  FROM app_company C
  WHERE C.id=@CompanyId
";

            // Unlike the write methods in this class, this call passes the caller's transaction
            // through.
            return await QueryFirstOrDefaultAsync<AppCompanyToEdit>(sql, new { CompanyId = companyId }, transaction, "Company_GetForEdit");
        }
        public override async Task<DeleteResult> Company_Delete(int companyId, DbTransaction? transaction = null)
        {
            // Stays Failed only when both the delete and the deactivation throw.
            var result = DeleteResult.Failed;

            // The count is 0 when no row has the id, which the next check turns into NotFound.
            string sql = "SELECT COUNT(id) FROM app_company WHERE id=@Id;";

            // An int scalar defaults to 0, so the comparison with default below means exactly "no
            // matching row".
            int value = await ExecuteScalarAsync<int>(sql, new { Id = companyId }, null, "Company_Delete");

            // No row found: nothing is deleted or deactivated and the result is NotFound.
            if (value == default)
            {
                result = DeleteResult.NotFound;
            }
            else
            {
                // A hard delete is tried first. If the database rejects it and throws, the catch
                // falls back to keeping the row and marking it inactive.
                try
                {
                    sql = "DELETE FROM app_company WHERE id=@Id;";

                    await ExecuteAsync(sql, new { Id = companyId }, null, "Company_Delete");

                    result = DeleteResult.Deleted;
                }
                catch
                {
                    // Failures here are swallowed, so the only signal to the caller is the Failed
                    // result.
                    try
                    {
                        // After deactivation the row stays readable through Company_GetForEdit,
                        // because that query has no is_active filter.
                        sql = "UPDATE app_company SET is_active=false WHERE id=@Id;";

                        await ExecuteAsync(sql, new { Id = companyId }, null, "Company_Delete");

                        result = DeleteResult.Deactivated;
                    }
                    catch
                    {
                        // do nothing
                    }
                }
            }

            // Possible outcomes: NotFound (no row), Deleted, Deactivated (delete threw, update
            // succeeded) or Failed (both threw).
            return result;
        }
        /// <summary>
        /// Returns null when the table is empty. There is no ORDER BY, so if several rows exist,
        /// which one is returned is not defined.
        /// </summary>
        public override async Task<AppSoftwareSettingToList> GetSoftwareSettingAsync(DbTransaction transaction = null)
        {
            string sql = @"
SELECT * 
  FROM app_software_setting
  LIMIT 1";

            return await QueryFirstOrDefaultAsync<AppSoftwareSettingToList>(sql, new { }, transaction, "GetSoftwareSettingAsync");
        }


        public override async Task<int> DeleteOldRefreshTokensAsync(int daysToKeep = 30, DbTransaction transaction = null)
        {
            // The cutoff is taken in UTC and moved back by daysToKeep days. With the default 30, a
            // token revoked 40 days ago or expired 31 days ago is deleted. A token revoked 10 days
            // ago that expires next week is kept.
            var limit = DateTime.UtcNow.AddDays(-daysToKeep);

            var deleteParam = new { Limit = limit };
            // Supprime ceux qui sont révoqués OU expirés avant la limite
            string deleteSql = @"
DELETE FROM public.app_refresh_token 
  WHERE (revoked_at IS NOT NULL AND revoked_at < @Limit)
     OR (expires_at < @Limit)";

            // Returns the number of rows deleted, which is 0 when nothing is older than the
            // cutoff.
            return await ExecuteAsync(deleteSql, deleteParam, transaction, nameof(DeleteOldRefreshTokensAsync));
        }

        /// <summary>
        /// Returns false when no active user has this id or the update touches no row. Otherwise
        /// the stored hash is replaced and must_change_password is set to true. The temporary
        /// password is saved only as the hash produced by the Identity password hasher.
        /// </summary>
        public override async Task<bool> ForcePasswordResetAsync(int userId, string temporaryPassword)
        {
            // 1. Récupérer le user
            var user = await GetAuthenticatedUserDetailsAsync(userId);
            // Inactive users are filtered out by the lookup, so they get false here and their
            // password is left unchanged.
            if (user == null) return false;

            // 2. Hasher via ton IPasswordHasher
            var newHash = _passwordHasher.HashPassword(user, temporaryPassword);

            // Only password_hash and must_change_password change; every other column of the user
            // row keeps its value.
            string sql = @"UPDATE app_user 
                SET password_hash = @Hash, 
                    must_change_password = true 
                WHERE id = @Id";

            var param = new
            {
                Hash = newHash,
                Id = userId
            };

            var affectedRows = await ExecuteAsync(
                sql,
                param,
                transaction: null,
                nameof(ForcePasswordResetAsync));

            // ExecuteAsync retourne le nombre de lignes modifiées
            return affectedRows > 0;
        }

        /// <summary>
        /// Returns null when the id does not exist or the user is inactive. Only the nine listed
        /// columns are read, so any other property on TAuthenticatedUser keeps its default value.
        /// </summary>
        public override async Task<TAuthenticatedUser> GetAuthenticatedUserDetailsAsync(int userId, DbTransaction transaction = null)
        {
            string sql = @"
SELECT id, first_name, last_name, email, primary_hex_color, security_identifier, user_name, is_active, must_change_password
  FROM app_user 
  WHERE id = @userId and is_active = true";

            // The SQL parameter name @userId comes from the shorthand property name in new {
            // userId }.
            var user = await QueryFirstOrDefaultAsync<TAuthenticatedUser>(sql, new { userId }, transaction, nameof(GetAuthenticatedUserDetailsAsync));
            // Comme à la connexion, les champs chiffrés en base sont rendus lisibles.
            if (user != null) { user.UserName = Decrypt(user.UserName); user.Email = Decrypt(user.Email); user.SecurityIdentifier = Decrypt(user.SecurityIdentifier); }
            // When a user is returned, its UserName, Email and SecurityIdentifier already hold the
            // Decrypt output rather than the stored values.
            return user;
        }
    }
}
