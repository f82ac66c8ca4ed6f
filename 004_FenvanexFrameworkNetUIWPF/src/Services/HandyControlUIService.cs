using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Window = System.Windows.Window;

namespace Fenvanex.Framework.Net.UI.WPF.Services
{
    /// <summary>
    /// Implémentation de <see cref="IUIService"/> exploitant les conventions MVVM et les modales HandyControl (HC).
    /// Assure la navigation et les interactions UI depuis les ViewModels (pattern MVVM) sans lien direct avec le code-behind.
    /// </summary>
    public partial class HandyControlUIService(IServiceProvider serviceProvider) : ObservableObject, IDesktopUIService
    {
        private readonly IServiceProvider _serviceProvider = serviceProvider;

        /// <summary>
        /// ViewModel contenu par le conteneur principal pour une navigation "single-page" relative.
        /// </summary>
        [ObservableProperty]
        private ObservableObject? _currentViewModel;

        /// <summary>
        /// Change le ViewModel principal (Navigation In-App).
        /// </summary>
        /// <typeparam name="TViewModel">Type du ViewModel vers lequel naviguer.</typeparam>
        public void NavigateTo<TViewModel>() where TViewModel : ViewModelBase
        {
            // Resolved from the container; GetRequiredService throws if the type is not
            // registered.
            CurrentViewModel = _serviceProvider.GetRequiredService<TViewModel>();
        }
        /// <summary>
        /// Change le ViewModel principal (Navigation In-App).
        /// </summary>
        /// <param name="viewModel">ViewModel vers lequel naviguer.</param>
        public void NavigateTo(ViewModelBase viewModel)
        {
            CurrentViewModel = viewModel;
        }
        /// <summary>
        /// Suivi des fenêtres ouvertes pour gérer la réactivation (Singleton UI) ou les parents.
        /// </summary>
        private readonly Dictionary<string, Window> _openedWindows = new();

        /// <summary>
        /// Affiche une modale HandyControl asynchrone et retourne un résultat de façon fiable.
        /// <para>Utilise HandyControl.Tools.Extension.IDialogResultable pour la liaison bidirectionnelle.</para>
        /// </summary>
        /// <typeparam name="TView">Type de l'UI (doit hériter de UserControl).</typeparam>
        /// <typeparam name="TResult">Type du modèle métier retourné (ex: Clients).</typeparam>
        /// <param name="viewModel">ViewModel conforme à IDialogResultable.</param>
        /// <param name="viewInstance">Instance existante si besoin de prévisualiser (sinon créée via Activator).</param>
        /// <param name="token">Identifiant HC du panneau si besoin d'ouvrir dans une zone précise.</param>
        public async Task<TResult?> ShowDialogAsync<TView, TResult>(
     IDialogResultable<TResult> viewModel,
     TView? viewInstance = null,
     string? token = null)
    where TView : UserControl // On reste sur TView pour le contrôle visuel
    where TResult : class
        {
            // 1. On instancie la vue UserControl
            var view = viewInstance ?? Activator.CreateInstance<TView>();
            // DataContext is set before showing so bindings resolve against the view model at
            // first render.
            view.DataContext = viewModel; // Le DataContext contient le ViewModel généraliste

            // Without a token the dialog opens in the default host; with one, in the panel
            // registered under that token.
            Dialog dialog = token == null ? Dialog.Show(view) : Dialog.Show(view, token);

            // 2. On configure la fermeture via l'action de l'interface universelle
            var tcs = new TaskCompletionSource<TResult?>();
            // The returned task completes only when the view model invokes CloseAction; until then
            // the caller stays suspended.
            viewModel.CloseAction = () =>
            {
                dialog.Close();
                // Result is read at close time; null means the dialog was cancelled.
                tcs.SetResult(viewModel.Result);
            };

            return await tcs.Task;
        }
        /// <summary>
        /// Affiche une modale HandyControl asynchrone et retourne le résultat type.
        /// </summary>
        /// <typeparam name="TWindow">Type de la Window (doit hériter de Window).</typeparam>
        /// <typeparam name="TResult">Type du modèle métier retourné (ex: Clients).</typeparam>
        /// <param name="viewModel">ViewModel conforme à IDialogResultable.</param>
        /// <param name="windowInstance">Instance existante si besoin de prévisualiser (sinon créée via Activator).</param>
        public async Task<TResult?> OpenWindowDialogAsync<TWindow, TResult>(
             IDialogResultable<TResult> viewModel,
             TWindow? windowInstance = null)
            where TWindow : Window, new()
            where TResult : class
        {
            // A supplied instance is used as is, with no DataContext or owner set here.
            var window = windowInstance ?? new TWindow
            {
                DataContext = viewModel,
                Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) ?? Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // Intégration du CloseAction universel
            viewModel.CloseAction = () =>
            {
                // A non-null result marks the window as accepted.
                if (viewModel.Result != null)
                    window.DialogResult = true;
                window.Close();
            };

            // ShowDialog blocks until the window closes, so the result is final when read below.
            window.ShowDialog();

            // Wraps an already-known value; all the waiting happened in ShowDialog.
            return await Task.FromResult(viewModel.Result);
        }


        /// <summary>
        /// Affiche la fenêtre passée en paramètre soit :
        /// l'instance deja ouverte (avec le viewmodel déja ouvert)
        /// ou une nouvelle instance avec un nouvel et unique viewmodel.
        /// </summary>
        /// <typeparam name="TWindow">Type de la Window (doit hériter de Window).</typeparam>
        /// <typeparam name="TResult">Type du modèle métier retourné (ex: Clients).</typeparam>
        /// <param name="viewModel">ViewModel conforme à IDialogResultable.</param>
        /// <param name="windowInstance">Instance existante si besoin de prévisualiser (sinon créée via Activator).</param>
        /// <param name="setOwner">Préciser si la fenetre colle au parent n'ayant pas les mêmes limites.</param>
        /// <param name="onSuccess">Traitement lors d'un succès de la validation du Vm.</param>
        /// <param name="onCancel">Traitement lors d'une annulation de la validation ou fermeture sans le Vm.</param>
        public void OpenWindow<TWindow, TResult>(
     IDialogResultable<TResult> viewModel,
     TWindow? windowInstance = null,
     bool setOwner = false,
     Action? onSuccess = null,
     Action? onCancel = null)
    where TWindow : Window, new()
    where TResult : class
        {
            // 1. Gestion de l'Unicité (Singleton via ViewModelKey)
            if (viewModel is ViewModelBase newVm)
            {
                // A window whose view model has the same ViewModelKey is brought forward instead
                // of opening a second one.
                var existingWindow = Application.Current.Windows
                    .OfType<Window>()
                    .FirstOrDefault(w => w.DataContext is ViewModelBase vm && vm.ViewModelKey == newVm.ViewModelKey);

                if (existingWindow != null)
                {
                    if (existingWindow.WindowState == WindowState.Minimized)
                        existingWindow.WindowState = WindowState.Normal;

                    // Toggling Topmost brings the window to the front without leaving it pinned
                    // above the others.
                    existingWindow.Topmost = true;
                    existingWindow.Topmost = false;
                    existingWindow.Activate();
                    existingWindow.Focus();
                    // The passed view model is not used in this case and its CloseAction is left
                    // unset.
                    return;
                }
            }

            // 2. Détermination de l'Owner
            Window? owner = setOwner
                ? Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) ?? Application.Current.MainWindow
                : null;

            // 3. Gestion de l'instance
            var window = windowInstance ?? new TWindow
            {
                DataContext = viewModel,
                Owner = owner,
                // Si pas d'owner (ex: Login), on centre sur l'écran, sinon sur le parent
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };

            // 4. Intégration du contrat universel de fermeture
            bool callbacksDone = false;
            void RunCallbacks()
            {
                callbacksDone = true;
                if (viewModel.Result != null)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    onCancel?.Invoke();
                }
            }
            viewModel.CloseAction = () =>
            {
                // The callbacks run before the window closes.
                RunCallbacks();
                window.Close();
            };
            // Une fermeture par la fenêtre elle-même (sans le Vm) passe par le même contrat.
            window.Closed += (s, e) => { if (!callbacksDone) RunCallbacks(); };

            // 5. Affichage
            window.Show();
        }

        /// <summary>
        /// Déclenche une notification visuelle via le messager global.
        /// </summary>
        public void Notify(string message, NotificationLevel level, string token, bool clear = false)
        {
            // Sent through the messenger; GrowlNotificationService displays it while it is
            // registered.
            var msg = new NotificationMessage(message, level, token, clear);
            WeakReferenceMessenger.Default.Send(msg);
        }

        /// <summary>
        /// Efface unqiuement les notification désignées par son identifiant.
        /// </summary>
        public void ClearNotifications(string token)
        {
            // A clear-only message: the growl listener clears that token and shows nothing.
            var msg = NotificationMessage.ClearOnly(token);
            WeakReferenceMessenger.Default.Send(msg);
        }
        
        #region Helpers
        /// <summary>
        /// Afficher les modals passées en paramètre de confirmation par un bouton.
        /// </summary>
        public async Task<bool> ConfirmAsync<TView>(
        string message, 
        Action<DesktopValidationViewModelBase<object>>? configure = null)
        where TView : UserControl
        {
            // 1. On récupère le ViewModel spécialisé pour les boutons
            var vm = _serviceProvider.GetRequiredService<DesktopValidationViewModelBase<object>>();
            // The message is set before configure runs, so configure can still override it.
            vm.Message = message;

            // 2. Application de la personnalisation (ImagePath, Title, CanClose...)
            configure?.Invoke(vm);
            // Prepare runs after configure so the buttons reflect the customization; confirmation
            // means a non-null dialog result.
            vm.Prepare(); // Initialise la collection des boutons de feedback

            // 3. Appel de ta méthode ShowDialogAsync existante
            return await ShowDialogAsync<TView, object>(vm) != null;
        }
        #endregion

    }
}
