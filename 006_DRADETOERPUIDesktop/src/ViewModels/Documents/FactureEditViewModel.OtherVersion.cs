/*
 * Drives the invoice edit screen as a partial view model over a BFactureToEdit held in ItemToEdit.
 * It keeps display names, the chosen RIB and the selected line in observable properties, pushes
 * choices from the selector plugins into ItemToEdit, and re-checks command availability whenever
 * the selection changes. Client and site changes follow one path: plugin selection, then optional
 * reloads through ExecuteServiceCallAsync, then a reset of the contact lists. The generate, open
 * and email commands share another: ask which lines to include, call GenerateFactureAsync, decode
 * the returned Base64 into a file in the temp folder, and hand that path to a message, the shell
 * or the email dialog. The line-editing commands change ItemToEdit.LignesFacture in place and
 * raise ItemToEdit again so bound views refresh.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using Fenvanex.Framework.Net.Core.Extension;
using Fenvanex.Framework.Net.Core.Helper;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.UI.Core.ViewModel;
using Fenvanex.Framework.Net.UI.Core.ViewModel.Base;
using Fenvanex.Framework.Net.UI.WPF.Controls.Core.DialogService;
using DRADETO.ERP.Plugins.PluginSelection;
using DRADETO.ERP.Plugins.PluginSelection.Selectors.Clients;
using DRADETO.ERP.Plugins.PluginSelection.Selectors.Sites;
using DRADETO.ERP.Plugins.PluginSelection.Selectors.Tiers;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.Extension;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.ViewModels.Emails;
using DRADETO.ERP.UI.Desktop.ViewModels.Documents;
using DRADETO.ERP.UI.Desktop.ViewModels.Managers;
using DRADETO.ERP.UI.Desktop.Views.Shared.Emails;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Provider;
using DRADETO.ERP.UI.Shared.ViewModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    /// <summary>
    /// ViewModel de l'écran d'édition d'une facture client.
    /// </summary>
    internal partial class FactureEditViewModel : ERPFormViewModelBase<BFactureToEdit>
    {
        /// <summary>
        /// Provider d'autocomplétion des sites.
        /// </summary>
        [ObservableProperty]
        public partial Fenvanex.Framework.Net.UI.WPF.Controls.Providers.IAsyncSuggestionProvider? SitesProvider { get; set; }

        /// <summary>
        /// Provider d'autocomplétion des articles.
        /// </summary>
        [ObservableProperty]
        public partial Fenvanex.Framework.Net.UI.WPF.Controls.Providers.IAsyncSuggestionProvider? ArticlesProvider { get; set; }

        /// <summary>
        /// Nom du client sélectionné (affiché en read-only).
        /// </summary>
        [ObservableProperty]
        public partial string? SelectedClientName { get; set; }

        /// <summary>
        /// Nom du site sélectionné (affiché en read-only).
        /// </summary>
        [ObservableProperty]
        public partial string? SelectedSiteName { get; set; }

        /// <summary>
        /// Indique si la facture finalisée est en lecture seule.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(GenerateOnlyCommand))]
        [NotifyCanExecuteChangedFor(nameof(GenerateAndEmailCommand))]
        [NotifyCanExecuteChangedFor(nameof(GenerateAndOpenCommand))]
        public partial bool IsReadOnly { get; set; }

        /// <summary>
        /// RIB sélectionné.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ItemToEdit))]
        public partial AppCompanyRIBToList? SelectedRib { get; set; }

        /// <summary>
        /// Called when SelectedRib changes.
        /// </summary>
        [SuppressMessage("DRADETO.Roslyn.CodeCustom", "dradeto023")]
        partial void OnSelectedRibChanged(AppCompanyRIBToList? value)
        {
            // With no item to edit, the new RIB stays only on the view model and nothing is copied
            // to the invoice.
            if (ItemToEdit != null)
            {
                // Id, IBAN, BIC and bank name are copied together, so the invoice's bank data
                // always comes from one RIB. A null RIB writes null into all four fields, so no
                // IBAN or BIC from an earlier choice is kept.
                ItemToEdit.RibId = value?.Id;
                ItemToEdit.Iban = value?.IBAN;
                ItemToEdit.Bic = value?.BicSwift;
                ItemToEdit.NomBanque = value?.Banque;
            }
        }

        /// <summary>
        /// Site sélectionné via l'autocomplétion.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ItemToEdit))]
        [NotifyPropertyChangedFor(nameof(SelectedAdresse))]
        [NotifyPropertyChangedFor(nameof(AdressesCollection))]
        public partial SiteToList? SelectedSiteForAutocomplete { get; set; }

        /// <summary>
        /// Called when SelectedSiteForAutocomplete changes.
        /// </summary>
        [SuppressMessage("DRADETO.Roslyn.CodeCustom", "dradeto023")]
        partial void OnSelectedSiteForAutocompleteChanged(SiteToList? value)
        {
            // A null value, such as a cleared autocomplete field, is ignored. Clearing the field
            // therefore leaves ItemToEdit.SelectedSite as it was.
            if (value != null && ItemToEdit != null)
            {
                // Comparing ids skips the address reselection when the autocomplete reports the
                // site the invoice already has. It runs only for a first site or a different one.
                if (ItemToEdit.SelectedSite == null || ItemToEdit.SelectedSite.Id != value.Id)
                {
                    // A property-changed hook cannot await, so the task is discarded and the
                    // address is chosen in the background. The two named flags are passed through
                    // to SelectAdresseForSiteAsync unchanged.
                    _ = SelectAdresseForSiteAsync(value, forceSelectSiteAdresse: false, enableInit: true);
                }
            }
        }

        /// <summary>
        /// Ligne de facture sélectionnée.
        /// </summary>
        [ObservableProperty]
        public partial BFactureLigneToEdit? SelectedLigne { get; set; }

        /// <summary>
        /// Called when SelectedLigne changes.
        /// </summary>
        [SuppressMessage("DRADETO.Roslyn.CodeCustom", "dradeto023")]
        partial void OnSelectedLigneChanged(BFactureLigneToEdit? value)
        {
            // The toolkit does not track that these CanExecute checks read SelectedLigne, so every
            // line command that depends on the selection is re-checked by hand here. The two
            // visibility properties are raised alongside because they are computed from the same
            // Can methods.
            DeleteLigneCommand.NotifyCanExecuteChanged();
            PromoteLineCommand.NotifyCanExecuteChanged();
            DemoteLineCommand.NotifyCanExecuteChanged();
            ToggleSubTotalCommand.NotifyCanExecuteChanged();
            TransformToTitleLineCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(IsTransformToTitleLineVisible));
            TransformToNormalLineCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(IsTransformToNormalLineVisible));
            // Move-command state is refreshed through a shared helper, which TransformToTitleLine
            // and TransformToNormalLine also call.
            NotifyMoveCommandsState();
        }

        /// <summary>
        /// Pourcentage d'avancement global à appliquer a toutes les lignes.
        /// </summary>
        [ObservableProperty]
        public partial decimal? GlobalAvancementPrct { get; set; }

        /// <summary>
        /// ViewModel des fichiers rattachés à la facture.
        /// </summary>
        [ObservableProperty]
        public partial FilesViewModel? FactureFilesVM { get; set; }

        #region Load

        /// <summary>
        /// Charge les fichiers rattachés à l'article.
        /// </summary>
        /// <param name="item">L'article cible.</param>
        /// <returns>Tâche asynchrone du chargement.</returns>
        [RelayCommand]
        private Task LoadArticleAttachmentsAsync(BFactureToEdit item)
        {
            return Task.CompletedTask;
        }



        #endregion

        #region Client

        /// <summary>
        /// Demande a sélectionner un client de la facture.
        /// </summary>
        /// <returns>Tâche asynchrone de la sélection du client.</returns>
        [RelayCommand(CanExecute = nameof(CanModify))]
        private async Task SelectClientAsync()
        {
            // The client selector is opened with no extra arguments, unlike the site selector,
            // which receives the current client.
            ClientToList? selectedClient = await PluginService.PluginSelectionManager.GetSelectedObjectAsync<ClientToList>(
                PluginSelectorCategoryEnum.Clients, MainOwner, null).ConfigureAwait(false);

            // A null result, or a client with no avatar, profile or profile id, leaves the invoice
            // untouched.
            if (selectedClient?.Avatar?.Profil?.Id != null)
            {
                // The invoice stores a DeepClone of the avatar profile rather than the
                // ClientToList itself, and the display name comes from that same profile.
                ItemToEdit.SelectedClient = selectedClient.Avatar.Profil.DeepClone();
                SelectedClientName = selectedClient.Avatar.Profil.DisplayName;

                // Restaurer site
                if (ItemToEdit.SelectedSite != null)
                {
                    // A site already on the invoice is reloaded in the background with isSilent
                    // set, unlike the awaited reloads in the refresh commands. The current time is
                    // passed as the second argument.
                    _ = Task.Run(() => ExecuteServiceCallAsync(
                        (ct) => DocumentsService.FactureService.ReadSiteByIdAsync(ItemToEdit.SelectedSite.Id, DateTime.Now),
                        onSuccess: (site) =>
                        {
                            ItemToEdit.SelectedSite = site;
                            SelectedSiteName = site.FullName ?? site.Label;
                        },
                        isSilent: true));
                }
                else
                {
                    // With no site on the invoice, the displayed site name is cleared so it cannot
                    // show a name left from an earlier client.
                    SelectedSiteName = null;
                }

                // Réinitialiser contacts
                ItemSelectedContacts = new SimpleObservableCollection<TierContactToList>();
                // The chosen contacts are emptied and the selectable list is rebuilt from
                // SelectedClient's contacts, or from an empty list when there are none.
                // SelectContactCommand is then re-checked because both of its source collections
                // were replaced.
                ItemSelectableContacts = new ObservableCollection<TierContactToList>(
                    SelectedClient?.Contacts ?? new List<TierContactToList>());
                ItemToEdit.SelectContactCommand.NotifyCanExecuteChanged();

                // The address comes from the client avatar's DefaultRapprochementSociete.
                // TrimProperties runs last so it sees every value set above.
                SelectAdresseForSociete(selectedClient.Avatar.DefaultRapprochementSociete);
                ItemToEdit.TrimProperties();
            }
        }

        /// <summary>
        /// Demande a créer un nouveau client.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanModify))]
        private void CreateClient()
        {
            // Nothing is created here. The command only sends a ShowMenuMessage tagged NewClient.
            Messenger.Default.Send(new ShowMenuMessage(MenuActionTag.NewClient));
        }

        /// <summary>
        /// Demande a éditer le client.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanEditClient))]
        private void EditClient()
        {
            // The null check repeats CanEditClient because Execute can still be called directly.
            // The client id travels with the OpenClientDocument message.
            if (SelectedClient == null) { return; }
            Messenger.Default.Send(new ShowMenuMessage(MenuActionTag.OpenClientDocument, SelectedClient.Id));
        }

        /// <summary>
        /// Demande a rafraichir le client.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanRefreshClient))]
        private async Task RefreshClientAsync()
        {
            if (ItemToEdit.SelectedClient == null) { return; }

            // The boolean returned by ExecuteServiceCallAsync stops the method when the client
            // reload fails. The site is therefore reloaded only after a successful client reload.
            if (!await ExecuteServiceCallAsync(
                (ct) => CRMService.TierService.ReadByIdAsync(ItemToEdit.SelectedClient.Id, DateTime.Now),
                onSuccess: (profil) =>
                {
                    ItemToEdit.SelectedClient = profil;
                    SelectedClientName = profil.DisplayName;
                }).ConfigureAwait(false)) { return; }

            if (ItemToEdit.SelectedSite != null)
            {
                // Unlike the background reload in SelectClientAsync, this call is awaited and not
                // marked silent.
                await ExecuteServiceCallAsync(
                    (ct) => DocumentsService.FactureService.ReadSiteByIdAsync(ItemToEdit.SelectedSite.Id, DateTime.Now),
                    onSuccess: (site) =>
                    {
                        ItemToEdit.SelectedSite = site;
                        SelectedSiteName = site.FullName ?? site.Label;
                    });
            }
        }

        /// <summary>
        /// Vérifie si le client peut être édité.
        /// </summary>
        private bool CanEditClient()
        {
            // Reads SelectedClient, whereas CanRefreshClient reads ItemToEdit.SelectedClient; the
            // two are separate members.
            return IsEditable && SelectedClient != null;
        }

        /// <summary>
        /// Vérifie si le client peut être rafraichi.
        /// </summary>
        private bool CanRefreshClient()
        {
            // Refresh needs only a client on the invoice itself, whatever SelectedClient holds.
            return IsEditable && ItemToEdit.SelectedClient != null;
        }

        #endregion

        #region Site

        /// <summary>
        /// Demande a sélectionner un site.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanModify))]
        private async Task SelectSiteAsync()
        {
            // When the invoice has a client, it is passed as the only selector argument; otherwise
            // null is passed.
            SiteToList? selectedSite = await PluginService.PluginSelectionManager.GetSelectedObjectAsync<SiteToList>(
                PluginSelectorCategoryEnum.Sites,
                MainOwner,
                ItemToEdit.SelectedClient == null ? null : new object[] { ItemToEdit.SelectedClient })
                .ConfigureAwait(false);

            // Anything ArgumentHelper does not accept as a valid reference, such as a cancelled
            // selection, leaves the invoice unchanged.
            if (ArgumentHelper.IsValidReference(selectedSite))
            {
                // The displayed name uses FullName and falls back to Label only when FullName is
                // null, not when it is empty.
                ItemToEdit.SelectedSite = selectedSite.DeepClone();
                SelectedSiteName = selectedSite.FullName ?? selectedSite.Label;

                // Uses the synchronous address selection, while the autocomplete hook uses the
                // async variant with explicit flags.
                SelectAdresseForSite(selectedSite);

                // The site's contact fills the role contact only when none is set, so a contact
                // already chosen on the invoice is kept.
                if (ItemToEdit.SelectedRoleTierContact == null)
                {
                    ItemToEdit.SelectedRoleTierContact = ItemToEdit.SelectedSite.SelectedContact;
                }

                // Same contact reset as for a client, but the selectable contacts now come from
                // SelectedSite instead of SelectedClient.
                ItemSelectedContacts = new SimpleObservableCollection<TierContactToList>();
                ItemSelectableContacts = new ObservableCollection<TierContactToList>(
                    SelectedSite?.Contacts ?? new List<TierContactToList>());
                ItemToEdit.SelectContactCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Demande a créer un nouveau site.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanModify))]
        private void CreateSite()
        {
            // Only sends a ShowMenuMessage tagged NewSite; no site is created or attached here.
            Messenger.Default.Send(new ShowMenuMessage(MenuActionTag.NewSite));
        }

        /// <summary>
        /// Demande a éditer le site.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanEditSite))]
        private void EditSite()
        {
            if (SelectedSite == null) { return; }
            // The site id travels with the OpenSiteDocument message.
            Messenger.Default.Send(new ShowMenuMessage(MenuActionTag.OpenSiteDocument, SelectedSite.Id));
        }

        /// <summary>
        /// Demande a rafraichir le site.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanRefreshSite))]
        private async Task RefreshSiteAsync()
        {
            if (ItemToEdit.SelectedSite == null) { return; }

            // Awaited and not silent, so the user sees the outcome. On success both the invoice's
            // site and the displayed name are replaced, again with FullName first and Label as
            // fallback.
            await ExecuteServiceCallAsync(
                (ct) => DocumentsService.FactureService.ReadSiteByIdAsync(ItemToEdit.SelectedSite.Id, DateTime.Now),
                onSuccess: (site) =>
                {
                    ItemToEdit.SelectedSite = site;
                    SelectedSiteName = site.FullName ?? site.Label;
                });
        }

        /// <summary>
        /// Vérifie si le site peut être édité.
        /// </summary>
        private bool CanEditSite()
        {
            return IsEditable && SelectedSite != null;
        }

        /// <summary>
        /// Vérifie si le site peut être rafraichi.
        /// </summary>
        private bool CanRefreshSite()
        {
            // Depends on the site stored on the invoice; CanEditSite reads SelectedSite instead.
            return IsEditable && ItemToEdit.SelectedSite != null;
        }

        #endregion

        #region Impression / Génération

        /// <summary>
        /// Demande a afficher l'aperçu d'impression de la facture.
        /// </summary>
        [RelayCommand]
        private async Task PrintPreviewAsync()
        {
            // A null list from the line prompt stops the command. Only non-null lists reach the
            // service.
            List<BFactureLigneToEdit>? lignesToInclude = PromptLignesToInclude();
            if (lignesToInclude == null) { return; }

            // The preview is rendered by the service as HTML for the invoice id and the chosen
            // lines, then displayed. No file is written.
            await ExecuteServiceCallAsync(
                (ct) => DocumentsService.FactureService.GetHtmlFactureAsync(ItemToEdit.Id, lignesToInclude, ct),
                onSuccess: (html) => ShowRenderedImpression(html));
        }

        /// <summary>
        /// Demande a générer la facture.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanGenerate))]
        private async Task GenerateOnlyAsync()
        {
            List<BFactureLigneToEdit>? lignesToInclude = PromptLignesToInclude();
            if (lignesToInclude == null) { return; }

            // IsLoading is reset in finally, so an exception while generating, decoding or writing
            // does not leave the screen busy. The line prompt runs before this point, so it is not
            // covered by the loading state.
            IsLoading = true;
            try
            {
                var result = await GenerateFactureAsync(ItemToEdit.Id, lignesToInclude);
                // Two checks must both pass: a DTO must come back, and ItemToEdit.IsGenerated must
                // be true afterwards. GenerateFactureAsync itself does not set that flag.
                if (result == null || !ItemToEdit.IsGenerated) { return; }

                // The PDF arrives as Base64, and FromBase64String throws on malformed text. The
                // file goes to the user's temp folder under the returned file name, and
                // WriteAllBytesAsync replaces any file already there with that name.
                byte[] bytes = Convert.FromBase64String(result.FileBase64);
                string path = Path.Combine(Path.GetTempPath(), result.FileName);
                await File.WriteAllBytesAsync(path, bytes);
                MessageService.ShowOk($"Facture générée avec succès.\nFichier : {path}");
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Demande a générer la facture et l'ouvrir dans l'email par défaut.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanGenerate))]
        private async Task GenerateAndEmailAsync()
        {
            List<BFactureLigneToEdit>? lignesToInclude = PromptLignesToInclude();
            if (lignesToInclude == null) { return; }

            IsLoading = true;
            try
            {
                var result = await GenerateFactureAsync(ItemToEdit.Id, lignesToInclude);
                if (result == null || !ItemToEdit.IsGenerated) { return; }

                byte[] bytes = Convert.FromBase64String(result.FileBase64);
                string path = Path.Combine(Path.GetTempPath(), result.FileName);
                await File.WriteAllBytesAsync(path, bytes);

                // The recipient is the avatar's email. It falls back to the client's own Email
                // when the avatar address is null, empty or whitespace.
                string? dest = ItemToEdit.SelectedClient?.Avatar?.Email;
                if (string.IsNullOrWhiteSpace(dest)) { dest = ItemToEdit.SelectedClient?.Email; }

                // Charger le template email pour pré-remplir l'éditeur
                var emailService = new EmailService();
                // The template load starts here but is not awaited, so the dialog can open without
                // waiting for it.
                var emailTask = emailService.PlaceholdersConfigurationAsync(
                    Fenvanex.Framework.Net.Core.Enumerator.PlaceholderEnumerator.Placeholders_Facture, new List<string>());

                // The temp PDF is both the offered and the preselected attachment. The subject is
                // "Facture " plus the file name with every ".pdf" removed, so "F-0042.pdf" gives
                // "Facture F-0042".
                var vm = new DocumentWithLocalFilesToSendEmailViewModel
                {
                    DestinataireEmail = dest,
                    DestinataireEmailCc = string.Empty,
                    PiecesJointesPossibles = path,
                    PiecesJointesSelectionnees = path,
                    ObjetEmail = "Facture " + result.FileName.Replace(".pdf", ""),
                };

                // The continuation is scheduled on the synchronization context current at this
                // point. It attaches a BodyBuilder only when the dialog has none yet and a
                // template came back. t.Result rethrows a failed load, and the empty catch
                // discards that error so the dialog still works without a prefilled body.
                _ = emailTask.ContinueWith(t =>
                {
                    try
                    {
                        var placeholderEntity = t.Result;
                        if (vm.BodyBuilder == null && placeholderEntity != null)
                        {
                            vm.BodyBuilder = new BodyBuilderViewModel(placeholderEntity);
                            _ = vm.BodyBuilder.LoadAsync(placeholderEntity);
                            vm.BodyBuilder.OnPreview(placeholderEntity);
                        }
                    }
                    catch { /* best effort */ }
                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());

                // The dialog opens right after the continuation is scheduled, so the body may be
                // filled in after the dialog is already visible. MainOwner is asserted non-null.
                EmailDialogService.ShowDialog(vm, MainOwner!);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Demande a générer la facture et l'ouvrir avec l'application associée.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanGenerate))]
        private async Task GenerateAndOpenAsync()
        {
            List<BFactureLigneToEdit>? lignesToInclude = PromptLignesToInclude();
            if (lignesToInclude == null) { return; }

            IsLoading = true;
            try
            {
                var result = await GenerateFactureAsync(ItemToEdit.Id, lignesToInclude);
                if (result == null || !ItemToEdit.IsGenerated) { return; }

                byte[] bytes = Convert.FromBase64String(result.FileBase64);
                string path = Path.Combine(Path.GetTempPath(), result.FileName);
                await File.WriteAllBytesAsync(path, bytes);

                // UseShellExecute hands the PDF to whatever application the system associates with
                // its extension. The confirmation message is shown only after that call returns.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = path,
                    UseShellExecute = true
                });

                MessageService.ShowOk($"Facture générée et ouverte :\n{path}");
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Appel API pour la génération de la facture.
        /// </summary>
        private async Task<FactureGenerateResultDto?> GenerateFactureAsync(long factureId, List<BFactureLigneToEdit> lignesToInclude)
        {
            // ExecuteServiceCallAsync delivers its result through onSuccess, so the DTO is
            // captured into this local. When the call fails or onSuccess never runs, the method
            // returns null, and every caller treats null as "stop".
            FactureGenerateResultDto? generated = null;
            await ExecuteServiceCallAsync(
                (ct) => DocumentsService.FactureService.GenerateFacturePdfAsync(factureId, lignesToInclude, ct),
                onSuccess: (dto) => generated = dto);
            return generated;
        }

        /// <summary>
        /// Vérifie si la facture peut être générée.
        /// </summary>
        private bool CanGenerate()
        {
            // Generation needs a saved invoice (Id > 0) and at least one validated line. The three
            // generate commands are also re-checked whenever IsReadOnly changes.
            return IsEditable
                && ItemToEdit.Id > 0
                && ValidatedLignesForDocument.Count > 0;
        }

        #endregion

        #region Email

        /// <summary>
        /// Ouvre l'écran d'envoi d'email avec la pièce jointe prérenseignée.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanPrepareMail))]
        private async Task PrepareMailAsync()
        {
            // Unlike the generate commands, this one checks the id itself and sets IsLoading
            // before the line prompt, so the loading state also covers the prompt. A cancelled
            // prompt still resets it through finally.
            if (ItemToEdit == null || ItemToEdit.Id <= 0) { return; }

            IsLoading = true;
            try
            {
                List<BFactureLigneToEdit>? lignesToInclude = PromptLignesToInclude();
                if (lignesToInclude == null) { return; }

                // 1) Générer le PDF avec les lignes choisies
                var result = await GenerateFactureAsync(ItemToEdit.Id, lignesToInclude);
                if (result == null || !ItemToEdit.IsGenerated) { return; }

                // Same decode-and-write step as the generate commands, followed by the same email
                // preparation.
                byte[] pdfBytes = Convert.FromBase64String(result.FileBase64);
                string pdfPath = Path.Combine(Path.GetTempPath(), result.FileName);
                await File.WriteAllBytesAsync(pdfPath, pdfBytes);

                // 2) Charger le template email pour pré-remplir l'éditeur
                var emailService = new EmailService();
                var emailTask = emailService.PlaceholdersConfigurationAsync(
                    Fenvanex.Framework.Net.Core.Enumerator.PlaceholderEnumerator.Placeholders_Facture, new List<string>());

                // 3) Pré-remplir la popup
                string? dest = ItemToEdit.SelectedClient?.Avatar?.Email;
                if (string.IsNullOrWhiteSpace(dest)) { dest = ItemToEdit.SelectedClient?.Email; }

                var vm = new DocumentWithLocalFilesToSendEmailViewModel
                {
                    DestinataireEmail = dest,
                    DestinataireEmailCc = string.Empty,
                    PiecesJointesPossibles = pdfPath,
                    PiecesJointesSelectionnees = pdfPath,
                    ObjetEmail = "Facture " + result.FileName.Replace(".pdf", ""),
                };

                // Attacher le BodyBuilder dès que l'EMailEntity est disponible sur le UI thread
                _ = emailTask.ContinueWith(t =>
                {
                    try
                    {
                        // Same best-effort attachment as in GenerateAndEmailAsync. A failed or
                        // empty template load leaves the dialog without a BodyBuilder.
                        var placeholderEntity = t.Result;
                        if (vm.BodyBuilder == null && placeholderEntity != null)
                        {
                            vm.BodyBuilder = new BodyBuilderViewModel(placeholderEntity);
                            _ = vm.BodyBuilder.LoadAsync(placeholderEntity);
                            vm.BodyBuilder.OnPreview(placeholderEntity);
                        }
                    }
                    catch { /* best effort */ }
                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());

                // The dialog opens while the template may still be loading.
                EmailDialogService.ShowDialog(vm, MainOwner!);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Vérifie si l'email peut être préparé.
        /// </summary>
        private bool CanPrepareMail()
        {
            // Same conditions as CanGenerate.
            return IsEditable
                && ItemToEdit.Id > 0
                && ValidatedLignesForDocument.Count > 0;
        }

        #endregion

        #region Avancement / Info lignes

        /// <summary>
        /// Applique le pourcentage d'avancement global a toutes les lignes.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanApplyGlobalAvancement))]
        private void ApplyGlobalAvancement()
        {
            // No value means nothing to apply. The value is clamped to 0–100 first, so 120 becomes
            // 100 and -5 becomes 0.
            if (GlobalAvancementPrct == null) { return; }

            decimal value = GlobalAvancementPrct.Value;
            if (value < 0) { value = 0; }
            if (value > 100) { value = 100; }

            // Every line in LignesFacture receives the same value, title lines included, since the
            // loop does not filter by TypeLigne.
            foreach (var ligne in ItemToEdit.LignesFacture)
            {
                ligne.AvancementPrct = value;
            }
        }

        /// <summary>
        /// Indique si l'avancement global peut être appliqué.
        /// </summary>
        private bool CanApplyGlobalAvancement => IsEditable
            && GlobalAvancementPrct != null
            && ItemToEdit.LignesFacture?.Count > 0;

        /// <summary>
        /// Demande a ajouter un article à la facture.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanAddLigne))]
        private async Task AddLigneAsync()
        {
            // Appends the picked article as a new ARTICLE line. A null result adds nothing.
            var selectedArticle = await PluginService.PluginSelectionManager.GetSelectedObjectAsync<ArticleToList>(
                PluginSelectorCategoryEnum.Articles, MainOwner, null).ConfigureAwait(false);

            if (selectedArticle == null) { return; }

            // Where the line lands is decided by AddLigne on the item, and this command does not
            // select it, unlike AddTitleLine.
            ItemToEdit.AddLigne(new BFactureLigneToEdit
            {
                TypeLigne = (byte?)EDocumentLigneType.ARTICLE,
                SelectedArticle = selectedArticle.DeepClone()
            });
        }

        /// <summary>
        /// Indique si une ligne peut être ajoutée.
        /// </summary>
        private bool CanAddLigne()
        {
            return IsEditable;
        }

        /// <summary>
        /// Demande a supprimer la ligne sélectionnée.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanDeleteLigne))]
        private void DeleteLigne()
        {
            if (SelectedLigne == null) { return; }
            // The selection is cleared after removal, so OnSelectedLigneChanged re-checks every
            // command that depends on SelectedLigne.
            ItemToEdit.RemoveLigne(SelectedLigne);
            SelectedLigne = null;
        }

        /// <summary>
        /// Indique si la ligne peut être supprimée.
        /// </summary>
        private bool CanDeleteLigne()
        {
            return IsEditable && SelectedLigne != null;
        }

        /// <summary>
        /// Ajoute une ligne de type titre en fin de facture (niveau étendu).
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanAddLigne))]
        private void AddTitleLine()
        {
            // New titles start at Niveau 2, the same level TransformToTitleLine assigns.
            var title = new BFactureLigneToEdit
            {
                TypeLigne = (byte?)EDocumentLigneType.TITRE,
                Niveau = 2,
                Designation = "Nouveau titre"
            };
            ItemToEdit.AddLigne(title);
            // The new line is found by reference instead of being assumed last, so the selection
            // lands on it wherever AddLigne placed it. If it is not found, the selection becomes
            // null.
            SelectedLigne = ItemToEdit.LignesFacture?.FirstOrDefault(l => ReferenceEquals(l, title));
        }

        /// <summary>
        /// Transforme la ligne sélectionnée en titre.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanTransformToTitleLine))]
        private void TransformToTitleLine()
        {
            if (SelectedLigne == null) { return; }

            // Conversion sets Niveau 2 and clears the article and the VAT rate. Other fields, such
            // as Designation, keep their values.
            SelectedLigne.TypeLigne = (byte?)EDocumentLigneType.TITRE;
            SelectedLigne.Niveau = 2;
            SelectedLigne.SelectedArticle = null;
            SelectedLigne.SelectedTva = null;

            // The line changed in place, so ItemToEdit is raised again for bindings over the whole
            // invoice, and the move commands are refreshed.
            OnPropertyChanged(nameof(ItemToEdit));
            NotifyMoveCommandsState();
        }

        /// <summary>
        /// Indique si la ligne sélectionnée peut être transformée en titre.
        /// </summary>
        private bool CanTransformToTitleLine()
        {
            // Any line that is not already a title qualifies, including a line with a null
            // TypeLigne.
            return IsEditable
                && SelectedLigne != null
                && SelectedLigne.TypeLigne != (byte?)EDocumentLigneType.TITRE;
        }

        /// <summary>
        /// Visibilité de la commande TransformToTitleLineCommand
        /// </summary>
        public Visibility IsTransformToTitleLineVisible => CanTransformToTitleLine() ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Transforme la ligne sélectionnée en ligne normale (ligne article).
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanTransformToNormalLine))]
        private void TransformToNormalLine()
        {
            if (SelectedLigne == null) { return; }
            // Only titles can become normal lines. Niveau is cleared, but the article and VAT
            // removed when the line became a title are not restored.
            if (SelectedLigne.TypeLigne != (byte?)EDocumentLigneType.TITRE) { return; }

            SelectedLigne.TypeLigne = (byte?)EDocumentLigneType.ARTICLE;
            SelectedLigne.Niveau = null;
            
            OnPropertyChanged(nameof(ItemToEdit));
            NotifyMoveCommandsState();
        }

        /// <summary>
        /// Indique si la ligne sélectionnée peut être transformée en ligne normale.
        /// </summary>
        private bool CanTransformToNormalLine()
        {
            return IsEditable
                && SelectedLigne != null
                && SelectedLigne.TypeLigne == (byte?)EDocumentLigneType.TITRE;
        }

        /// <summary>
        /// Visibilité de la commande TransformToNormalLineCommand
        /// </summary>
        public Visibility IsTransformToNormalLineVisible => CanTransformToNormalLine() ? Visibility.Visible : Visibility.Collapsed;

        // ── Indentation ────────────────────────────────────────────────────────

        /// <summary>
        /// Augmente le niveau d'indentation de la ligne sélectionnée (max 3).
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanPromoteLine))]
        private void PromoteLine()
        {
            if (SelectedLigne == null) { return; }
            // A null Niveau counts as 0, and promotion stops at 3. A line at 2 becomes 3, and a
            // further promote does nothing.
            int current = SelectedLigne.Niveau ?? 0;
            if (current >= 3) { return; }

            SelectedLigne.Niveau = (byte)(current + 1);
            // The handler is attached again after each level change, by both PromoteLine and
            // DemoteLine.
            AttachNiveauChangedHandler(SelectedLigne);
            OnPropertyChanged(nameof(ItemToEdit));
            // The total is recalculated after the level change. Promote and demote are re-checked
            // directly because SelectedLigne still points to the same object, so
            // OnSelectedLigneChanged does not fire.
            RecalculerTotalFacture();
            PromoteLineCommand.NotifyCanExecuteChanged();
            DemoteLineCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Vérifie si la ligne sélectionnée peut être promue.
        /// </summary>
        private bool CanPromoteLine()
        {
            // Uses the same null-as-0 rule and the same ceiling of 3 as PromoteLine.
            return IsEditable && SelectedLigne != null && (SelectedLigne.Niveau ?? 0) < 3;
        }

        /// <summary>
        /// Diminue le niveau d'indentation de la ligne sélectionnée (min 0).
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanDemoteLine))]
        private void DemoteLine()
        {
            if (SelectedLigne == null) { return; }
            int current = SelectedLigne.Niveau ?? 0;
            // A null or 0 level cannot go lower.
            if (current <= 0) { return; }

            // Reaching 0 stores null instead, so a line at 1 ends with a null Niveau, the same
            // state as a line that never had a level.
            SelectedLigne.Niveau = (byte)(current - 1);
            if (SelectedLigne.Niveau == 0) { SelectedLigne.Niveau = null; }
            AttachNiveauChangedHandler(SelectedLigne);
            OnPropertyChanged(nameof(ItemToEdit));
            RecalculerTotalFacture();
            PromoteLineCommand.NotifyCanExecuteChanged();
            DemoteLineCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Vérifie si la ligne sélectionnée peut être rétrogradée.
        /// </summary>
        private bool CanDemoteLine()
        {
            // Any stored level above 0 allows demotion, and null counts as 0.
            return IsEditable && SelectedLigne != null && (SelectedLigne.Niveau ?? 0) > 0;
        }

        // ── Sous-total ─────────────────────────────────────────────────────────

        /// <summary>
        /// Active ou désactive l'affichage du sous-total sur une ligne de titre.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanToggleSubTotal))]
        private void ToggleSubTotal()
        {
            if (SelectedLigne == null) { return; }
            // Only title lines carry the sub-total flag, so other line types are ignored.
            if (SelectedLigne.TypeLigne != (byte?)EDocumentLigneType.TITRE) { return; }

            // AfficherSousTotal is flipped on the same object, so SelectedLigne and ItemToEdit are
            // raised by hand. The total is then recalculated to match the new setting.
            SelectedLigne.AfficherSousTotal = !SelectedLigne.AfficherSousTotal;
            OnPropertyChanged(nameof(SelectedLigne));
            OnPropertyChanged(nameof(ItemToEdit));
            RecalculerTotalFacture();
            ToggleSubTotalCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Vérifie si le sous-total peut être activé/désactivé.
        /// </summary>
        private bool CanToggleSubTotal()
        {
            return IsEditable
                && SelectedLigne != null
                && SelectedLigne.TypeLigne == (byte?)EDocumentLigneType.TITRE;
        }

        // ── Ordre des lignes ───────────────────────────────────────────────────

        /// <summary>
        /// Déplace la ligne sélectionnée d'un cran vers le haut.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanMoveLineUp))]
        private void MoveLineUp()
        {
            if (SelectedLigne == null) { return; }
            // IndexOf returns -1 when the line is no longer in the collection, so idx <= 0 covers
            // both a missing line and the first line.
            int idx = ItemToEdit.LignesFacture.IndexOf(SelectedLigne);
            if (idx <= 0) { return; }

            // Move keeps the same instances, and RefreshOrdreAffichage then updates the stored
            // display order. The line is reselected at its new index: a line moved from index 3 is
            // read back from index 2.
            ItemToEdit.LignesFacture.Move(idx, idx - 1);
            RefreshOrdreAffichage();
            OnPropertyChanged(nameof(ItemToEdit));
            SelectedLigne = ItemToEdit.LignesFacture[idx - 1];
        }

        /// <summary>
        /// Vérifie si la ligne sélectionnée peut monter.
        /// </summary>
        private bool CanMoveLineUp()
        {
            // A line missing from the collection gives -1, which also fails the > 0 test.
            return IsEditable
                && SelectedLigne != null
                && ItemToEdit.LignesFacture.IndexOf(SelectedLigne) > 0;
        }

        /// <summary>
        /// Déplace la ligne sélectionnée d'un cran vers le bas.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanMoveLineDown))]
        private void MoveLineDown()
        {
            if (SelectedLigne == null) { return; }
            int idx = ItemToEdit.LignesFacture.IndexOf(SelectedLigne);
            // A missing line (-1) or the last line cannot move down. With five lines the last
            // index is 4, so only indexes 0–3 move.
            if (idx < 0 || idx >= ItemToEdit.LignesFacture.Count - 1) { return; }

            ItemToEdit.LignesFacture.Move(idx, idx + 1);
            RefreshOrdreAffichage();
            OnPropertyChanged(nameof(ItemToEdit));
            SelectedLigne = ItemToEdit.LignesFacture[idx + 1];
        }

        /// <summary>
        /// Vérifie si la ligne sélectionnée peut descendre.
        /// </summary>
        private bool CanMoveLineDown()
        {
            // Compares the line's index with the last index, Count - 1.
            return IsEditable
                && SelectedLigne != null
                && ItemToEdit.LignesFacture.IndexOf(SelectedLigne) < ItemToEdit.LignesFacture.Count - 1;
        }

        /// <summary>
        /// Déplace la ligne sélectionnée tout en haut.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanMoveLineUp))]
        private void MoveLineToTop()
        {
            // Uses CanMoveLineUp as its CanExecute, because the line can reach the top exactly
            // when it can move up one step.
            if (SelectedLigne == null) { return; }
            int idx = ItemToEdit.LignesFacture.IndexOf(SelectedLigne);
            if (idx <= 0) { return; }

            // Moving to index 0 shifts every line that was above it down by one, and
            // RefreshOrdreAffichage renumbers them all.
            ItemToEdit.LignesFacture.Move(idx, 0);
            RefreshOrdreAffichage();
            OnPropertyChanged(nameof(ItemToEdit));
            SelectedLigne = ItemToEdit.LignesFacture[0];
        }

        /// <summary>
        /// Déplace la ligne sélectionnée tout en bas.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanMoveLineDown))]
        private void MoveLineToBottom()
        {
            // Uses CanMoveLineDown for the same reason as MoveLineToTop uses CanMoveLineUp.
            if (SelectedLigne == null) { return; }
            int idx = ItemToEdit.LignesFacture.IndexOf(SelectedLigne);
            int last = ItemToEdit.LignesFacture.Count - 1;
            if (idx < 0 || idx >= last) { return; }

            // last is computed before the move and stays valid after it, because Move does not
            // change Count.
            ItemToEdit.LignesFacture.Move(idx, last);
            RefreshOrdreAffichage();
            OnPropertyChanged(nameof(ItemToEdit));
            SelectedLigne = ItemToEdit.LignesFacture[last];
        }

        #endregion

        #region Sélection rapide d'article

        /// <summary>
        /// Demande a sélectionner un article depuis une ligne de la facture via autocomplétion.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanSelectArticle))]
        private async Task SelectArticleAsync(BFactureLigneToEdit? ligne)
        {
            // With a line argument, the picked article replaces the one on that line. With null, a
            // new ARTICLE line is appended, as in AddLigneAsync.
            ArticleToList? selectedArticle = await PluginService.PluginSelectionManager.GetSelectedObjectAsync<ArticleToList>(
                PluginSelectorCategoryEnum.Articles, MainOwner, null).ConfigureAwait(false);

            // A null result leaves both the line and the collection unchanged.
            if (selectedArticle == null) { return; }

            if (ligne == null)
            {
                ItemToEdit.AddLigne(new BFactureLigneToEdit
                {
                    TypeLigne = (byte?)EDocumentLigneType.ARTICLE,
                    SelectedArticle = selectedArticle.DeepClone()
                });
            }
            else
            {
                ligne.SelectedArticle = selectedArticle.DeepClone();
            }
        }

        /// <summary>
        /// Vérifie si l'article peut être sélectionné.
        /// </summary>
        private bool CanSelectArticle(BFactureLigneToEdit? ligne)
        {
            return IsEditable;
        }

        #endregion

        #region Interventions

        /// <summary>
        /// Demande a afficher les interventions du site sélectionné.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanShowIntervention))]
        private void ShowIntervention()
        {
            // The site id is sent under the key "SiteProviderId" in a dictionary payload, not as a
            // bare id as in EditSite.
            if (SelectedSite == null) { return; }
            Messenger.Default.Send(new ShowMenuMessage(
                MenuActionTag.ListInterventions,
                new Dictionary<string, object> { { "SiteProviderId", SelectedSite.Id } }));
        }

        /// <summary>
        /// Vérifie si les interventions du site sont accessibles.
        /// </summary>
        private bool CanShowIntervention()
        {
            return IsEditable && SelectedSite != null;
        }

        /// <summary>
        /// Demande a afficher les devis du site sélectionné.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanShowDevis))]
        private void ShowDevis()
        {
            if (SelectedSite == null) { return; }
            // Same payload shape as ShowIntervention, but sent with the ListDevis tag.
            Messenger.Default.Send(new ShowMenuMessage(
                MenuActionTag.ListDevis,
                new Dictionary<string, object> { { "SiteProviderId", SelectedSite.Id } }));
        }

        /// <summary>
        /// Vérifie si les devis du site sont accessibles.
        /// </summary>
        private bool CanShowDevis()
        {
            // Same conditions as CanShowIntervention: the form must be editable and a site must be
            // selected.
            return IsEditable && SelectedSite != null;
        }

        #endregion
    }
}
