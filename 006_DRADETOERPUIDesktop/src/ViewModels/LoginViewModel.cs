/*
 * Signs users in to the desktop client in one of two ways: with a user name and a password read
 * from the control passed to the command, or by single sign-on from the current Windows SID. A
 * successful login from either path goes through HandleAuthenticationSuccess, which saves or
 * clears the remembered user name in local config and shows a welcome notification. When the
 * server reports an expired password, the form switches to change-password mode. That step sends
 * the password kept from the last login attempt as the old password, then logs in again with the
 * new one. IsBusy is raised around each server call and reset in finally blocks.
 */
using DRADETO.ERP.UI.Desktop.Configuration;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Helpers;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    public partial class LoginViewModel : LoginViewModelBase<BAuthenticatedUser>
    {
        private readonly ILocalConfigService<ERPUserConfig> _configService;
        private readonly AccountStoreBase<BAuthenticatedUser> _accountStore;
        private readonly IERPService _erpService;

        /// <summary>
        /// Set when the server reports an expired password, flipped by ToggleChangeMode, and
        /// cleared after a successful password change.
        /// </summary>
        [ObservableProperty]
        private bool isChangePasswordMode;

        [ObservableProperty]
        private string newPassword = string.Empty;

        [ObservableProperty]
        private string confirmPassword = string.Empty;

        /// <summary>
        /// Holds the password from the most recent LoginAsync call and stays empty until then;
        /// ConfirmChangePasswordAsync sends it as the old password.
        /// </summary>
        private string _oldPassword = string.Empty;

        public LoginViewModel(
            IAppLogger<LoginViewModelBase<BAuthenticatedUser>> logger,
            AccountStoreBase<BAuthenticatedUser> accountStore,
            IUIService uiService,
            ISecurityService<BAuthenticatedUser> securityService,
            IERPService erpService,
            ILocalConfigService<ERPUserConfig> userConfig)
            : base(logger, uiService, securityService)
        {
            Title = "Authentification";
            IconKey = "Login";

            _configService = userConfig;
            _accountStore = accountStore;
            _erpService = erpService;

            MessageToken = null;

            // Config is read with a null key, the same key HandleAuthenticationSuccess saves
            // under, so the remembered name carries over between runs. It is restored only when
            // IsRemembered is true.
            var settings = _configService.Get(null);
            if (settings != null && settings.IsRemembered)
            {
                Username = settings.LastUserName;
                RememberMe = true;
            }
        }

        /// <summary>
        /// Only LoginCommand has its CanExecute re-queried here; the other commands generated in
        /// this class are not refreshed by this override.
        /// </summary>
        protected override void RefreshCommandsState()
        {
            LoginCommand.NotifyCanExecuteChanged();
        }

        // ----------------------------------------------------------------
        // LOGIN PRINCIPAL
        // ----------------------------------------------------------------
        [RelayCommand]
        private async Task LoginAsync(object parameter)
        {
            // The password is taken from the control passed as the command parameter, not from a
            // bound property. Both WPF and HandyControl PasswordBox are accepted; anything else,
            // null included, yields an empty string, which the check below rejects.
            string password = parameter switch
            {
                System.Windows.Controls.PasswordBox wpfPwd => wpfPwd.Password,
                HandyControl.Controls.PasswordBox hcPwd => hcPwd.Password,
                _ => string.Empty
            };

            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(password))
            {
                NotifyError("Veuillez saisir un identifiant et un mot de passe.");
                return;
            }

            // Stored before authenticating, so after an expired-password response it still holds
            // the expired password that the change step needs.
            _oldPassword = password;
            IsBusy = true;

            try
            {
                var result = await _securityService.AuthenticateAsync(Username, password);

                if (result.IsSuccess)
                {
                    // Vérifier si c'est une expiration
                    if (result.Data?.Status == Fenvanex.Framework.Net.Core.Model.Enums.AuthenticationStatus.PasswordChangeRequired)
                    {
                        // Returns without HandleAuthenticationSuccess, so the config is not saved
                        // and no welcome is shown until the password has been renewed.
                        IsChangePasswordMode = true;
                        NotifyInfo("Votre mot de passe a expiré ! Veuillez le renouveler...");
                        return;
                    }

                    HandleAuthenticationSuccess(Username);
                }
                else
                {
                    NotifyError("Identifiants incorrects !");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Erreur login");
                NotifyError("Une erreur est survenue.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        public async Task AutoLoginAsync()
        {
            string sid = WindowsIdentityHelper.GetCurrentWindowsSid();
            // Without a SID the method returns at once, without setting the busy flag or showing
            // any message.
            if (string.IsNullOrEmpty(sid)) return;

            IsBusy = true;
            try
            {
                var result = await _securityService.AuthenticateBySecurityIdentifierAsync(sid);
                if (result.IsSuccess)
                {
                    // The name saved to config is the current Username field (restored from config
                    // or typed), not one obtained from the SID; null becomes an empty string.
                    HandleAuthenticationSuccess(Username ?? string.Empty, isSso: true);
                }
                else
                {
                    // A failed SSO is only logged, leaving the form ready for manual entry.
                    Log.Info("SSO non disponible pour ce SID.");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Échec SSO");
            }
            finally
            {
                IsBusy = false;
            }
        }
        // ----------------------------------------------------------------
        // HELPERS
        // ----------------------------------------------------------------

        private void HandleAuthenticationSuccess(string username, bool isSso = false)
        {
            // Sauvegarde Config
            var settings = _configService.Get(null) ?? new ERPUserConfig();
            // With RememberMe off, any previously stored name is erased, so the next start shows
            // an empty user name.
            if (RememberMe)
            {
                settings.LastUserName = username;
                settings.IsRemembered = true;
            }
            else
            {
                settings.LastUserName = string.Empty;
                settings.IsRemembered = false;
            }
            _configService.Save(null, settings);

            // The display name comes from the shared account store, not from the username
            // argument.
            string message = isSso
                ? $"Connexion automatique : {_accountStore.CurrentUserDisplay}"
                : $"Bienvenue {_accountStore.CurrentUserDisplay} !";

            NotifySuccess(message, null, true);
        }

        /// <summary>
        /// Called only after a password change. A failed login here shows no message, and any
        /// exception reaches the caller's catch block.
        /// </summary>
        private async Task PerformDirectLoginAsync(string user, string pwd)
        {
            IsBusy = true;
            try
            {
                var res = await _securityService.AuthenticateAsync(user, pwd);
                if (res.IsSuccess) HandleAuthenticationSuccess(user);
            }
            finally { IsBusy = false; }
        }

        // ----------------------------------------------------------------
        // GESTION CHANGEMENT MDP
        // ----------------------------------------------------------------

        [RelayCommand]
        private async Task ConfirmChangePasswordAsync(object parameter)
        {
            // Whitespace-only input is rejected whatever its length; for example "abc12" (5
            // characters) fails and "abc123" passes.
            if (string.IsNullOrWhiteSpace(NewPassword) || NewPassword.Length < 6)
            {
                NotifyError("Le mot de passe doit contenir au moins 6 caractères.");
                return;
            }
            if (NewPassword != ConfirmPassword)
            {
                NotifyError("Les mots de passe ne correspondent pas.");
                return;
            }

            IsBusy = true;
            try
            {
                // Uses _oldPassword, which is empty if no login attempt came before in this
                // instance.
                var ok = await _erpService.CurrentUser_UpdatePasswordAsync(_oldPassword, NewPassword, CancellationToken.None);
                if (ok)
                {
                    IsChangePasswordMode = false;
                    NotifySuccess("Mot de passe mis à jour ! Connectez-vous.");
                    // The inner finally resets IsBusy before this method's own finally. An
                    // exception thrown by this login is reported by the catch below as a
                    // password-change error.
                    await PerformDirectLoginAsync(Username, NewPassword);
                }
                else
                {
                    NotifyError("Erreur lors du changement de mot de passe !");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Erreur lors du changement de mot de passe !");
                NotifyError("Erreur lors du changement de mot de passe !");
            }
            finally { IsBusy = false; }
        }

        [RelayCommand]
        private void ToggleChangeMode()
        {
            IsChangePasswordMode = !IsChangePasswordMode;
        }
    }
}
