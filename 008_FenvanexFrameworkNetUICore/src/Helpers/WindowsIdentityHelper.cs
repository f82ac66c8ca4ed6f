using System.Security.Principal;

namespace Fenvanex.Framework.Net.UI.Core.Helpers
{
    /// <summary>
    /// Supplies the value used by the Windows auto-login.
    /// </summary>
    public static class WindowsIdentityHelper
    {
        /// <summary>
        /// Récupère le SID de l'utilisateur Windows connecté.
        /// </summary>
        public static string GetCurrentWindowsSid()
        {
            // Utilisation de la classe WindowsIdentity propre à .Net Core
            if (OperatingSystem.IsWindows())
            {
                // An empty string is returned off Windows or when the identity has no user SID, so
                // callers should test for empty before attempting SID login.
                return WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
            }
            return string.Empty;
        }
    }
}
