using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace Fenvanex.Framework.Net.Core.Model.Data
{
    /// <summary>
    /// Outcome of a sign-in against the application's users.
    /// </summary>
    public class AppSignInResult
    {
        public AuthenticationStatus Status { get; set; }
        public int? UserId { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public AppSignInResult() { }

        public AppSignInResult(AuthenticationStatus status) => Status = status;
    }

    /// <summary>
    /// Outcome of a bind against the directory; UserSID identifies the directory user.
    /// </summary>
    public class LDAPSignInResult
    {
        public AuthenticationStatus Status { get; set; }
        public string UserSID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public LDAPSignInResult(AuthenticationStatus status) => Status = status;
    }
}
