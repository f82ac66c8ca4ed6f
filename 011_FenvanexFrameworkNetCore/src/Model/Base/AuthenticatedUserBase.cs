namespace Fenvanex.Framework.Net.Core.Model.Base
{
    /// <summary>
    /// The signed-in user as the app_user row holds it; each application derives its own user from it.
    /// </summary>
    public abstract class AuthenticatedUserBase
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PrimaryHexColor { get; set; }
        public string SecurityIdentifier { get; set; }
        public string PasswordHash { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Bloqué tant que locked_out_ts est posé (UserLockoutAsync), jusqu'à sa remise à zéro.
        /// </summary>
        public bool IsLockedOut => LockedOutTS != null;
        public DateTime? LockedOutTS { get; set; }
        public int LoginFailedAttempts { get; set; }
        public bool MustChangePassword { get; set; }
    }
}
