/*
 * A base class for screen view models that holds a status text, a per-instance message token and
 * an optional UI service. The Notify helpers pass a message and its level to that service. The
 * InitializeAsync and Cleanup commands register and unregister the instance with the default
 * WeakReferenceMessenger. Subclasses must implement RefreshCommandsState.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
namespace Fenvanex.Framework.Net.UI.Core.ViewModels
{
    public abstract partial class ViewModelBase : ObjectModelBase
    {
        [ObservableProperty]
        private string? status;

        [ObservableProperty]
        private string messageToken;

        /// <summary>
        /// This key is the runtime type name, so all instances of one type share it, unlike
        /// MessageToken.
        /// </summary>
        public virtual string ViewModelKey => this.GetType().Name;

        protected virtual IUIService? UI { get; }  

        public ViewModelBase(IAppLogger? logger, IUIService? uiService)
            : base(logger)
        {
            // The token is the type name plus the first 8 hex characters of a dash-free GUID, e.g.
            // "OrdersViewModel_3f2a9c1b", which tells apart instances of the same type.
            this.MessageToken = this.GetType().Name + "_" +  Guid.NewGuid().ToString("N").Substring(0, 8);
            this.UI = uiService;
        }
        /// <summary>
        /// This constructor leaves UI null, so the Notify helpers cannot be used on instances built
        /// with it.
        /// </summary>
        protected ViewModelBase()
            :this(default(IAppLogger), default(IUIService))
        {

        }

        protected void NotifyInfo(string message, string? customToken = null, bool clearBeforeNotify = false)
        {
            this.Notify(message, NotificationLevel.Info, customToken, clearBeforeNotify);
        }
        protected void NotifySuccess(string message, string? customToken = null, bool clearBeforeNotify = false)
        {
            this.Notify(message, NotificationLevel.Success, customToken, clearBeforeNotify);
        }
        protected void NotifyWarning(string message, string? customToken = null, bool clearBeforeNotify = false)
        {
            this.Notify(message, NotificationLevel.Warning, customToken, clearBeforeNotify);
        }

        protected void NotifyError(string message, string? customToken = null, bool clearBeforeNotify = false)
        {
            this.Notify(message, NotificationLevel.Error, customToken, clearBeforeNotify);
        }


        public void Notify(string message, NotificationLevel level, string? customToken = null, bool clearBeforeNotify = false)
        {
            // The null-forgiving operator does no check: with a null UI this throws
            // NullReferenceException.
            this.UI!.Notify(message, level, customToken, clearBeforeNotify);
        }
        protected void Notify_ResetNotifications(string? customToken = null)
        {
            this.UI!.ClearNotifications(customToken);
        }

        [RelayCommand]
        protected virtual async Task InitializeAsync()
        {
            this.Status = "Récupération des éléments...";

            //On détruit les enregistrements existants avec l'Id du ViewModel
            WeakReferenceMessenger.Default.UnregisterAll(this);
            // Unregistering first means that calling InitializeAsync again does not register the
            // instance twice. RegisterAll subscribes every message interface this type implements.
            WeakReferenceMessenger.Default.RegisterAll(this);
            // No asynchronous work happens here; overrides can await their own loading.
            await Task.CompletedTask;
            this.Status = null;
        }


        [RelayCommand]
        protected virtual void Cleanup()
        {
            //On detruit les enregistrements actionnés dans cette page
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }
        protected abstract void RefreshCommandsState();
    }
}
