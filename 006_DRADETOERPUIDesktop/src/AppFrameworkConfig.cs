using Fenvanex.Framework.Net.UI.WPF.Configuration;

namespace DRADETO.ERP.UI.Desktop
{
    // Implémentation du contrat (Interface)
    public class AppFrameworkConfig : IFrameworkConfiguration
    {
        // Nom utilisé pour le dossier AppData\Roaming\[AppName]
        public string ApplicationName => App.AppName ?? "Desktop";
    }
}
