namespace Fenvanex.Framework.Net.Core.Model.Service
{
    /// <summary>
    /// Change lockout ts, number of failed attempts and password of specified user
    /// </summary>
    /// <param name="RsaXmlPublicKey">XML public key of RSA encryption</param>
    /// <param name="UserId">Target user for password reset</param>
    /// <param name="TempPassword">User Interface generates random temporary password
    /// for specified UserId</param>
    public record ResetPasswordRequest(
        string RsaXmlPublicKey,
        int UserId,
        string TempPassword)
    {
        /// <summary>
        /// Parameterless constructor for deserialization; -1 marks that no user is set.
        /// </summary>
        public ResetPasswordRequest() : this(string.Empty, -1, string.Empty) { }
    }
}
