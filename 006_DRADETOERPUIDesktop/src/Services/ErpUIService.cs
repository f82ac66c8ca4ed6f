/*
 * Extends the HandyControl-based desktop UI service with a way to clear the current view model and
 * an OpenWindow overload that adds an onClosed callback. onClosed is combined with both the
 * success and the cancel delegates, so it runs after whichever of them fires. A null callback on
 * either side simply leaves the other one alone.
 */
using Microsoft.Win32;
using CommunityToolkit.Mvvm.ComponentModel;
using Fenvanex.Framework.Net.UI.WPF.Services;
using HandyControl.Tools.Extension;
using System.Windows;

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
      CurrentViewModel = null;
    }

    /// <summary>
    /// Ouvre la fenêtre comme <see cref="HandyControlUIService.OpenWindow{TWindow, TResult}"/> ;
    /// <paramref name="onClosed"/> s'exécute à chaque fermeture, validée ou non.
    /// </summary>
    public void OpenWindow<TWindow, TResult>(IDialogResultable<TResult> viewModel, TWindow? windowInstance = null, bool setOwner = false,
        Action? onSuccess = null, Action? onCancel = null, Action? onClosed = null)
        where TWindow : Window, new()
        where TResult : class
      => base.OpenWindow(viewModel, windowInstance, setOwner, onSuccess + onClosed, onCancel + onClosed);
  }

}
