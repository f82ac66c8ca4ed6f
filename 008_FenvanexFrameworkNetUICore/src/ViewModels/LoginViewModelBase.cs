/*
 * Abstract login view model that keeps a security service for its authenticated-user type, exposes
 * bindable credential fields and sets the inherited title.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Fenvanex.Framework.Net.UI.Core.ViewModels
{
    public abstract partial class LoginViewModelBase<TAuthenticatedUser> : ViewModelBase where TAuthenticatedUser : AuthenticatedUserBase
    {
        protected readonly ISecurityService<TAuthenticatedUser> _securityService;

        /// <summary>
        /// The toolkit generates Username, Password and RememberMe properties from these fields,
        /// with change notifications for binding.
        /// </summary>
        [ObservableProperty] private string username = string.Empty;
        [ObservableProperty] private string password = string.Empty;
        /// <summary>
        /// Remember-me starts enabled until the user unchecks it.
        /// </summary>
        [ObservableProperty] private bool rememberMe = true;

        public LoginViewModelBase(IAppLogger logger, IUIService uiService, ISecurityService<TAuthenticatedUser> securityService) : base(logger, uiService)
        {
            _securityService = securityService;
            Title = "Authentification";
        }
    }
}
