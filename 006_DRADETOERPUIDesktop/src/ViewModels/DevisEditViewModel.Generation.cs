using System;
using System.Threading;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.UI.Core.Messages;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class DevisEditViewModel : ERPFormViewModelBase<BDevisToEdit>
{

    #region Commands

    /// <summary>
    /// Asks for confirmation, saves, asks the service to generate the final quote, then applies the
    /// returned id and number, optionally prepares the email and opens the PDF, and reloads the
    /// entity; a declined dialog, a null save id or an unsuccessful result ends it without further
    /// changes.
    /// </summary>
    private async Task GenerateDevisAsync(bool openEmail, bool openPdf)
    {
        if (ItemToEdit == null) return;

        var confirmed = await UI.ConfirmAsync<ValidationDialogView>(
            "Générer le devis définitif ?\nCela attribuera un numéro final et verrouillera le document.",
            vm => {
                vm.IconValidationKey = "ProgressQuestion";
                vm.LabelForValidation = "Générer !";
            }
        );

        if (!confirmed) return;

        // IsBusy is cleared in the finally block, so early returns and exceptions after this point
        // still release the busy state.
        IsBusy = true;
        try
        {
            // 1. Sauvegarde préalable
            var savedId = await SaveCoreAsync();
            // Generation only proceeds on a saved item, so the service receives the current edits.
            if (savedId == null) return;

            // 2. Appel API Génération
            var result = await _service.Devis_GenerateAsync(ItemToEdit);
            if (result?.IsSuccess == true && result.Data != null)
            {
                NotifySuccess("Devis généré avec succés.");
                // The message carries no payload and only signals that quotes changed.
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BDevisToEdit>());

                // 3. Mise à jour de l'UI avec les nouvelles données
                ItemToEdit.Id = result.Data.SavedItemId;
                ItemToEdit.NumeroDevis = result.Data.NewDevisNumber;

                // 4. Gestion de l'email
                if (openEmail)
                {
                    await PrepareDevisEmailAsync(result.Data);
                }

                // 5. Gestion du PDF
                if (openPdf && result.Data.OriginalReportData != null)
                {
                    // If no number came back, the file is named "Devis.pdf".
                    _service.OpenByteArrayAsPdf($"{ItemToEdit.NumeroDevis ?? "Devis"}.pdf", result.Data.OriginalReportData);
                }

                // 6. Recharger pour verrouiller (Readonly)
                await LoadEntityCommand.ExecuteAsync(null);
            }
        }
        finally { IsBusy = false; }
    }
    #endregion
    [RelayCommand]
    private async Task LoadInitializationAsync(CancellationToken? ct = null)
    {
        // Steps run one after another, each awaited before the next starts.
        InitializeProviders();
        await EnsureWarehousesLoadedAsync();
        await LoadSellersAsync();
        await LoadEntityAsync();
        await LoadRibsAsync();
    }
}
