/*
 * Extends the data-layer settings with the same token, lockout, paging and application path
 * defaults as AppSettingsBase, plus a temporary directory. AppFileService binds a subclass of it
 * through IOptionsSnapshot.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace Fenvanex.Framework.Net.WebApi.Core.Model
{
    public abstract class WebApiSettingsBase : DataSettingsBase
    {
        public int TokenExpiryMinutes { get; set; } = 480;
        public string Issuer { get; set; } = "Fenvanex.Auth.Service";
        public string Audience { get; set; } = "Fenvanex.Auth.Clients";
        public int RefreshTokenExpiresInDays { get; set; } = 7;
        public int MaxFailedLoginAttempts { get; set; } = 5;
        public int LDAPPageSizeLimit { get; set; } = 1000;
        public string ApplicationsFolder { get; set; } = string.Empty;
        public string ApplicationsUri { get; set; } = string.Empty;
        public string ApplicationsRequestPath { get; set; } = string.Empty;
        /// <summary>
        /// When locating an uploaded temp file, AppFileService resolves an empty value against the
        /// process's current directory.
        /// </summary>
        public string TempDirectory { get; set; } = string.Empty; // c'est le répertoire ou sont stockés les fichiers à deplacer
    }
}
