using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Data;
using Fenvanex.Framework.Net.Core.Model.DTO;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using System.Data.Common;

namespace Fenvanex.Framework.Net.Data.Core
    {
    /// <summary>
    /// IDbAppRepositoryBase
    /// </summary>
    /// <typeparam name="TAuthenticatedUser"></typeparam>
    public interface IDbAppRepositoryBase<TAuthenticatedUser> : IDbRepositoryBase where TAuthenticatedUser : AuthenticatedUserBase
        {

        #region AppFile

        /// <summary>
        /// AppFile_GetForEdit: Get AppFile for edit from database.
        /// </summary>
        /// <param name="appFileId">The AppFileId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<AppFileToEdit> AppFile_GetForEdit(int appFileId, DbTransaction transaction = null);

        /// <summary>
        /// AppFile_Edit: Updates the AppFile to database.
        /// </summary>
        /// <param name="itemToEdit">The AppFile to edit.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<int?> AppFile_EditAsync(AppFileToEdit itemToEdit, DbTransaction transaction = null);

        #endregion

        #region AuditTrail

        /// <summary>
        /// AuditTrail_Add: Add Audit Info for a table to database. table.
        /// </summary>
        /// <param name="audit">The AuditTrail.</param>
        /// <param name="transaction">The database transaction.</param>
        Task AuditTrailAddAsync(AuditTrail audit, DbTransaction transaction = null);

        #endregion

        #region Authorization

        /// <summary>
        /// TokenAddAsync: Add RefreshToken.
        /// </summary>
        /// <param name="refreshToken"></param>
        /// <param name="transaction"></param>
        Task TokenAddAsync(
            RefreshToken refreshToken,
            DbTransaction transaction = null);      //*001*


        /// <summary>
        /// TokenGetByValueAsync: Get refresh token by its value.
        /// </summary>
        /// <param name="tokenValue"></param>
        /// <param name="transaction"></param>
        Task<RefreshToken?> TokenGetByValueAsync(
            string tokenValue,
            DbTransaction transaction = null);      //*001*

        /// <summary>
        /// TokenUpdateAsync: Update refresh token.
        /// </summary>
        /// <param name="refreshToken"></param>
        /// <param name="transaction"></param>
        Task TokenUpdateAsync(
            RefreshToken refreshToken,
            DbTransaction transaction = null);      //*001*

        /// <summary>
        /// DeleteOldRefreshTokensAsync: Delete old revoked or expired tokens for cleanup.
        /// </summary>
        /// <param name="daysToKeep"></param>
        /// <param name="transaction"></param>
        Task<int> DeleteOldRefreshTokensAsync(
            int daysToKeep = 30,
            DbTransaction transaction = null);      //*001*


        /// <summary>
        /// User_LdapSignInAsync: Set Authentication result by user SID.  
        /// </summary>
        /// <param name="userSID"></param>
        /// <param name="transaction"></param>
        Task<AppSignInResult> AuthenticateLDAPUserAsync(
            string userSID,
            DbTransaction transaction = null);      //*001

        /// <summary>
        /// User_ApplicationSignInAsync: Set Authentication result by user & password.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="transaction"></param>
        Task<AppSignInResult> AuthenticateApplicationUserAsync(
       string userName,
       string password,
            DbTransaction transaction = null);      //*001*

        /// <summary>
        /// User_ResetFailedAttemps: Reset failed user login attemps to database..
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="transaction"></param>
        Task UserResetFailedAttempsAsync(
            int userId,
            DbTransaction transaction = null);      //*001*

        /// <summary>
        /// User_IncreaseLoginFailedAttempts: Increase failed user login attemps to database.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="transaction"></param>
        Task<int> UserIncreaseLoginFailedAttemptsAsync(
            int userId,
            DbTransaction transaction = null);      //*001*

        /// <summary>
        /// User_Lockout: Lockout user to database.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="transaction"></param>
        Task UserLockoutAsync(
            int userId,
            DbTransaction transaction = null);  //*001*

        /// <summary>
        /// User_GetAuthenticatedUser: Gets the authenticated user to database.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="transaction"></param>
        Task<TAuthenticatedUser> GetAuthenticatedUserDetailsAsync(
            int userId,
            DbTransaction transaction = null);      //*001*

        #endregion

        #region Companies

        /// <summary>
        /// Companies_Search: Search company from database.
        /// </summary>
        /// <param name="request">The Search Request.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<CompanySearchResponse> Companies_Search(
            CompanySearchRequest request,
            DbTransaction transaction = null);  //*001*

        /// <summary>
        /// Company_GetForEdit: Get Company for edit from database.
        /// </summary>
        /// <param name="companyId">The CompanyId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<AppCompanyToEdit> Company_GetForEdit(
            int companyId,
            DbTransaction transaction = null);

        /// <summary>
        /// Company_Edit: Updates the Company to database.
        /// </summary>
        /// <param name="company">The Company to edit.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<int?> Company_Edit(
            AppCompanyToEdit company,
            DbTransaction transaction = null);

        /// <summary>
        /// Company_Delete: Deletes a company from database.
        /// </summary>
        /// <param name="companyId">The company to delete.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<DeleteResult> Company_Delete(
            int companyId,
            DbTransaction transaction = null);

        #endregion

        #region Reports

        /// <summary>
        /// CompanyReport_Search: Search report from database.
        /// </summary>
        /// <param name="request">The Search Request.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<List<AppCompanyReportToList>> CompanyReports_Search(
            CompanyReportSearchRequest request,
            DbTransaction transaction = null);  //*001*

        /// <summary>
        /// CompanyReport_GetForEdit: Get report for edit from database.
        /// </summary>
        /// <param name="companyId">The CompanyId.</param>
        /// <param name="reportType">The ReportType.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<AppCompanyReportToEdit> CompanyReport_GetForEdit(
            int companyId,
            short reportType,
            DbTransaction transaction = null);

        /// <summary>
        /// CompanyReport_Edit: Updates the report to database.
        /// </summary>
        /// <param name="companyReport">The report to edit.</param>
        /// <param name="transaction">The database transaction.</param>
        Task CompanyReport_Edit(
            AppCompanyReportToEdit companyReport,
            DbTransaction transaction = null);

        /// <summary>
        /// CompanyReport_Delete: Deletes a report from database.
        /// </summary>
        /// <param name="companyId">The report to delete.</param>
        /// <param name="reportType">The ReportType.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<DeleteResult> CompanyReport_Delete(
            int companyId,
            short reportType,
            DbTransaction transaction = null);

        #endregion

        #region RIB

        /// <summary>
        /// CompanyRIBs_Search: Search company RIB from database.
        /// </summary>
        /// <param name="request">The Search Request.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<CompanyRIBSearchResponse> CompanyRIBs_Search(
            CompanyRIBSearchRequest request,
            DbTransaction transaction = null);      //*001*

        /// <summary>
        /// CompanyRIB_GetForEdit: Get company RIB for edit from database.
        /// </summary>
        /// <param name="companyRIBId">The CompanyRIBId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<AppCompanyRIBToEdit> CompanyRIB_GetForEdit(
            int companyRIBId,
            DbTransaction transaction = null);

        /// <summary>
        /// CompanyRIB_Edit: Updates the company RIB to database.
        /// </summary>
        /// <param name="companyRIB">The company RIB to edit.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<int?> CompanyRIB_Edit(
            AppCompanyRIBToEdit companyRIB,
            DbTransaction transaction = null);

        /// <summary>
        /// CompanyRIB_Delete: Deletes a company RIB from database.
        /// </summary>
        /// <param name="companyRIBId">The CompanyRIBId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<DeleteResult> CompanyRIB_Delete(
            int companyRIBId,
            DbTransaction transaction = null);

        #endregion

        #region StorageDirectory

        /// <summary>
        /// StorageDirectoryGetDefaultAsync: Gets the default StorageDirectory from database.
        /// </summary>
        /// <param name="transaction">The database transaction.</param>
        Task<AppStorageDirectoryToList?> StorageDirectoryGetDefaultAsync(
            DbTransaction transaction = null);      //*001*

        /// <summary>
        /// StorageDirectoryGetAsync: Gets the StorageDirectory with specified StorageDirectoryId, from database.
        /// </summary>
        /// <param name="storageDirectoryId">The StorageDirectoryId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<AppStorageDirectoryToList?> StorageDirectoryGetAsync(
            int storageDirectoryId,
            DbTransaction transaction = null);      //*001*

        #endregion

        #region SoftwareSetting

        /// <summary>
        /// GetSoftwareSettingAsync: Gets SoftwareSetting.
        /// </summary>
        /// <param name="transaction">The database transaction.</param>
        Task<AppSoftwareSettingToList> GetSoftwareSettingAsync(
            DbTransaction transaction = null);

        #endregion

        #region UserGroup

        /// <summary>
        /// UserGroups_Search: Search user group from database.
        /// </summary>
        /// <param name="request">The Search Request.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<UserGroupSearchResponse> UserGroups_Search(
            UserGroupSearchRequest request,
            DbTransaction transaction = null);      //*001*

        /// <summary>
        /// UserGroup_GetForEdit: Get user group for edit from database.
        /// </summary>
        /// <param name="userGroupId">The UserGroupId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<AppUserGroupToEdit> UserGroup_GetForEdit(
            int userGroupId,
            DbTransaction transaction = null);

        /// <summary>
        /// UserGroup_Edit: Updates the user group to database.
        /// </summary>
        /// <param name="userGroup">The user group to edit.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<int?> UserGroup_Edit(
            AppUserGroupToEdit userGroup,
            DbTransaction transaction = null);

        /// <summary>
        /// UserGroup_Delete: Deletes a UserGroup from database.
        /// </summary>
        /// <param name="userGroupId">The UserGroup to delete.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<DeleteResult> UserGroup_Delete(
            int userGroupId,
            DbTransaction transaction = null);

        #endregion

        #region Numbering

        /// <summary>
        /// Numbering_GetForEditAsync: Gets Numbering for edit.
        /// </summary>
        /// <param name="numberingId">The Numbering Id.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<AppNumberingToEdit> Numbering_GetForEditAsync(
            int numberingId,
            DbTransaction transaction = null);

        /// <summary>
        /// Numbering_EditAsync: Edit the Numbering.
        /// </summary>
        /// <param name="itemToEdit">The Numbering to edit.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<int?> Numbering_EditAsync(
            AppNumberingToEdit itemToEdit,
            DbTransaction transaction = null);

        /// <summary>
        /// Numbering_GetDocumentNumberAsync: Gets the document number.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="transaction">The database transaction.</param>
        Task<NumberingGetDocumentNumberResponse> Numbering_GetDocumentNumberAsync(
            NumberingGetDocumentNumberRequest request,
            DbTransaction transaction = null);

        /// <summary>
        /// Numbering_SetCounterAsync: Set current counter.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="transaction">The database transaction.</param>
        Task<NumberingSetCounterResponse> Numbering_SetCounterAsync(
            NumberingSetCounterRequest request,
            DbTransaction transaction = null);

        /// <summary>
        /// Numbering_SearchAsync: Search numberings from database.
        /// </summary>
        /// <param name="request">The Search Request.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<NumberingSearchResponse> Numbering_SearchAsync(
            NumberingSearchRequest request,
            DbTransaction transaction = null);

        #endregion

        #region User

        /// <summary>
        /// User_Search: Search user from database.
        /// </summary>
        /// <param name="request">The Search Request.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<UserSearchResponse> Users_Search(
            UserSearchRequest request,
            DbTransaction transaction = null);      //*001*

        #region Rights

        /// <summary>
        /// User_GetAllRights: Gets All the Rights of the user (including its roles) to database.
        /// </summary>
        /// <param name="userId">The UserId.</param>
        /// <param name="companyId">The CompanyId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<List<long>> User_GetAllRights(
            int userId,
            int companyId,
            DbTransaction transaction = null);

        /// <summary>
        /// User_GetRights: Gets User's Rights to database.
        /// </summary>
        /// <param name="userId">The UserId.</param>
        /// <param name="companyId">The CompanyId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<long?> User_GetRights(
            int userId,
            int companyId,
            DbTransaction transaction = null);

        #endregion

        /// <summary>
        /// User_GetForEdit: Get user for edit from database.
        /// </summary>
        /// <param name="userId">The UserId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<AppUserToEdit> User_GetForEdit(
            int userId,
            DbTransaction transaction = null);

        /// <summary>
        /// User_Edit: Updates the user to database.
        /// </summary>
        /// <param name="user">The user to edit.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<int?> User_Edit(
            AppUserToEdit user,
            DbTransaction transaction = null);

        /// <summary>
        /// User_Delete: Deletes a user from database.
        /// </summary>
        /// <param name="userId">The user to delete.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<DeleteResult> User_Delete(
            int userId,
            DbTransaction transaction = null);

        /// <summary>
        /// User_AddMembership: Add a user to a group.
        /// </summary>
        /// <param name="companyId">The companyId.</param>
        /// <param name="userGroupId">The userGroupId.</param>
        /// <param name="userId">The userId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<bool> User_AddMembership(
            int companyId,
            int userGroupId,
            int userId,
            DbTransaction transaction = null);

        /// <summary>
        /// User_RemoveMembership: Remove a user from a group.
        /// </summary>
        /// <param name="companyId">The companyId.</param>
        /// <param name="userGroupId">The userGroupId.</param>
        /// <param name="userId">The userId.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<bool> User_RemoveMembership(
            int companyId,
            int userGroupId,
            int userId,
            DbTransaction transaction = null);

        /// <summary>
        /// User_UpdatePasswordForUserAsync: Update password for an user.
        /// </summary>
        /// <param name="userId">The userId.</param>
        /// <param name="oldPassword">The oldPassword.</param>
        /// <param name="newPassword">The newPassword.</param>
        /// <param name="transaction">The database transaction.</param>
        Task<bool> UpdatePasswordForUserAsync(
            int userId,
            string oldPassword,
            string newPassword,
            DbTransaction transaction = null);

        /// <summary>
        /// User_ForcePasswordResetAsync: Force password reset for an user.
        /// </summary>
        /// <param name="userId">The userId.</param>
        /// <param name="temporaryPassword">The temporary password.</param>
        Task<bool> ForcePasswordResetAsync(
            int userId,
            string temporaryPassword);

        #endregion
        }
    }
