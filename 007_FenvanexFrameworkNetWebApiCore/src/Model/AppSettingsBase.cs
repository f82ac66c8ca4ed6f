/*
 * Holds configurable defaults for token issuance, login lockout, directory paging and application
 * file locations. It is abstract, so a concrete settings class binds it. Secret and the three
 * Applications paths start empty and stay empty unless configuration sets them.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace Fenvanex.Framework.Net.WebApi.Core.Model
{
	public abstract class AppSettingsBase
    {
        public bool TraceExecutionTime { get; set; }
        public int ExecutionMaxTimeMs { get; set; }
        public string Secret { get; set; } = string.Empty;
        /// <summary>
        /// 480 minutes is eight hours.
        /// </summary>
        public int TokenExpiryMinutes { get; set; } = 480;
        public string Issuer { get; set; } = "Fenvanex.Auth.Service";
        public string Audience { get; set; } = "Fenvanex.Auth.Clients";
        public int RefreshTokenExpiresInDays { get; set; } = 7;
        public int MaxFailedLoginAttempts { get; set; } = 5;
        public int LDAPPageSizeLimit { get; set; } = 1000;
        public string ApplicationsFolder { get; set; } = string.Empty;
        public string ApplicationsUri { get; set; } = string.Empty;
        public string ApplicationsRequestPath { get; set; } = string.Empty;
    }
}
