/*
 * Declares the application-level repository contract on top of the shared SQL base class. The
 * constructor hands the connection string, settings and logger to DbRepositoryBase and keeps a
 * password hasher for subclasses. Every data operation is abstract and must be supplied by a
 * concrete subclass. These cover refresh tokens, sign-in and lockout, users, user groups,
 * companies, company reports, CompanyRIB records, numbering, audit trail, files, storage
 * directories and software settings. Each operation except ForcePasswordResetAsync takes an
 * optional DbTransaction. A caller can therefore start one with the inherited
 * BeginTransactionAsync, pass it through several calls, and end it with CommitTransactionAsync or
 * RollbackTransactionAsync.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Data;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Microsoft.AspNetCore.Identity;
using System.Data.Common;
using Fenvanex.Framework.Net.Core.Model;

namespace Fenvanex.Framework.Net.Data.Core
{
    /// <summary>
    /// Classe fournissant les fonctionnalités de base pour les repos .NET App, 
    /// qui opèrent dans une base de données SQL à partir de la 
    /// bibliothèque Dapper.
    /// </summary>
    public abstract class DbAppRepositoryBase<TSettings, TAuthenticatedUser> : DbRepositoryBase<TSettings, TAuthenticatedUser>, IDbAppRepositoryBase<TAuthenticatedUser>
        where TSettings : DataSettingsBase
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        /// <summary>
        /// Generic over TAuthenticatedUser to match ASP.NET Core Identity's IPasswordHasher;
        /// nothing in this class calls it, so it is kept only for subclasses that hash or verify
        /// passwords.
        /// </summary>
        protected readonly IPasswordHasher<TAuthenticatedUser> _passwordHasher;
        /// <summary>
        /// The hasher is the only dependency added here; the other three arguments go unchanged to
        /// the base constructor, which stores them for the query and transaction helpers.
        /// </summary>
        protected DbAppRepositoryBase(string connectionString, TSettings settings, IPasswordHasher<TAuthenticatedUser> passwordHasher, IAppLogger logger)
            : base(connectionString, settings, logger)
        {
            _passwordHasher = passwordHasher;
        }
        /// <summary>
        /// Refresh-token operations; like most members below, the trailing transaction argument
        /// defaults to null, so callers may omit it or pass one opened by BeginTransactionAsync.
        /// </summary>
        public abstract Task TokenAddAsync(RefreshToken refreshToken, DbTransaction transaction = null);
        public abstract Task<RefreshToken?> TokenGetByValueAsync(string tokenValue, DbTransaction transaction = null);
        public abstract Task TokenUpdateAsync(RefreshToken refreshToken, DbTransaction transaction = null);
        /// <summary>
        /// daysToKeep defaults to 30 when the caller passes nothing; the int result type is
        /// declared here, but its meaning is left to the implementation.
        /// </summary>
        public abstract Task<int> DeleteOldRefreshTokensAsync(int daysToKeep = 30, DbTransaction transaction = null);
        /// <summary>
        /// Both sign-in paths return an AppSignInResult; the LDAP path takes only a user SID, while
        /// the application path takes a user name and a clear password.
        /// </summary>
        public abstract Task<AppSignInResult> AuthenticateLDAPUserAsync(string userSID, DbTransaction transaction = null);
        public abstract Task<AppSignInResult> AuthenticateApplicationUserAsync(string userName, string password, DbTransaction transaction = null);
        public abstract Task UserResetFailedAttempsAsync(int userId, DbTransaction transaction = null);
        public abstract Task<int> UserIncreaseLoginFailedAttemptsAsync(int userId, DbTransaction transaction = null);
        public abstract Task UserLockoutAsync(int userId, DbTransaction transaction = null);
        /// <summary>
        /// The nullable return type lets an implementation return null instead of a user object.
        /// </summary>
        public abstract Task<TAuthenticatedUser?> GetAuthenticatedUserDetailsAsync(int userId, DbTransaction transaction = null);
        // Users functions
        public abstract Task<UserSearchResponse> Users_Search(UserSearchRequest request, DbTransaction? transaction = null);
        /// <summary>
        /// Two rights lookups for the same user and company pair: one returns a list of long
        /// values, the other a single nullable long.
        /// </summary>
        public abstract Task<List<long>> User_GetAllRights(int userId, int companyId, DbTransaction? transaction = null);
        public abstract Task<long?> User_GetRights(int userId, int companyId, DbTransaction? transaction = null);
        public abstract Task<AppUserToEdit?> User_GetForEdit(int userId, DbTransaction transaction = null);
        /// <summary>
        /// Edit methods here return a nullable int rather than the edited object, so a subclass can
        /// hand back null instead of a value.
        /// </summary>
        public abstract Task<int?> User_Edit(AppUserToEdit user, DbTransaction? transaction = null);
        public abstract Task<DeleteResult> User_Delete(int userId, DbTransaction? transaction = null);
        public abstract Task<bool> User_AddMembership(int companyId, int userGroupId, int userId, DbTransaction? transaction = null);
        public abstract Task<bool> User_RemoveMembership(int companyId, int userGroupId, int userId, DbTransaction? transaction = null);
        /// <summary>
        /// oldPassword is nullable in the signature, so an implementation can accept a call that
        /// supplies no current password.
        /// </summary>
        public abstract Task<bool> UpdatePasswordForUserAsync(int userId, string? oldPassword, string newPassword, DbTransaction? transaction = null);
        /// <summary>
        /// Unlike every other member of this class, this signature has no transaction parameter, so
        /// the call cannot be enlisted in a transaction opened by the caller.
        /// </summary>
        public abstract Task<bool> ForcePasswordResetAsync(int userId, string temporaryPassword);
        // UserGroup functions
        public abstract Task<UserGroupSearchResponse> UserGroups_Search(UserGroupSearchRequest request, DbTransaction? transaction = null);
        public abstract Task<AppUserGroupToEdit?> UserGroup_GetForEdit(int userGroupId, DbTransaction transaction = null);
        public abstract Task<int?> UserGroup_Edit(AppUserGroupToEdit userGroup, DbTransaction? transaction = null);
        public abstract Task<DeleteResult> UserGroup_Delete(int userGroupId, DbTransaction? transaction = null);
        // Company functions
        public abstract Task<CompanySearchResponse> Companies_Search(CompanySearchRequest request, DbTransaction? transaction = null);
        public abstract Task<AppCompanyToEdit?> Company_GetForEdit(int companyId, DbTransaction transaction = null);
        public abstract Task<int?> Company_Edit(AppCompanyToEdit company, DbTransaction? transaction = null);
        public abstract Task<DeleteResult> Company_Delete(int companyId, DbTransaction? transaction = null);
        // CompanyReport functions
        public abstract Task<List<AppCompanyReportToList>?> CompanyReports_Search(CompanyReportSearchRequest request, DbTransaction? transaction = null);
        /// <summary>
        /// Company reports are addressed by a company id plus a short report type rather than by a
        /// single id, and the same pair is used for deletion.
        /// </summary>
        public abstract Task<AppCompanyReportToEdit?> CompanyReport_GetForEdit(int companyId, short reportType, DbTransaction transaction = null);
        public abstract Task CompanyReport_Edit(AppCompanyReportToEdit companyReport, DbTransaction? transaction = null);
        public abstract Task<DeleteResult> CompanyReport_Delete(int companyId, short reportType, DbTransaction? transaction = null);
        // CompanyRIB functions
        public abstract Task<CompanyRIBSearchResponse> CompanyRIBs_Search(CompanyRIBSearchRequest request, DbTransaction? transaction = null);
        public abstract Task<AppCompanyRIBToEdit?> CompanyRIB_GetForEdit(int companyRIBId, DbTransaction transaction = null);
        public abstract Task<int?> CompanyRIB_Edit(AppCompanyRIBToEdit companyRIB, DbTransaction? transaction = null);
        public abstract Task<DeleteResult> CompanyRIB_Delete(int companyRIBId, DbTransaction? transaction = null);
        // Numbering
        public abstract Task<NumberingSearchResponse> Numbering_SearchAsync(NumberingSearchRequest request, DbTransaction? transaction = null);
        public abstract Task<AppNumberingToEdit?> Numbering_GetForEditAsync(int numberingId, DbTransaction transaction = null);
        public abstract Task<int?> Numbering_EditAsync(AppNumberingToEdit itemToEdit, DbTransaction? transaction = null);
        /// <summary>
        /// Numbering reads and counter changes use request and response objects rather than plain
        /// ids; their fields are defined in the shared model types.
        /// </summary>
        public abstract Task<NumberingGetDocumentNumberResponse> Numbering_GetDocumentNumberAsync(NumberingGetDocumentNumberRequest request, DbTransaction? transaction = null);
        public abstract Task<NumberingSetCounterResponse> Numbering_SetCounterAsync(NumberingSetCounterRequest request, DbTransaction? transaction = null);
        // AuditTrail
        public abstract Task AuditTrailAddAsync(AuditTrail audit, DbTransaction? transaction = null);
        // AppFile
        public abstract Task<AppFileToEdit?> AppFile_GetForEdit(int appFileId, DbTransaction transaction = null);
        public abstract Task<int?> AppFile_EditAsync(AppFileToEdit itemToEdit, DbTransaction? transaction = null);
        // AppStorageDirectory functions
        public abstract Task<AppStorageDirectoryToList?> StorageDirectoryGetDefaultAsync(DbTransaction? transaction = null);
        public abstract Task<AppStorageDirectoryToList?> StorageDirectoryGetAsync(int storageDirectoryId, DbTransaction? transaction = null);
        // AppSoftwareSetting functions
        public abstract Task<AppSoftwareSettingToList?> GetSoftwareSettingAsync(DbTransaction? transaction = null);
    }
}
