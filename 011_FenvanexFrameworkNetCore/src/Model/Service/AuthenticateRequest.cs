namespace Fenvanex.Framework.Net.Core.Model.Service
{
    /// <summary>
    /// Carries sign-in credentials together with the caller's RSA public key in XML form.
    /// </summary>
    public class AuthenticateRequest
    {
        public string SecurityIdentifier { get; set; } //LDAP DN attribute        
        public string UserName { get; set; } //AppUser.UserName column        
        public string Password { get; set; }
        /// <summary>
        /// XML public key of RSA encryption
        /// </summary>      
        public string RsaXmlPublicKey { get; set; } = string.Empty;
    }
}
