using System;

namespace Fenvanex.Framework.Net.Core
{
    /// <summary>
    /// Route segments shared by controllers and clients, so a renamed value breaks every caller
    /// built against the old one.
    /// </summary>
    public class Routes
    {
        /// <summary>
        /// Controller name used to expose (in an easy form to one controller)
        /// all the public basic security and authentication functionalities
        /// like authenticate or update-token
        /// </summary>
        public const String SecurityController = "security";

        /// <summary>
        /// Controller action used to get an authentication-token from
        /// some credential (login / password)
        /// </summary>
        public const String SecurityAuthenticate = "authenticate";

        /// <summary>
        /// Controller action used to get the public RSA key to initiate
        /// secure communication (public /private key) when authenticating
        /// </summary>
        public const String SecurityGetRSAKey = "getrsakey";

        /// <summary>
        /// Controller action used to get a refreshed authentication-token from
        /// the actual authentication-token
        /// </summary>
        public const String SecurityRefreshToken = "tokenrefresh";

        /// <summary>
        /// Controller action used to impliciclty revoke the authentication-token
        /// </summary>
        public const String SecurityRevokeToken = "tokenrevoke";

        /// <summary>
        /// Controller action used to find if there is a new version of the current application
        /// </summary>
        public const String SecurityCheckForUpdate = "checkforupdate";



        /// <summary>
        /// Controller name used to expose all the actions used to
        /// perform user managing operations
        /// </summary>
        public const String UserController = "usercontroller";

        /// <summary>
        /// Controller action used to perform user filter using several criteria
        /// </summary>
        public const String UsersSearch = "userssearch";

        /// <summary>
        /// Controller action used to get the available rights groups
        /// </summary>
        public const String UserGetAllRights = "usergetallrights";

        /// <summary>
        /// Controller action used to get the default rights for a user
        /// </summary>
        public const String UserGetRights = "usergetrights";

        /// <summary>
        /// Controller action used to get a prefilled user ready for an edit operation
        /// </summary>
        public const String User_GetForEdit = "usergetforedit";

        /// <summary>
        /// Controller action used to edit (create or update) a user
        /// </summary>
        public const String User_Edit = "useredit";

        /// <summary>
        /// Controller action used to delete a user
        /// </summary>
        public const String User_Delete = "userdelete";

        /// <summary>
        /// Controller action used to add user membership
        /// </summary>
        public const String User_AddMembership = "useraddmembership";

        /// <summary>
        /// Controller action used to remove user membership
        /// </summary>
        public const String User_RemoveMembership = "userremovemembership";

        /// <summary>
        /// Controller action used to fetch companies of the current user
        /// </summary>
        public const String CurrentUser_CompaniesSearch = "currentusercompaniessearch";

        /// <summary>
        /// Controller action used to update current logged in user's password
        /// </summary>
        public const String CurrentUser_UpdatePassword = "currentuserupdatepassword";

        /// <summary>
        /// Controller action used to reset password of a given user
        /// </summary>
        public const String AdminResetPasswordForUser = "resetpasswordforuser";



        /// <summary>
        /// Controller name used to expose all the actions used to
        /// perform user groups managing operations
        /// </summary>
        public const String UserGroupController = "usergroup";

        /// <summary>
        /// Controller action used to perform user groups filter using several criteria
        /// </summary>
        public const String UserGroupsSearch = "usergroupssearch";

        /// <summary>
        /// Controller action used to get a prefilled user group ready for an edit operation
        /// </summary>
        public const String UserGroup_GetForEdit = "usergroupgetforedit";

        /// <summary>
        /// Controller action used to edit (create or update) a user group
        /// </summary>
        public const String UserGroup_Edit = "usergroupedit";

        /// <summary>
        /// Controller action used to delete a user group
        /// </summary>
        public const String UserGroup_Delete = "usergroupdelete";


        /// <summary>
        /// Controller name used to expose all the actions used to
        /// perform company managing operations
        /// </summary>
        public const String CompanyController = "company";

        /// <summary>
        /// Controller action used to perform company filter using several criteria
        /// </summary>
        public const String CompaniesSearch = "companiessearch";

        /// <summary>
        /// Controller action used to get a prefilled company ready for an edit operation
        /// </summary>
        public const String Company_GetForEdit = "companygetforedit";

        /// <summary>
        /// Controller action used to edit (create or update) a company
        /// </summary>
        public const String Company_Edit = "companyedit";

        /// <summary>
        /// Controller action used to delete a company
        /// </summary>
        public const String Company_Delete = "companydelete";




        /// <summary>
        /// Controller action used to perform company report filter using several criteria
        /// </summary>
        public const String CompanyReportsSearch = "companyreportssearch";

        /// <summary>
        /// Controller action used to get a prefilled company report ready for an edit operation
        /// </summary>
        public const String CompanyReport_GetForEdit = "companyreportgetforedit";

        /// <summary>
        /// Controller action used to edit (create or update) a company report
        /// </summary>
        public const String CompanyReport_Edit = "companyreportedit";

        /// <summary>
        /// Controller action used to delete a company report
        /// </summary>
        public const String CompanyReport_Delete = "companyreportdelete";



        /// <summary>
        /// Controller action used to perform company RIB filter using several criteria
        /// </summary>
        public const String CompanyRIBsSearch = "companyribssearch";

        /// <summary>
        /// Controller action used to get a prefilled company RIB ready for an edit operation
        /// </summary>
        public const String CompanyRIB_GetForEdit = "companyribgetforedit";

        /// <summary>
        /// Controller action used to edit (create or update) a company RIB
        /// </summary>
        public const String CompanyRIB_Edit = "companyribedit";

        /// <summary>
        /// Controller action used to delete a company RIB
        /// </summary>
        public const String CompanyRIB_Delete = "companyribdelete";



        /// <summary>
        /// Controller name used to expose all the actions used to
        /// perform numbering managing operations
        /// </summary>
        public const String NumberingController = "numberingcontroller";

        /// <summary>
        /// Controller action used to perform Numbering filter using several criteria
        /// </summary>
        public const String Numbering_Search = "numberingsearch";

        /// <summary>
        /// Controller action used to get a prefilled Numbering ready for an edit operation
        /// </summary>
        public const String Numbering_GetForEdit = "numberinggetforedit";

        /// <summary>
        /// Controller action used to edit (create or update) a Numbering
        /// </summary>
        public const String Numbering_Edit = "numberingedit";

        /// <summary>
        /// Controller action used to get the next number of a document
        /// </summary>
        public const String Numbering_GetDocumentNumber = "numberinggetdocumentnumber";

        /// <summary>
        /// Controller action used to set the current number of a document
        /// </summary>
        public const String Numbering_SetCounter = "numberingsetcounter";



        /// <summary>
        /// Controller name used to expose all the actions used to store
        /// application files
        /// </summary>
        public const String FileController = "filecontroller";

        /// <summary>
        /// Controller action used to store a new file on the server
        /// </summary>
        public const String FileUpload = "fileupload";

        /// <summary>
        /// Controller action used to retrieve a given file from the server
        /// </summary>
        public const String AppFile_Download = "appfiledownload";

        /// <summary>
        /// Controller action used to save a given file on the server
        /// </summary>
        public const String AppFile_Save = "appfilesave";

        /// <summary>
        /// Debug controller name
        /// </summary>
        public const String DebugController = "debug";


        /// <summary>
        /// Joins a controller and an action into one route segment.
        /// </summary>
        public static String Combine(String controller, String action)
        {
            // An empty or whitespace controller yields the action as it stands, for example ("",
            // "userssearch") gives "userssearch".
            if(String.IsNullOrWhiteSpace(controller))
                return action;
            // An empty or whitespace action yields the controller alone; if both are blank the
            // action is returned unchanged, which may be null.
            if(String.IsNullOrWhiteSpace(action))
                return controller;

            // Exactly one slash joins the parts: ("security/", "/authenticate") gives
            // "security/authenticate".
            return $"{controller.TrimEnd('/')}/{action.TrimStart('/')}";
        }
    }
}
