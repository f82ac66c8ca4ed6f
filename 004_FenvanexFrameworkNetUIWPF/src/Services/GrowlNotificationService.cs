using Fenvanex.Framework.Net.Core.Logging;
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Controls;
using HandyControl.Data;
using Fenvanex.Framework.Net.UI.Core.Messages;

namespace Fenvanex.Framework.Net.UI.WPF.Services
{
    /// <summary>
    /// Service singleton chargé d'écouter les notifications globales et de les rediriger vers l'UI HandyControl.
    /// </summary>
    public class GrowlNotificationService
    {
        private readonly IAppLogger _logger;

        /// <summary>
        /// Initialise le service et enregistre l'écouteur global du messager.
        /// </summary>
        public GrowlNotificationService(IAppLogger logger)
        {
            // The messenger holds only a weak reference, so notifications arrive only while this
            // service is kept alive elsewhere.
            _logger = logger;

            // Enregistrement du service auprès du conteneur Messenger pour le type NotificationMessage
            WeakReferenceMessenger.Default.Register<NotificationMessage>(this, (r, m) => OnMessageReceived(m));
        }

        private void OnMessageReceived(NotificationMessage m)
        {
            _logger.Info($"UI Notification [{m.Level}]: {m.Message}");
            // Nettoyage optionnel si ordonné
            if (m.ClearBeforeNotify)
            {
                // With a token only that panel is cleared; without one both the global growl and
                // the empty-token panel are cleared.
                if (!string.IsNullOrEmpty(m.Token))
                    Growl.Clear(m.Token);
                else
                {
                    Growl.ClearGlobal();
                    Growl.Clear(string.Empty);
                }
            }
            // A clear-only message carries no text, so processing stops after the clearing.
            if (string.IsNullOrEmpty(m.Message))
                return;

            var info = new GrowlInfo
            {
                Message = m.Message,
                Token = m.Token ?? string.Empty // HandyControl utilise string.Empty comme "Global"
            };

            // Any level not listed falls back to an info toast.
            switch (m.Level)
            {
                case NotificationLevel.Info:
                    Growl.Info(info);
                    break;
                case NotificationLevel.Success:
                    Growl.Success(info);
                    break;
                case NotificationLevel.Warning:
                    Growl.Warning(info);
                    break;
                case NotificationLevel.Error:
                    Growl.Error(info);
                    break;
                case NotificationLevel.Fatal: // Utilisation de la nouvelle méthode Fatal de HC
                    Growl.Fatal(info);
                    break;
                default:
                    Growl.Info(info);
                    break;
            }
        }
    }
}
