using Fenvanex.Framework.Net.UI.WPF.Configuration;

namespace DRADETO.ERP.UI.Desktop.Configuration
{
    /// <summary>
    /// ERP-specific view settings extending the framework's ListViewConfigBase.
    /// </summary>
    public class ERPViewSettings : ListViewConfigBase
    {
    }
}
