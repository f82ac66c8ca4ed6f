namespace Fenvanex.Framework.Net.Core.Model.Service
{
    /// <summary>
    /// Change current user's password
    /// </summary>
    /// <param name="RsaXmlPublicKey">XML public key of RSA encryption</param>
    /// <param name="OldPassword">Current user password provided by himself</param>
    /// <param name="NewPassword">New password for current user. PasswordComplexityScore must be above application's minimum</param>
    public record UpdatePasswordRequest(
        string RsaXmlPublicKey,
        string OldPassword,
        string NewPassword)
    {
        /// <summary>
        /// Parameterless constructor for deserialization; all fields start empty.
        /// </summary>
        public UpdatePasswordRequest() : this(string.Empty, string.Empty, string.Empty) { }
    }
}
