/*
 * Drives the article edit form. Initialization loads the current company's active VAT rates and
 * article families, then loads the article itself, either as is or as a copy with its ids cleared.
 * The family commands open a separate family window or call the delete service, then reload the
 * families and broadcast an EntityChangedMessage. Product account lines keep at most one IsDefault
 * flag through change handlers attached at load. Saving rejects lines that share a VAT rate, then
 * stores the returned id and leaves duplicate mode, so SetDuplicateMode must run before loading
 * for the ids to be cleared.
 */
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GongSolutions.Wpf.DragDrop;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    partial class ArticleEditViewModel
        : ERPFormViewModelBase<BArticleToEdit>

    {
        /// <summary>
        /// Filled by LoadFamiliesAsync; a failed search leaves the previous list in place.
        /// </summary>
        [ObservableProperty]
        private IEnumerable<DRADETO.ERP.Shared.Model.ArticleFamilyToList> _families;

        /// <summary>
        /// Active VAT rates of the current company; becomes null when the search succeeds but
        /// carries no data.
        /// </summary>
        [ObservableProperty]
        private IEnumerable<VatToList> _vatRates;

        /// <summary>
        /// File panel for the article; its link type and id are set during load and updated after a
        /// save that returns an id.
        /// </summary>
        [ObservableProperty]
        private FilesViewModel articleFilesVM;

        /// <summary>
        /// Shared by Title, Subtitle, loading and saving; set by SetDuplicateMode and cleared only
        /// by a save that returns an id.
        /// </summary>
        private bool _isDuplicate = false;

        /// <summary>
        /// Duplicate mode is checked first, so a copy whose Id was cleared still shows the
        /// duplicate title rather than the new-article one.
        /// </summary>
        public override string Title
        {
            get
            {
                if (_isDuplicate) return $"Dupliquer l'article : {ItemToEdit?.Caption}";

                if (ItemToEdit is null || !ItemToEdit.Id.HasValue)
                    return "Nouvel article";

                return $"Article : {ItemToEdit?.Caption}";
            }
        }

        public override string IconKey => "Pencil";
        /// <summary>
        /// Follows the same three cases and the same order as Title.
        /// </summary>
        public override string Subtitle
        {
            get
            {
                if (_isDuplicate) return $"Dupliquer l'article {ItemToEdit?.Caption}";

                if (ItemToEdit is null || !ItemToEdit.Id.HasValue)
                    return "Renseigner le nouvel article";


                return $"Modifier l'article {ItemToEdit?.Caption}";
            }
        }

        /// <summary>
        /// Only flags the mode and refreshes the titles; the ids are cleared later, when
        /// LoadEntityCoreAsync runs.
        /// </summary>
        public void SetDuplicateMode()
        {
            _isDuplicate = true;

            // Rafraîchir le Title / Subtitle
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(Subtitle));
        }

        public ArticleEditViewModel(
            IAppLogger appLogger,
            IDesktopUIService uiService,
            IERPService service,
            ERPAccountStore accountStore,
            FilesViewModel articleFilesViewModel,

            BArticleToEdit instance)
            : base(appLogger, uiService, service, accountStore, instance)
        {
            ArticleFilesVM = articleFilesViewModel;

        }

        /// <summary>
        /// Runs in sequence, so the VAT and family lists are filled before ItemToEdit is replaced
        /// by the loaded article.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadVatRatesAsync();
            await LoadFamiliesAsync();
            await LoadEntityAsync();
        }
        private async Task LoadVatRatesAsync()
        {
            // The company comes from CurrentCompanyId here, while the family search uses
            // CurrentCompany?.Id.
            var request = new VatSearchRequest { CompanyId =  _accountStore.CurrentCompanyId, IsActive = true };
            var result = await _service.Vat_SearchAsync(request);
            if (result.IsSuccess)
            {
                VatRates = result.Data?.Items;
            }
        }
        private async Task LoadFamiliesAsync()
        {
            var result = await _service.ArticleFamily_SearchAsync(_accountStore.CurrentCompany?.Id);
            if (result.IsSuccess)
            {
                Families = result.Data;
            }
        }

        /// <summary>
        /// Builds a family edit view model through the service provider, passing the prefilled
        /// entry as an extra constructor argument, and opens it in a window with a callback.
        /// </summary>
        [RelayCommand]
        private void AddFamily()
        {
            var newEntry = new BArticleFamilyToEdit 
            { 
                CompanyId = _accountStore.CurrentCompany?.Id
            };

            var vm = ActivatorUtilities.CreateInstance<ArticleFamilleEditViewModel>(
                        App.CurrentApp.Services,
                        new object[] {
                            newEntry
                        });

            this.UI.OpenWindow<ArticleFamilleEditView, object>
            (
                vm,
                null,
                false,
                async void () =>
                {
                    // ✅ IMPORTANT : Sélectionner le nouveau truc
                    if (ItemToEdit != null && vm.ItemToEdit != null && vm.ItemToEdit.Id.HasValue)
                    {
                        // S'il n'y a pas déjà une famille spéciale sélectionnée, on prend celle qu'on vient de créer
                        if (!ItemToEdit.ArticleFamilyId.HasValue)
                        {
                            ItemToEdit.ArticleFamilyId = vm.ItemToEdit.Id;
                        }
                    }

                    // Reloading brings the new family into the list, and the message tells other
                    // subscribers that families changed.
                    await LoadFamiliesAsync();
                    (WeakReferenceMessenger.Default).Send(new EntityChangedMessage<BArticleFamilyToEdit>());
                }
            );
        }

        /// <summary>
        /// The family form receives a stub that carries only the selected family's Id.
        /// </summary>
        [RelayCommand]
        private void EditFamily()
        {
            if (ItemToEdit?.ArticleFamilyId == null)
            {
                NotifyWarning("Veuillez d'abord sélectionner une famille à modifier.");
                return;
            }

            var modeleToEdit = new BArticleFamilyToEdit { Id = ItemToEdit.ArticleFamilyId.Value };

            var vm = ActivatorUtilities.CreateInstance<ArticleFamilleEditViewModel>(
                        App.CurrentApp.Services,
                        new object[] {
                            modeleToEdit
                        });

            this.UI.OpenWindow<ArticleFamilleEditView, object>
            (
                vm,
                null,
                false,
                async void () =>
                {
                    await LoadFamiliesAsync();
                    (WeakReferenceMessenger.Default).Send(new EntityChangedMessage<BArticleFamilyToEdit>());
                }
            );
        }

        /// <summary>
        /// The selected family is looked up in the loaded list to get its caption. If it is missing
        /// there, nothing happens and no message is shown.
        /// </summary>
        [RelayCommand]
        private async Task DeleteFamilyAsync()
        {
            if (ItemToEdit?.ArticleFamilyId == null)
            {
                NotifyWarning("Veuillez d'abord sélectionner une famille à supprimer.");
                return;
            }

            var selectedItem = Families?.FirstOrDefault(f => f.Id == ItemToEdit.ArticleFamilyId);

            if (selectedItem != null)
            {
                var confirm = await this.UI.ConfirmAsync<ValidationDialogView>(
                $"Supprimer la famille '{selectedItem.Caption}' ?",
                vm =>
                {
                    vm.IconValidationKey = "DeleteAlertOutline";
                    vm.LabelForValidation = "Supprimer !";
                }
                );
                if (confirm)
                {
                    var result = await _service.ArticleFamily_DeleteAsync(selectedItem.Id);

                    // A failed or null result shows nothing here. Any success other than Deleted
                    // is reported as the family being in use.
                    if (result?.IsSuccess == true)
                    {
                        if (result.Data == DeleteResult.Deleted)
                        {

                            NotifySuccess("Famille supprimée.");
                            // The selection is cleared before the reload so the article no longer
                            // points at the removed family.
                            ItemToEdit.ArticleFamilyId = null;
                            await LoadFamiliesAsync();
                            (WeakReferenceMessenger.Default).Send(new EntityChangedMessage<BArticleFamilyToEdit>());
                        }
                        else
                        {
                            NotifyError("Impossible de supprimer cette famille : elle est utilisée par des articles.");
                        }
                    }
                }
            }
        }

        // --- Gestion Ventilation Comptable ---

        [RelayCommand]
        private void AddCompteProduit()
        {
            if (ItemToEdit == null) return;

            // Creates the collection when it is missing, so the first Add cannot fail on null.
            ItemToEdit.ComptesProduit ??= [];

            // Par défaut, si aucun n'est défaut, on en fait un défaut
            var hasDefault = ItemToEdit.ComptesProduit.Any(o => o.IsDefault == true);

            // The first line in an empty list becomes the default (hasDefault false gives
            // IsDefault true), and later lines start unchecked. The Add raises CollectionChanged,
            // which subscribes the new line to the default handling.
            ItemToEdit.ComptesProduit.Add(new BArticleCompteProduitToEdit { IsDefault = !hasDefault });
        }

        [RelayCommand]
        private void RemoveCompteProduit(BArticleCompteProduitToEdit item)
        {
            // A null command parameter is ignored.
            if (item == null) 
                return;

            if (ItemToEdit?.ComptesProduit != null)
            {
                ItemToEdit.ComptesProduit.Remove(item);
            }
        }

        /// <summary>
        /// Re-entrancy guard: while CompteProduit_PropertyChanged unchecks other lines, their own
        /// change events are ignored.
        /// </summary>
        private bool _isHandlingDefault;

        /// <summary>
        /// Caption appears in both titles, so editing it refreshes them.
        /// </summary>
        protected override void OnItemToEditPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnItemToEditPropertyChanged(e);

            if (e.PropertyName == nameof(ItemToEdit.Caption))
            {
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Subtitle));
            }
        }

        protected override async Task<BArticleToEdit?> LoadEntityCoreAsync()
        {
            // 1) On ouvre systématiquement le dossier des fichiers lié à cet article !!!
            ArticleFilesVM.FileLinkType = DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType.Article;
            // A copy gets no file link, so the source article's files are not shown as belonging
            // to it.
            ArticleFilesVM.FileLinkId = _isDuplicate == false ? this.ItemToEdit?.Id : null;

            // 2) On charge l'article
            BArticleToEdit? result = null;
            // The article is fetched only for a positive Id; a null, zero or negative Id goes
            // straight to the fallback below.
            if (this.ItemToEdit?.Id > 0)
            {
                var apiResult = await _service.Article_GetForEditAsync(this.ItemToEdit.Id.Value);

                // When HandleApiResult rejects the result, the method returns null and ItemToEdit
                // is left unchanged.
                if (apiResult is not null && !HandleApiResult(apiResult))
                    return null;

                if (apiResult?.Data is not null)
                {
                    result = apiResult.Data;

                    if (_isDuplicate)
                    {
                        result.Id = null;
                    }

                }

            }

            // Without fetched data, the current item is reused, or a blank article is created when
            // there is none.
            if (result == null)
                result = this.ItemToEdit ?? new BArticleToEdit();

            // 3) On nettoie les Id pour la duplication
            if (_isDuplicate)
            {
                // Cleared again here because the result may be the reused ItemToEdit rather than
                // fetched data.
                result.Id = null;

                // Parcours des enfants
                if (result.ComptesProduit != null)
                {
                    foreach (var compte in result.ComptesProduit)
                    {
                        compte.Id = null;
                        // The child lines lose their keys and their parent reference (ArticleId
                        // 0), so saving them creates new rows for the copy.
                        compte.ArticleId = 0;
                    }
                }
                ArticleFilesVM.FileLinkId = null;
            }

            // A non-null collection lets AttachCompteProduitEvents hook it and lets
            // AddCompteProduit append to it.
            if (result.ComptesProduit == null)
            {
                result.ComptesProduit = [];
            }

            // 4) On attache les évènements comme IsDefault unique etc...
            AttachCompteProduitEvents(result);

            // 5) setter le nv item
            this.ItemToEdit = result;

            // The titles depend on the Id and on the duplicate flag, which may have changed above.
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(Subtitle));
            

            return result;
        }

        /// <summary>
        /// Removing each handler before adding it keeps the subscriptions single when loading runs
        /// again on the same objects.
        /// </summary>
        private void AttachCompteProduitEvents(BArticleToEdit item)
        {
            if (item.ComptesProduit != null)
            {
                // Important : On se désabonne d'abord pour éviter les doublons si LoadEntityAsync est rappelé
                item.ComptesProduit.CollectionChanged -= ComptesProduit_CollectionChanged;
                item.ComptesProduit.CollectionChanged += ComptesProduit_CollectionChanged;

                foreach (var cp in item.ComptesProduit)
                {
                    cp.PropertyChanged -= CompteProduit_PropertyChanged;
                    cp.PropertyChanged += CompteProduit_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Added lines are subscribed and removed lines unsubscribed, so only lines in the list
        /// take part in the single-default rule.
        /// </summary>
        private void ComptesProduit_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (BArticleCompteProduitToEdit item in e.NewItems)
                {
                    item.PropertyChanged -= CompteProduit_PropertyChanged;
                    item.PropertyChanged += CompteProduit_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (BArticleCompteProduitToEdit item in e.OldItems)
                {
                    item.PropertyChanged -= CompteProduit_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Keeps a single default line. For example, with A as the default, checking B makes this
        /// handler set A to false. A's own change event then returns early because of the guard.
        /// </summary>
        private void CompteProduit_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(BArticleCompteProduitToEdit.IsDefault) || _isHandlingDefault)
                return;

            if (sender is BArticleCompteProduitToEdit changedItem)
            {
                // On ne fait rien si on est en train de décocher (suite à l'union click)
                // Ça évite la boucle infinie False -> True -> False...
                if (changedItem.IsDefault != true)
                    return;

                // The finally block resets the guard even if a setter throws, so later changes are
                // still handled.
                _isHandlingDefault = true;
                try
                {
                    if (ItemToEdit?.ComptesProduit != null)
                    {
                        foreach (var item in ItemToEdit.ComptesProduit)
                        {
                            if (item != changedItem && item.IsDefault == true)
                            {
                                // On décoche les autres.
                                item.IsDefault = false;
                            }
                        }
                    }
                }
                finally
                {
                    _isHandlingDefault = false;
                }
            }
        }

        protected override async Task<object?> SaveCoreAsync()
        {
            if (ItemToEdit is not null)
            {
                if (ItemToEdit.ComptesProduit is not null && ItemToEdit.ComptesProduit.Count > 0)
                {
                    // Lines are grouped by VatRateId, and any group of two or more blocks the
                    // save. For example, two lines with rate 5 give one group of count 2, so a
                    // warning is shown and null is returned without calling the service. Lines
                    // with a null rate also group together.
                    if (ItemToEdit.ComptesProduit
                        .GroupBy(x => x.VatRateId)
                        .Where(g => g.Count() > 1)
                        .Select(g => g.Key)
                        .ToList()
                        .Count > 0)
                    {
                        UI.Notify("Veuillez vérifier les ventilations : il ne doit pas y avoir plusieurs lignes avec le même taux de TVA !", NotificationLevel.Warning, MessageToken, false);
                        return null;
                    }

                }

                var apiResult = await _service.Article_EditAsync(ItemToEdit);
                // Success requires both HandleApiResult and an id in the data. A result without an
                // id falls through to return null.
                if (apiResult is not null && HandleApiResult(apiResult))
                {
                        if (apiResult.Data is not null && apiResult.Data.HasValue)
                        {
                            ItemToEdit.Id = apiResult.Data.Value;
                            // Once saved, the article is an ordinary existing record, so the
                            // titles switch to the edit wording.
                            _isDuplicate = false;

                            // Files are now linked to the saved article's id, which also covers a
                            // copy whose link was cleared at load.
                            ArticleFilesVM.FileLinkId = apiResult.Data.Value;

                            OnPropertyChanged(nameof(Title));
                            OnPropertyChanged(nameof(Subtitle));

                            return apiResult.Data.Value;
                        }
                        
                }
            }

            // Null is returned when there is no item, when the service fails, or when no id comes
            // back.
            return null;
        }
    }
}
