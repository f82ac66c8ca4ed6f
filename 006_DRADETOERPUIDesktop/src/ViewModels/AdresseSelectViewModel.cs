/*
 * Filters and pages an in-memory list of addresses, supplied by the caller, for a selection
 * dialog. The base list view model drives each search through SearchCoreAsync, using its
 * SearchTerm, PageNumber and PageSize. InitializeAsync runs a first search so that a page is shown
 * when the dialog opens. Selecting an address stores it in Result and calls CloseAction. Cancel
 * calls CloseAction without touching Result. Two helpers turn an address, or a client address,
 * into display lines.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Input;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// ViewModel pour la sélection d'une adresse existante.
    /// Implémente IDialogResultable pour retourner le résultat.
    /// </summary>
    internal partial class AdresseSelectViewModel : ERPListViewModelBase<BAdresseToEdit, DesktopViewSettings>, HandyControl.Tools.Extension.IDialogResultable<BAdresseToEdit>
    {
        /// <summary>
        /// The constructor keeps the caller's list by reference and every search reads it, so the
        /// caller's later changes to that list show up on the next search.
        /// </summary>
        private readonly List<BAdresseToEdit> _allAdresses;

        public BAdresseToEdit? Result { get; set; }

        /// <summary>
        /// Defaults to a no-op so that SelectItem and Cancel can call it before the dialog host
        /// assigns a real close action.
        /// </summary>
        public Action CloseAction { get; set; } = () => { };

        public AdresseSelectViewModel(
            IAppLogger logger,
            IDesktopUIService uiService,
            ILocalConfigService<DesktopViewSettings> settingsService,
            IERPService service,
            List<BAdresseToEdit> Adresses)
            : base(logger, uiService, settingsService, service)
        {
            Title = "Sélection d'une adresse";
            _allAdresses = Adresses;
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // The search runs only after base initialisation, so the first page is filled without
            // any user input.
            await SearchCommand.ExecuteAsync(null);
        }

        protected override async Task<BaseSearchResponse<BAdresseToEdit>> SearchCoreAsync(CancellationToken cancelToken)
        {
            var filtered = _allAdresses.AsEnumerable();

            // A blank or whitespace-only term keeps every address. Otherwise an address matches
            // when its street text, city or postcode contains the term, ignoring case. A null
            // field counts as no match.
            if (!string.IsNullOrWhiteSpace(SearchTerm))
            {
                filtered = filtered.Where(a =>
                    (a.Adresse_Txt?.Contains(SearchTerm, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (a.Ville?.Contains(SearchTerm, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (a.Code_Postal?.Contains(SearchTerm, StringComparison.OrdinalIgnoreCase) ?? false));
            }

            // The total is counted on the filtered set before paging. Because the query is
            // deferred, the filter runs once for the count and again for the page. Example: with
            // 23 matches, PageSize 10 and PageNumber 3, the query skips 20 and takes 3, and
            // TotalItemsCount is 23.
            var tot = filtered.Count();
            var page = filtered
                .Skip((PageNumber - 1) * PageSize)
                .Take(PageSize)
                .ToList();

            // The filtering is synchronous; Task.FromResult only fits it to the async override,
            // and cancelToken is never checked.
            return await Task.FromResult(new AdresseSearchResponse
            {
                Items = page,
                TotalItemsCount = tot
            });
        }

        [RelayCommand]
        private void SelectItem(BAdresseToEdit item)
        {
            // A command parameter takes priority, and the current SelectedItem is used when it is
            // null. If both are null, nothing happens and the dialog stays open.
            var adresse = item ?? SelectedItem;
            if (adresse is not null)
            {
                Result = adresse;
                CloseAction();
            }
        }

        [RelayCommand]
        private void Cancel()
        {
            CloseAction();
        }

        public override void OnSelectionChanged()
        {
            // Pas d'actions supplémentaires
        }

        /// <summary>
        /// Formate l'adresse pour l'affichage.
        /// </summary>
        public string GetFormattedAdresse(BAdresseToEdit adresse)
        {
            var lines = new List<string>();

            if (!string.IsNullOrEmpty(adresse.Adresse_Txt))
                lines.Add(adresse.Adresse_Txt);

            // Postcode and city are always added as one line. If both are null, the line is a
            // single space and the whitespace filter below drops it. Example: an empty street,
            // "75001" and "Paris" give "75001 Paris".
            lines.Add($"{adresse.Code_Postal} {adresse.Ville}");
            
            return string.Join("\n", lines.Where(l => !string.IsNullOrWhiteSpace(l)));
        }

        /// <summary>
        /// Formate l'adresse d'un client pour l'affichage.
        /// </summary>
        public string GetFormattedAdresse(BClientAdresseToEdit? clientAdresse)
        {
            var lines = new List<string>();
            
            // A null client address, or one whose inner Adresse is null, yields an empty string.
            if (clientAdresse?.Adresse is not null)
            {
                if (!string.IsNullOrEmpty(clientAdresse.Adresse.Adresse_Txt))
                    lines.Add(clientAdresse.Adresse.Adresse_Txt);
                
                lines.Add($"{clientAdresse.Adresse.Code_Postal} {clientAdresse.Adresse.Ville}");
            }
            
            return string.Join("\n", lines.Where(l => !string.IsNullOrWhiteSpace(l)));
        }
    }

    /// <summary>
    /// Réponse de recherche pour les adresses.
    /// </summary>
    public class AdresseSearchResponse : BaseSearchResponse<BAdresseToEdit>
    {
    }
}
