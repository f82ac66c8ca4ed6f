namespace Fenvanex.Framework.Net.UI.Core.Messages
{
    /// <summary>
    /// Niveaux de sévérité des messages d'information.
    /// </summary>
    public enum NotificationLevel
    {
        /// <summary>
        /// Ordered from least to most severe; keep the order if receivers compare levels.
        /// </summary>
        Debug, Info, Success, Warning, Error, Fatal
    }

    /// <summary>
    /// Message de notification globale diffusé via WeakReferenceMessenger.
    /// </summary>
    /// <param name="Token">Identifiant du canal de notification (ex: "AppGlobal")</param>
    /// <param name="ClearBeforeNotify">Force le nettoyage des messages précédents dans ce canal</param>
    public record NotificationMessage(
        string Message, 
        NotificationLevel Level, 
        string? Token = null,
        bool ClearBeforeNotify = false)
    {
        /// <summary>Helpers statiques pour faciliter l'envoi depuis les ViewModels.</summary>
        public static NotificationMessage Success(string msg, string? token = null, bool clear = false) => new(msg, NotificationLevel.Success, token, clear);
        /// <summary>
        /// A null token means no channel was chosen; how receivers route that is up to them.
        /// </summary>
        public static NotificationMessage Error(string msg, string? token = null, bool clear = false) => new(msg, NotificationLevel.Error, token, clear);
        public static NotificationMessage Warning(string msg, string? token = null, bool clear = false) => new(msg, NotificationLevel.Warning, token, clear);
        public static NotificationMessage Info(string msg, string? token = null, bool clear = false) => new(msg, NotificationLevel.Info, token, clear);
        
        /// <summary>Demande un nettoyage immédiat sans afficher de message.</summary>
        public static NotificationMessage ClearOnly(string? token = null) => new(null!, NotificationLevel.Debug, token, ClearBeforeNotify: true);
    }
}
