/*
 * Authenticates users against Active Directory and reads user entries, using the LDAP path from
 * ConnectionStrings:LDAP. AuthenticateUserInLdap binds with the user's own credentials, then
 * searches for the account to read its names and SID. When the bind fails with a password-change
 * error, it calls SearchUserSidInLdap, which binds as the process identity. GetUserBySid and
 * SearchUsersInLdap also bind as the process identity and build users through MapToLdapUser; both
 * log exceptions and return null. Every value placed in a filter goes through
 * EscapeLdapFilterValue.
 */
using Fenvanex.Framework.Net.Core.Model.Data;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.LDAP;
using Fenvanex.Framework.Net.Core.Logging;
using Microsoft.Extensions.Configuration;
using System.DirectoryServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Text;

namespace Fenvanex.Framework.Net.WebApi.Core.LDAP;

/// <summary>
/// System.DirectoryServices runs only on Windows, and this attribute makes the platform analyzer
/// flag calls from code that is not limited to Windows.
/// </summary>
[SupportedOSPlatform("windows")]
public class ActiveDirectoryManager : ILdapManager
{
    private readonly string _ldapServer;
    private readonly int _ldapPageSizeLimit;
    private readonly IAppLogger _logger;

    public ActiveDirectoryManager(IConfiguration configuration, IAppLogger<ActiveDirectoryManager> logger)
    {
        // Both settings are read once. A missing LDAP path becomes an empty string, and a missing
        // page size becomes 0, which leaves paged searching off.
        _ldapServer = configuration.GetValue<string>("ConnectionStrings:LDAP") ?? string.Empty;
        _ldapPageSizeLimit = configuration.GetValue<int>("ServerSettings:LDAPPageSizeLimit");
        _logger = logger;
    }

    /// <summary>
    /// Returns Success with names and SID, PasswordChangeRequired with only the SID, or
    /// IncorrectPassword in every other case.
    /// </summary>
    public LDAPSignInResult AuthenticateUserInLdap(string userName, string password)
    {
        try
        {
            // Binding with the caller's own credentials is the password check. Any failure lands
            // in the catch and ends as IncorrectPassword, unless the password-change check below
            // applies.
            using var directoryEntry = new DirectoryEntry(_ldapServer, userName, password, AuthenticationTypes.Secure);
            // Bind => Accessing NativeObject
            _ = directoryEntry.NativeObject;

            // The filter accepts either a logon name or a user principal name, and escaping makes
            // characters such as * or ( match literally.
            var escapedUserName = EscapeLdapFilterValue(userName);
            using var directorySearcher = new DirectorySearcher(directoryEntry)
            {
                Filter = $"(&(objectCategory=person)(objectClass=user)(|(sAMAccountName={escapedUserName})(userPrincipalName={escapedUserName})))"
            };
            directorySearcher.PropertiesToLoad.AddRange(new[] { "sn", "givenName", "objectSid" });

            // If the bind succeeds but no matching person is found, the code falls through to
            // IncorrectPassword.
            var searchResult = directorySearcher.FindOne();
            if (searchResult != null)
            {
                // objectSid comes back as bytes and is converted to its S-1-... string form.
                var signInResult = new LDAPSignInResult(AuthenticationStatus.Success)
                {
                    LastName = GetProperty<string>(searchResult, "sn"),
                    FirstName = GetProperty<string>(searchResult, "givenName"),
                    UserSID = GetSidString(GetProperty<byte[]>(searchResult, "objectSid"))
                };
                return signInResult;
            }
        }
        catch (Exception ex)
        {
            _logger.Warn($"Échec de bind LDAP pour {userName} : {ex.Message}");
            // The SID is returned with that status only when the failure matches one of the codes
            // or messages tested in IsPasswordChangeRequired.
            if (IsPasswordChangeRequired(ex))
            {
                // The user's credentials could not bind, so this lookup runs under the process
                // identity.
                string userSid = SearchUserSidInLdap(userName);
                if (userSid != null)
                {
                    return new LDAPSignInResult(AuthenticationStatus.PasswordChangeRequired)
                    {
                        UserSID = userSid,
                    };
                }
            }
        }
        return new LDAPSignInResult(AuthenticationStatus.IncorrectPassword);
    }
    /// <summary>
    /// Binds with the process's default credentials, because the user's own bind has just failed.
    /// Matches on sAMAccountName or userPrincipalName, and returns null when nothing is found.
    /// </summary>
    public string SearchUserSidInLdap(string userName)
    {
        using var directoryEntry = new DirectoryEntry(_ldapServer);
        using var directorySearcher = new DirectorySearcher(directoryEntry)
        {
            Filter = $"(&(objectCategory=person)(objectClass=user)(|(sAMAccountName={EscapeLdapFilterValue(userName)})(userPrincipalName={EscapeLdapFilterValue(userName)})))"
        };
        directorySearcher.PropertiesToLoad.Add("objectSid");

        var searchResult = directorySearcher.FindOne();
        // A found entry without objectSid also yields null, because GetSidString returns null for
        // missing bytes.
        return searchResult != null ? GetSidString(GetProperty<byte[]>(searchResult, "objectSid")) : null;
    }
    public UserLdap? GetUserBySid(string sid)
    {
        // A blank SID returns null without contacting the directory.
        if (string.IsNullOrWhiteSpace(sid))
            return null;

        try
        {
            using var directoryEntry = new DirectoryEntry(_ldapServer);
            using var directorySearcher = new DirectorySearcher(directoryEntry)
            {
                Filter = $"(&(objectClass=user)(objectCategory=person)(objectSid={EscapeLdapFilterValue(sid)}))"
            };

            directorySearcher.PropertiesToLoad.AddRange(new[]
            {
            "sn", "givenName", "sAMAccountName", "objectSid", "mail", "description"
        });

            var searchResult = directorySearcher.FindOne();
            // Also null when the entry lacks a last name, login or SID, because MapToLdapUser
            // rejects it.
            return searchResult != null ? MapToLdapUser(searchResult) : null;
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Erreur lors de la récupération de l'utilisateur AD par SID : " + sid);
            return null;
        }
    }
    public List<UserLdap> SearchUsersInLdap(string searchFilter = null)
    {
        try
        {
            using var directoryEntry = new DirectoryEntry(_ldapServer);
            using var directorySearcher = new DirectorySearcher(directoryEntry);

            string baseFilter = "(&(objectClass=user)(objectCategory=person))";

            // With no filter, every person entry is returned. Otherwise the search is a prefix
            // match on last name, first name or login; for example, "dup" matches the last name
            // "Dupont".
            if (!string.IsNullOrWhiteSpace(searchFilter))
            {
                var escapedFilter = EscapeLdapFilterValue(searchFilter);
                baseFilter = $"(&(objectClass=user)(objectCategory=person)(|(sn={escapedFilter}*)(givenName={escapedFilter}*)(sAMAccountName={escapedFilter}*)))";
            }

            directorySearcher.Filter = baseFilter;
            directorySearcher.PageSize = _ldapPageSizeLimit;
            directorySearcher.PropertiesToLoad.AddRange(new[] { "sn", "givenName", "sAMAccountName", "objectSid", "mail", "description" });

            // FindAll pages through results when PageSize is above 0, and the collection is
            // disposed at the end of the block.
            using var searchResults = directorySearcher.FindAll();
            var users = new List<UserLdap>();

            foreach (SearchResult res in searchResults)
            {
                var user = MapToLdapUser(res);
                if (user != null) users.Add(user);
            }
            return users;
        }
        catch (Exception ex)
        {
            _logger.Error(ex, $"Erreur lors de la recherche des utilisateurs dans l'Active Directory avec le filtre {searchFilter} ");
            // Returns null on error, while a search with no hits returns an empty list, so callers
            // can tell the two apart.
            return null;
        }
    }
    private UserLdap? MapToLdapUser(SearchResult res)
    {
        var lastName = GetProperty<string>(res, "sn");
        var firstName = GetProperty<string>(res, "givenName");
        var login = GetProperty<string>(res, "sAMAccountName");
        var sid = GetSidString(GetProperty<byte[]>(res, "objectSid"));

        // Validation indispensable (on ignore les objets systèmes sans nom)
        if (string.IsNullOrWhiteSpace(lastName) || string.IsNullOrWhiteSpace(login) || string.IsNullOrWhiteSpace(sid))
            return null;

        // firstName falls back to an empty string, and primaryHexColor is always null here.
        return new UserLdap(
            sn: lastName,
            givenName: firstName ?? "",
            sAMAccountName: login,
            sid: sid,
            mail: GetProperty<string>(res, "mail"),
            primaryHexColor: null,
            description: GetProperty<string>(res, "description")
        );
    }
    /// <summary>
    /// Returns only the first value of the attribute, cast to T. A missing or empty attribute gives
    /// default, which is null for string and byte[]. A value of another type throws
    /// InvalidCastException.
    /// </summary>
    private static T GetProperty<T>(SearchResult res, string name)
    {
        if (res.Properties.Contains(name) && res.Properties[name].Count > 0)
            return (T)res.Properties[name][0];

        return default!;
    }
    /// <summary>
    /// Checks two ways: first the exception's HResult against two codes, then, for a directory COM
    /// exception, whether its extended message contains "data 532" or "data 773", ignoring case.
    /// </summary>
    private static bool IsPasswordChangeRequired(Exception ex)
    {
        const int errorPasswordExpired = unchecked((int)0x80070532);
        const int errorPasswordMustChange = unchecked((int)0x80070773);
        if (ex.HResult == errorPasswordExpired || ex.HResult == errorPasswordMustChange)
            return true;

        return ex is DirectoryServicesCOMException comEx
            && comEx.ExtendedErrorMessage is string message
            && (message.Contains("data 532", StringComparison.OrdinalIgnoreCase)
                || message.Contains("data 773", StringComparison.OrdinalIgnoreCase));
    }
    private static string GetSidString(byte[] sidBin)
    {
        if (sidBin == null) return null;
        // Reads the binary SID from offset 0 and returns its string form.
        return new SecurityIdentifier(sidBin, 0).Value;
    }
    private static string EscapeLdapFilterValue(string value)
    {
        // Null or empty input is returned unchanged.
        if (string.IsNullOrEmpty(value)) return value;

        var builder = new StringBuilder(value.Length);
        foreach (var c in value)
        {
            // Each special character becomes a backslash followed by two hex digits, so "a*b"
            // becomes "a\2ab" and matches a literal asterisk.
            switch (c)
            {
                case '\\': builder.Append(@"\5c"); break;
                case '*': builder.Append(@"\2a"); break;
                case '(': builder.Append(@"\28"); break;
                case ')': builder.Append(@"\29"); break;
                case '\0': builder.Append(@"\00"); break;
                default: builder.Append(c); break;
            }
        }
        return builder.ToString();
    }
}
