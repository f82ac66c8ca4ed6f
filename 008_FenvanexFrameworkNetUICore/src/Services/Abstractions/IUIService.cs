/*
 * Defines the UI shell contract: it exposes the current view model, navigates by view model type,
 * and posts or clears notifications grouped under a token.
 */
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel;

namespace Fenvanex.Framework.Net.UI.Core.Services.Abstractions;

public interface IUIService : INotifyPropertyChanged
{
    ObservableObject CurrentViewModel { get; }

    void NavigateTo<T>() where T : ViewModelBase;

    void Notify(string message, NotificationLevel level, string token, bool clear = false);

    void ClearNotifications(string token);
}
