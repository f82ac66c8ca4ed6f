using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// ViewModel d'édition d'un contact client (association BClientContactToEdit).
    /// Basé sur <see cref="ERPFormViewModelBase{TEntity}"/>.
    /// </summary>
    internal partial class ClientContactEditViewModel
        : ERPFormViewModelBase<BClientContactToEdit>
    {
        #region Propriétés

        [ObservableProperty]
        private List<string> civilites;

        [ObservableProperty]
        private List<string> fonctions;

        /// <summary>
        /// Titre de la page selon que le contact client existe ou non
        /// </summary>
        public override string Title
        {
            get
            {
                // An existing contact is recognised by a contact Id; a client Id alone still
                // counts as new.
                if (ItemToEdit?.Contact?.Id.HasValue == true)
                {
                    // Trim removes the separator space when either name part is empty, so an
                    // all-blank name falls back to the plain title.
                    var nom = string.Concat(ItemToEdit.Contact.Nom, " ", ItemToEdit.Contact.Prenom).Trim();
                    return !string.IsNullOrWhiteSpace(nom) ? $"Contact client : {nom}" : "Contact client";
                }

                return "Nouveau contact client";
            }
        }

        /// <summary>
        /// Sous-titre de la page
        /// </summary>
        public override string Subtitle
        {
            get
            {
                return (ItemToEdit?.Contact?.Id.HasValue == true)
                    ? "Modifier les coordonnées du contact client"
                    : "Renseigner les coordonnées du nouveau contact client";
            }
        }

        /// <summary>
        /// Nom de l'icône affichée dans la page d'édition
        /// </summary>
        public override string IconKey => "Account";

        /// <summary>Alias pour les bindings XAML : {Binding ViewTitle}</summary>
        public string ViewTitle => Title;

        /// <summary>Alias pour les bindings XAML : {Binding ViewSubtitle}</summary>
        public string ViewSubtitle => Subtitle;

        /// <summary>Alias pour les bindings XAML : {Binding ViewIcon}</summary>
        public string ViewIcon => IconKey;

        /// <summary>
        /// Lecture seule.
        /// </summary>
        [ObservableProperty] private bool?  isReadOnly = false;
        #endregion

        #region Constructeur

        public ClientContactEditViewModel(
            IAppLogger appLogger,
            IDesktopUIService uiService,
            IERPService service,
            ERPAccountStore accountStore,
            BClientContactToEdit instance)
            : base(appLogger, uiService, service, accountStore, instance)
        {

        }

        #endregion

        #region Init / Load

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadEntityAsync();
        }

        /// <summary>
        /// Charge les listes et, en mode modification, la liaison client/contact.
        /// </summary>
        protected override async Task<BClientContactToEdit> LoadEntityCoreAsync()
        {
            // Both lists are reloaded on every load, before the mode is decided, so new and
            // existing contacts get the same choices.
            Civilites = (await _service.Civilites_GetList()).Data;
            Fonctions = (await _service.Fonctions_GetList()).Data;

            if (ItemToEdit != null)
            {
                // Mode modification : créée depuis la liste
                if (ItemToEdit.Client_Id.HasValue 
                    && ItemToEdit.Contact != null
                    && ItemToEdit.Contact.Id.HasValue)
                {
                    var apiResult = await _service.ClientContact_GetForEditAsync(
                        ItemToEdit.Client_Id.Value,
                        ItemToEdit.Contact.Id.Value);
                    // A missing result, missing data or a result rejected by HandleApiResult all
                    // yield null rather than the partial ItemToEdit.
                    if (apiResult != null && HandleApiResult(apiResult) && apiResult.Data != null)
                    {
                        return apiResult.Data;
                    }

                    return null;
                }
                else
                {
                    // Nouvelle association -> ItemToEdit déjà initialisé (Client_Id + Contact vides)
                    return ItemToEdit;
                }
            }

            // Reached only when no ItemToEdit was passed in, so the form always has an instance to
            // bind.
            return ItemToEdit ?? new BClientContactToEdit();
        }

        #endregion

        #region Save

        /// <summary>
        /// Appelle l'endpoint de création/mise à jour de l'association client-contact.
        /// Retourne l'identifiant renvoyé par l'API.
        /// </summary>
        protected override async Task<object> SaveCoreAsync()
        {
            int? resultId = null;

            if (ItemToEdit != null)
            {
                var apiResult = await _service.ClientContact_EditAsync(ItemToEdit);

                if (apiResult != null && HandleApiResult(apiResult)) {
                    // Only an int payload becomes the result id; any other data type, or a
                    // rejected call, leaves null.
                    if (apiResult.Data is int intValue)
                    {
                        resultId = intValue;
                    }
                }
            }

            // Null tells the list's close action that nothing was saved, so no refresh runs.
            return resultId;
        }

        #endregion
    }
}
