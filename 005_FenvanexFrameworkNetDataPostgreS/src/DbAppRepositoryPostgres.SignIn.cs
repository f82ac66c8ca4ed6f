using Dapper;
using Npgsql;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using System.Data.Common;
using System.Data.SqlTypes;
using Fenvanex.Framework.Net.Data.Core;
using Fenvanex.Framework.Net.Core.Model.Data;
using Fenvanex.Framework.Net.Core.Model.DTO;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Logging;

namespace Fenvanex.Framework.Net.Data.PostgreSQL {

    public partial class DbAppRepositoryPostgres<TSettings, TAuthenticatedUser> :
        DbAppRepositoryBase<TSettings, TAuthenticatedUser>
            where TSettings : DataSettingsBase
            where TAuthenticatedUser : AuthenticatedUserBase {
        #region constructor

        public DbAppRepositoryPostgres(string connectionString,
            TSettings settings, IPasswordHasher<TAuthenticatedUser> passwordHasher, IAppLogger logger) : base(connectionString, settings, passwordHasher, logger)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Every data method here opens its connection through this factory, so all queries run against
        /// the single connection string given to the constructor.
        /// </summary>
        protected override DbConnection CreateDbConnection()
        {
            return new NpgsqlConnection(_connectionString);
        }

        #endregion

        #region Connexion

        public override async Task<AppSignInResult> AuthenticateApplicationUserAsync(string userName, string password, DbTransaction? transaction = null) {
            // Stored user names are encrypted, so the lookup compares against the encrypted form;
            // this only matches if Encrypt gives the same output for the same input each time.
            var UserName2Search = Encrypt(userName);
            // Rows with a security identifier belong to directory sign-in and are excluded, so a
            // directory user can never sign in with a name and password here.
            var sql = "SELECT * FROM app_user WHERE security_identifier IS NULL AND user_name = @UserName";
            var users = (await QueryAsync<TAuthenticatedUser>(sql, new { UserName = UserName2Search }, transaction: transaction, member: nameof(AuthenticateApplicationUserAsync))).ToList();
            if (users.Count == 0) return new AppSignInResult(AuthenticationStatus.UnknonwUser);
            // More than one row with the same encrypted name is refused outright rather than
            // picking one.
            if (users.Count > 1) return new AppSignInResult(AuthenticationStatus.MultipleUsers); // Username ambigu en base.
            var user = users[0];
            // Fields are decrypted before the checks so the result carries readable values; a null
            // from Decrypt becomes an empty string.
            user.UserName = Decrypt(user.UserName) ?? string.Empty;
            user.FirstName = Decrypt(user.FirstName) ?? string.Empty;
            user.LastName = Decrypt(user.LastName) ?? string.Empty;
            // Contrôles utilisateur
            if (!user.IsActive) return new AppSignInResult(AuthenticationStatus.UserInactive);
            if (user.IsLockedOut) return new AppSignInResult(AuthenticationStatus.UserLocked);
            // A user without a stored hash cannot pass password sign-in; this also keeps an empty
            // hash away from the hasher.
            if (string.IsNullOrWhiteSpace(user.PasswordHash)) return new AppSignInResult(AuthenticationStatus.IncorrectPassword);

            // Vérif password
            var verify = _passwordHasher.VerifyHashedPassword(user, user.PasswordHash, password);
            // Only Failed is rejected, so SuccessRehashNeeded counts as a valid password; the
            // stored hash is not refreshed here.
            if (verify == PasswordVerificationResult.Failed) return new AppSignInResult(AuthenticationStatus.IncorrectPassword) { UserId = user.Id }; // l'Id permet de compter l'échec

            // A correct password with MustChangePassword set still returns the user's details, but
            // with a status the caller must act on.
            return new AppSignInResult(user.MustChangePassword ? AuthenticationStatus.PasswordChangeRequired : AuthenticationStatus.Success) {
                UserId = user.Id,
                UserName = user.UserName,
                FirstName = user.FirstName,
                LastName = user.LastName,
            };
        }

        public override async Task<AppSignInResult> AuthenticateLDAPUserAsync(string userSID, DbTransaction? transaction = null) {
            // An empty identifier is treated as an unknown user rather than queried.
            if (string.IsNullOrEmpty(userSID)) return new AppSignInResult(AuthenticationStatus.UnknonwUser);
            // The identifier is stored encrypted, so the search value is encrypted the same way.
            var SIDEncrypt = Encrypt(userSID);
            var sql = "SELECT * FROM app_user WHERE security_identifier = @SID";
            var users = (await QueryAsync<TAuthenticatedUser>(sql, new { SID = SIDEncrypt }, transaction: transaction, member: nameof(AuthenticateLDAPUserAsync))).ToList();
            if (users.Count == 0) return new AppSignInResult(AuthenticationStatus.UnknonwUser);
            if (users.Count > 1) return new AppSignInResult(AuthenticationStatus.MultipleUsers); // Username ambigu en base.
            var user = users[0];
            // Contrôles utilisateur
            if (!user.IsActive) return new AppSignInResult(AuthenticationStatus.UserInactive);
            if (user.IsLockedOut) return new AppSignInResult(AuthenticationStatus.UserLocked);
            // Un user AD ne peut pas se connecter si MustChangePassword == true
            if (user.MustChangePassword) return new AppSignInResult(AuthenticationStatus.UserLocked);

            // OK
            return new AppSignInResult(AuthenticationStatus.Success) {
                UserId = user.Id,
                UserName = Decrypt(user.UserName) ?? string.Empty,
                FirstName = Decrypt(user.FirstName) ?? string.Empty,
                LastName = Decrypt(user.LastName) ?? string.Empty
            };
        }

        #endregion

        #region Companies

        public override async Task<CompanySearchResponse> Companies_Search(CompanySearchRequest request, DbTransaction? transaction = null) {
            var response = new CompanySearchResponse();

            var sql = @"
SELECT C.id, C.company_name, C.is_active, C.raison_sociale, 
       C.adresse, C.code_postal, C.ville, C.code_pays, 
       C.siret, C.numero_tva_intra, C.telephone, C.email,
       C.logo_data, C.primary_hex_color, C.compta_connection_string,
       C.tax_regime, C.is_vat_on_debit,
       C.rtf_default_fontfamily, C.rtf_default_fontsize,
       C.rtf_available_fontfamilies, C.rtf_limit_fontfamilies,
       C.rtf_available_fontsizes, C.rtf_limit_fontsizes
  FROM app_company C
  WHERE (@IsActive IS NULL OR C.is_active=@IsActive)
    AND (
       @UserId IS NULL 
       OR EXISTS (
           SELECT 1 
             FROM app_company_membership CM 
            WHERE CM.company_id = C.id 
              AND CM.user_id = @UserId
       )
    )";

            var data = await QueryAsync<AppCompanyToList>(
                    sql,
                    new {
                        request.IsActive,
                        UserId = request.AppUserId
                    },
                    transaction: transaction,
                    member: "Companies_Search");

            // Paging or shaping of the rows is left to FillFromQuery together with the request.
            response.FillFromQuery(request, string.IsNullOrEmpty(request.SearchTerm) ? data : data.FilterWithText(o => o.CompanyName + " " + o.RaisonSociale + " " + o.Ville, request.SearchTerm));

            return response;
        }

        /// <summary>
        /// Returns NotFound when no row has the id, Deleted after a hard delete, Deactivated when the
        /// delete throws but deactivation succeeds, and Failed when both statements throw.
        /// </summary>
        public override async Task<DeleteResult> CompanyRIB_Delete(int companyRIBId, DbTransaction? transaction = null) {
            // Hard
            var result = DeleteResult.Failed;

            // The existence check runs first so a missing id is reported as NotFound instead of
            // being treated as a successful delete of zero rows.
            var queryCheck = @"SELECT COUNT(id) FROM app_company_rib WHERE id=@Id;";
            var count = await ExecuteScalarAsync<int>(
                queryCheck,
                new { Id = companyRIBId },
                transaction: transaction,
                member: "CompanyRIB_Delete");

            if (count == 0) return DeleteResult.NotFound;

            try
            {
                var query1 = @"DELETE FROM app_company_rib WHERE id=@Id;";
                await ExecuteAsync(
                        query1,
                        new { Id = companyRIBId },
                        transaction: transaction,
                        member: "CompanyRIB_Delete");

                result = DeleteResult.Deleted;
            }
            catch
            {
                // The soft delete keeps the row and only clears is_active; an exception here is
                // swallowed and the method reports Failed.
                try {
                    // Soft
                    var query2 = @"UPDATE app_company_rib SET is_active=false WHERE id=@Id;";
                    await ExecuteAsync(
                            query2,
                            new { Id = companyRIBId },
                            transaction: transaction,
                        member: "CompanyRIB_Delete");

                    result = DeleteResult.Deactivated;
                }
                catch {
                    // Ignore
                }
            }

            // Finally
            return result;
        }

        public override async Task<int?> CompanyRIB_Edit(AppCompanyRIBToEdit companyRIB, DbTransaction? transaction = null) {
            // Encryption changes companyRIB in place before the parameters are read, so the values
            // written are the encrypted ones.
            ProcessEncrypt(companyRIB);

            var sql = string.Empty;
            // A null Id means a new row; any other value updates the row with that id.
            if (companyRIB.Id == null) {
                // Create
                sql = $@"
INSERT INTO app_company_rib(app_company_id, 
                            name, banque, code, guichet, compte, cle,
                            is_default, is_active,
                            iban, bic_swift)
  VALUES (@AppCompanyId, 
          @Name, @Banque, @Code, @Guichet, @Compte, @Cle,
          @IsDefault, @IsActive,
          @IBAN, @BicSwift)
  RETURNING id;
";

                // companyRIB is dereferenced unconditionally in ProcessEncrypt above, so the ?.
                // operators here never change the outcome; the generated id is written back onto
                // the passed object.
                companyRIB.Id = await ExecuteScalarAsync<int?>(
                    sql,
                    new {
                        companyRIB?.AppCompanyId,
                        companyRIB?.Name,
                        companyRIB?.Banque,
                        companyRIB?.Code,
                        companyRIB?.Guichet,
                        companyRIB?.Compte,
                        companyRIB?.Cle,
                        companyRIB?.IsDefault,
                        companyRIB?.IsActive,
                        companyRIB?.IBAN,
                        companyRIB?.BicSwift
                    },
                    transaction: transaction,
                    member: "CompanyRIB_Edit");
            } else {
                sql = @"
UPDATE app_company_rib
  SET app_company_id=@AppCompanyId,
      name=@Name,
      banque=@Banque,
      code=@Code,
      guichet=@Guichet,
      compte=@Compte,
      cle=@Cle,
      is_default=@IsDefault,
      is_active=@IsActive,
      iban=@IBAN,
      bic_swift=@BicSwift

  WHERE id=@Id;
                ";

                await ExecuteAsync(
                    sql,
                    new {
                        companyRIB?.Id,
                        companyRIB?.AppCompanyId,
                        companyRIB?.Name,
                        companyRIB?.Banque,
                        companyRIB?.Code,
                        companyRIB?.Guichet,
                        companyRIB?.Compte,
                        companyRIB?.Cle,
                        companyRIB?.IsDefault,
                        companyRIB?.IsActive,
                        companyRIB?.IBAN,
                        companyRIB?.BicSwift
                    },
                    transaction: transaction,
                    member: "CompanyRIB_Edit");
            }

            return companyRIB?.Id;
        }

#if OTHER_VERSION // double de CompanyRIB_GetForEdit (_PostgreSQL), écrit contre QuerySingleAsync qui n'existe pas
        public async Task<AppCompanyRIBToEdit> Company_FindRIBByIdAsync(int companyRIBId, DbTransaction? transaction = null) {
            var sql = $@"
                SELECT id, app_company_id, name, banque, code, guichet, compte, cle, 
                       is_default, is_active,
                       iban, bic_swift
                  FROM app_company_rib
                 WHERE id=@Id           
            ";
            // QuerySingleAsync throws when no row or more than one row matches the id, so a
            // missing id surfaces as an exception.
            var result = await QuerySingleAsync<AppCompanyRIBToEdit>(
                sql,
                new { Id = companyRIBId },
                transaction: transaction,
                member: nameof(Company_FindRIBByIdAsync));

            // Decryption is applied to the returned object in place, mirroring the encryption done
            // on save.
            ProcessDecrypt(result);
            
            return result;
        }
#endif
        #endregion
    }
}
