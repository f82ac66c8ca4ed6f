using DRADETO.ERP.UI.Desktop.ViewModels.Base;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// Stored per user so the client list reopens with the last filters used.
    /// </summary>
    public class ClientsListViewSettings : DesktopViewSettings
    {
        /// <summary>
        /// Représente le filtre du code postal utilisé par l'utilisateur la dernière fois qu'il a utilisé cette page
        /// </summary>
        public string FilterCodePostal { get; set; }
        /// <summary>
        /// Représente le filtre sur l'alerte des bouchons de cloche utilisé par l'utilisateur la dernière fois qu'il a utilisé cette page
        /// </summary>
        public bool FilterAlerteInterventionCloche { get; set; }
        /// <summary>
        /// Représente le filtre sur l'alerte des bouchons de paratonnerre utilisé par l'utilisateur la dernière fois qu'il a utilisé cette page
        /// </summary>
        public bool FilterAlerteInterventionParatonnerre { get; set; }
        /// <summary>
        /// Représente le filtre sur l'alerte des certificats d'épreuves de bouchons de cloche utilisé par l'utilisateur la dernière fois qu'il a utilisé cette page
        /// </summary>
        public bool FilterAlerteCECloche { get; set; }
        /// <summary>
        /// Représente le filtre sur l'alerte des certificats d'épreuves de bouchons de paratonnerre utilisé par l'utilisateur la dernière fois qu'il a utilisé cette page
        /// </summary>
        public bool FilterAlerteCEParatonnerre { get; set; }

        /// <summary>
        /// Defaults to true so a first-time user sees only active clients.
        /// </summary>
        public bool FilterOnlyActiveItems { get; set; } = true;

        /// <summary>
        /// Starts empty rather than null so a first load sends no search text.
        /// </summary>
        public string SearchTerm { get; set; } = string.Empty;

        public bool IsMapVisible { get; set; }
        /// <summary>
        /// Null means no page size saved yet.
        /// </summary>
        public int? PageSize { get; set; }
    }
}
