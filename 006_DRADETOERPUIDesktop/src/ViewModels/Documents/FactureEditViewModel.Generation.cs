using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    internal partial class FactureEditViewModel : ERPFormViewModelBase<BFactureToEdit>
    {
        // Autre version d'InitializeAsync : hors build, la version construite est dans FactureEditViewModel.cs
#if OTHER_VERSION
        /// <summary>
        /// Lookup lists are loaded before the document so its references can be matched, and the
        /// initial site, contract and date are captured only after loading, as the baseline for
        /// later change detection.
        /// </summary>
        protected override async System.Threading.Tasks.Task InitializeAsync()
        {
            InitializeProviders();

            await LoadProvidersAsync();

            await LoadEntityAsync();
            await LoadRibsAsync();

            _isInitialized = true;
            _initialSiteId = ItemToEdit?.SiteId;
            _initialContractId = ItemToEdit?.ContractId;
            _lastDateDocument = ItemToEdit?.DateDocument;
        }
#endif

        public async System.Threading.Tasks.Task Facture_GenerateAsync(bool openEmail, bool openPdf)
        {
            if (ItemToEdit == null) return;

            // Credit notes and invoices share this flow; only the messages and post-generation
            // actions differ.
            var isAvoirDefinitif = ItemToEdit.DocumentType == DocumentType.Avoir;
            var typeText = isAvoirDefinitif ? "l'avoir définitif" : "la facture définitive";

            var confirm = await UI.ConfirmAsync<ValidationDialogView>(
                $"Générer {typeText} ?\nCela attribuera un numéro final et verrouillera le document.",
                vm => {
                    vm.IconValidationKey = "ProgressQuestion";
                    vm.LabelForValidation = "Générer !";
                });

            if (!confirm) return;

            IsBusy = true;
            try
            {
                // 1. Sauvegarde finale du document
                var saveResult = await SaveCoreAsync();
                // A null save result means the save failed; generation stops here so an unsaved
                // document is never given a final number.
                if (saveResult == null) return;

                // 2. Appel du service métier
                var response = await _service.Facture_GenerateAsync(this.ItemToEdit);

                // The success branch needs both a successful response and returned data; any other
                // outcome does nothing further and only the finally clears the busy state.
                if (response?.IsSuccess == true && response.Data != null)
                {
                    var successMsg = isAvoirDefinitif ? "Avoir généré avec succès !" : "Facture générée avec succès !";
                    NotifySuccess(successMsg);

                    // 3. Mise à jour de l'UI avec les données de retour du serveur
                    ItemToEdit.Id = response.Data.SavedItemId;
                    // The final number comes from the server; it is used below to name the PDF,
                    // which falls back to a generic name when it is null.
                    ItemToEdit.NumeroDocument = response.Data.NewFactureNumber;

                    // Notification globale pour rafraîchir les listes (ex: Accueil ou Liste des factures)
                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BFactureToEdit>(this.ItemToEdit));

                    // 4. Actions post-génération (Email & PDF)
                    if (isAvoirDefinitif)
                    {
                        // Les avoirs n'ouvrent pas l'email de facture
                        if (response.Data.OriginalReportData != null)
                        {
                            _service.OpenByteArrayAsPdf(
                                $"{ItemToEdit.NumeroDocument ?? "Avoir"}.pdf",
                                response.Data.OriginalReportData
                            );
                        }
                    }
                    else
                    {
                        // The email and PDF options apply to invoices only; a credit note opens
                        // its PDF whenever report data is returned.
                        if (openEmail) await PrepareInvoiceEmailAsync(response.Data);
                        if (openPdf && response.Data.OriginalReportData != null)
                        {
                            _service.OpenByteArrayAsPdf(
                                $"{ItemToEdit.NumeroDocument ?? "Facture"}.pdf",
                                response.Data.OriginalReportData
                            );
                        }
                    }

                    // The stock-output offer needs the id returned by the server, so it is skipped
                    // when generation gave no id. IsBusy is cleared first so the question dialog
                    // is usable, and set again only if the user accepts.
                    if (this.ItemToEdit.Id != null)
                    {
                        IsBusy = false;
                        var xReturn = await UI.ConfirmAsync<ValidationDialogView>(
                              $"Voulez vous créer une sortie de stock ?"
                       , vm => {
                           vm.IconValidationKey = "ProgressQuestion";
                           vm.LabelForValidation = $"Créer";
                       });
                        if (xReturn)
                        {
                            IsBusy = true;
                            // The document is fetched again rather than using ItemToEdit so the
                            // lines come from the generated, saved version, with their ids and
                            // article links.
                            var response2 = await _service.Facture_GetForEditAsync(this.ItemToEdit.Id.Value);
                            if (response2.IsSuccess && response2.Data != null)
                            {
                                var stockMovement = new BStockMovementToEdit()
                                {
                                    MovementType = StockMovementType.Exit,
                                    CompanyId = _accountStore.CurrentCompany?.Id ?? 0,
                                    CreatedByUserId = _accountStore.CurrentUser?.Id,
                                    CreatedByUserName = _accountStore.CurrentUserDisplay,
                                    MovementDate = DateTime.Now,
                                    ReferenceDate = DateTime.Now,
                                    Status = StockMovementStatus.Validated,
                                    Lines = new System.Collections.ObjectModel.ObservableCollection<BStockMovementLineToEdit>()
                                };
                                foreach (var l in response2.Data.Lignes)
                                {
                                    // Only lines tied to an article with a positive quantity
                                    // become stock lines; text lines, zero and negative quantities
                                    // are left out.
                                    if (l.ArticleId != null && l.Quantite != null && l.Quantite > 0)
                                        stockMovement.Lines.Add(new BStockMovementLineToEdit()
                                        {
                                            FactureLigneId = l.Id,
                                            ArticleId = l.ArticleId.Value,
                                            ArticleCode = l.Code,
                                            ArticleCaption = l.DescomClear,
                                            QuantityOrdered = l.Quantite.GetValueOrDefault(),
                                        });
                                }
                                // The stock movement screen is built through the application's
                                // service provider so its dependencies are injected, with the
                                // prepared movement passed in as the argument.
                                var vm = ActivatorUtilities.CreateInstance<StockMovementEditViewModel>(App.CurrentApp.Services, stockMovement);
                                UI.OpenWindow<StockMovementEditView, object>(vm, null, false
                                    , () =>
                                {
                                    // When the stock window closes, a message with no entity is
                                    // sent so open stock lists refresh.
                                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BStockMovementToEdit>());
                                });
                            }
                        }
                    }
                    // Recharger l'entité actuelle pour passer en lecture seule (si le canvas est ouvert)
                    await LoadEntityCommand.ExecuteAsync(null);
                }
            }
            finally { IsBusy = false; }
        }

       
    }
}
