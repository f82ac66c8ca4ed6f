/*
 * Represents an application user with login credentials, names, an active flag and lockout
 * tracking fields.
 */
namespace DRADETO.ERP.Shared.Model
{
      public class User
      {
            public int Id { get; set; }
            /// <summary>
            /// Email starts null despite its non-nullable type, so it must be assigned.
            /// </summary>
            public string Email { get; set; } = null!;
            public string? UserName { get; set; } = null!;
            public string? SecurityIdentifier { get; set; } = null!;
            public string? PasswordHash { get; set; } = null!;
            public string FirstName { get; set; } = string.Empty;
            public string LastName { get; set; } = string.Empty;
            /// <summary>
            /// New users are active by default.
            /// </summary>
            public bool IsActive { get; set; } = true;
            public DateTimeOffset? LockedOutTs { get; set; }
            public short LoginFailedAttempts { get; set; }
      }
}
