/*
 * Stores one user's refresh token with its creation and revocation details, and works out from the
 * expiry and revocation fields whether the token can still be used.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Fenvanex.Framework.Net.Core.Attributes;

namespace Fenvanex.Framework.Net.WebApi.Core.Model;

public class RefreshToken
{
    [Key]
    [JsonIgnore]
    public Int32 Id { get; set; }
    public Int32 UserId { get; set; }

    [Encrypted]
    public String Token { get; set; }
    public DateTime Expires { get; set; }
    /// <summary>
    /// Compared with UtcNow, so Expires must hold a UTC time.
    /// </summary>
    public Boolean IsExpired => DateTime.UtcNow >= Expires;
    public DateTime Created { get; set; }
    public String CreatedByIp { get; set; }
    public DateTime? Revoked { get; set; }
    public String RevokedByIp { get; set; }
    public String ReplacedByToken { get; set; }
    /// <summary>
    /// Setting Revoked deactivates the token even before Expires.
    /// </summary>
    public Boolean IsActive => Revoked == null && !IsExpired;
}
