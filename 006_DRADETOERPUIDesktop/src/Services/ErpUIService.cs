using Microsoft.Win32;
using CommunityToolkit.Mvvm.ComponentModel;
using Fenvanex.Framework.Net.UI.WPF.Services;

namespace DRADETO.ERP.UI.Desktop.Services
{
  public class ErpUIService : HandyControlUIService
  {
    public ErpUIService(IServiceProvider serviceProvider)
        : base(serviceProvider)
    {
    }

    public void ClearCurrentViewModel()
    {
      // Dropping the reference releases the displayed view model.
      CurrentViewModel = null;
    }
  }

}
