/*
 * These methods close the edit modes for a company's numbering and report settings. Each one asks
 * the service again for the edited item and puts the returned copy into the local collection. It
 * then raises change notifications for the derived display properties, clears its edit flag and
 * refreshes command availability. Deletion is the exception: it calls the service and then reloads
 * the whole report list.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class CompanyEditViewModel : DRADETO.ERP.UI.Desktop.ViewModels.Base.ERPFormViewModelBase<DRADETO.ERP.UI.Shared.Model.ToEdit.BAppCompanyToEdit>, GongSolutions.Wpf.DragDrop.IDropTarget
    {
        /// <summary>
        /// The numbering edit flag is cleared whenever it was set, whether or not the fetch
        /// happened or succeeded.
        /// </summary>
        private async Task SaveNumberingAsync()
        {
            if (IsEditingNumbering)
            {
                if (DisplayedNumbering != null && DisplayedNumbering.Id.HasValue)
                {
                    var result = await _service.Numbering_GetForEdit(DisplayedNumbering.Id.Value);

                    if (result != null && HandleApiResult(result) && result.Data != null && Numberings != null)
                    {
                        // The entry with the same Id is removed and the fetched one is appended,
                        // so it moves to the end of Numberings; if no entry matches, the fetched
                        // item is simply added.
                        var existing = Numberings.FirstOrDefault(o => o.Id == result.Data.Id);
                        if (existing != null) Numberings.Remove(existing);
                        Numberings.Add(result.Data);
                        // Raised so that bindings read DisplayedNumbering again against the
                        // updated collection.
                        OnPropertyChanged(nameof(DisplayedNumbering));
                    }
                }

                IsEditingNumbering = false;
            }

            // All three commands are notified on every call, even when no numbering edit was
            // active.
            EnterEditNumberingCommand.NotifyCanExecuteChanged();
            SaveNumberingCommand.NotifyCanExecuteChanged();
            CancelNumberingEditCommand.NotifyCanExecuteChanged();
        }

        private async Task SaveRelanceAsync()
        {
            if (DisplayedReport == null) return;

            // The report is fetched by the company id and report type of the displayed report.
            var result = await _service.CompanyReport_GetForEditAsync(DisplayedReport.AppCompanyId, DisplayedReport.ReportType);

            if (result.IsSuccess && result.Data != null)
            {
                // The first report with the same ReportType is replaced; if none matches, idx is
                // -1 and the local list stays unchanged.
                var idx = Reports.FindIndex(r => r.ReportType == result.Data.ReportType);
                if (idx >= 0)
                {
                    Reports[idx] = result.Data;
                    // Reports is a List, which raises no notification when an element is assigned,
                    // so the change is announced here by hand.
                    OnPropertyChanged(nameof(Reports));
                    OnPropertyChanged(nameof(DisplayedReport));
                    OnPropertyChanged(nameof(DisplayedRelanceParametres));
                    OnPropertyChanged(nameof(DisplayedDevisFacturationSettings));
                    OnPropertyChanged(nameof(DisplayedFactureFacturationSettings));
                }
            }

            // IsEditingEmail is cleared even when the fetch fails or the report is not found.
            IsEditingEmail = false;
            RefreshCommandsState();
        }

        private async Task SaveFacturationParametresAsync()
        {
            if (DisplayedReport == null) return;

            var result = await _service.CompanyReport_GetForEditAsync(DisplayedReport.AppCompanyId, DisplayedReport.ReportType);

            if (result.IsSuccess && result.Data != null)
            {
                var idx = Reports.FindIndex(r => r.ReportType == result.Data.ReportType);
                if (idx >= 0)
                {
                    Reports[idx] = result.Data;
                    // Unlike SaveRelanceAsync, this does not notify DisplayedRelanceParametres.
                    OnPropertyChanged(nameof(Reports));
                    OnPropertyChanged(nameof(DisplayedReport));
                    OnPropertyChanged(nameof(DisplayedDevisFacturationSettings));
                    OnPropertyChanged(nameof(DisplayedFactureFacturationSettings));
                }
            }

            IsEditingFacturationParametres = false;
            RefreshCommandsState();
        }

        private async Task SaveCurrentReportAsync()
        {
            if (DisplayedReport == null) return;

            var result = await _service.CompanyReport_GetForEditAsync(DisplayedReport.AppCompanyId, DisplayedReport.ReportType);

            if (result.IsSuccess && result.Data != null)
            {
                var idx = Reports.FindIndex(r => r.ReportType == result.Data.ReportType);
                if (idx >= 0)
                {
                    Reports[idx] = result.Data;
                    OnPropertyChanged(nameof(Reports));
                    OnPropertyChanged(nameof(DisplayedReport));
                    OnPropertyChanged(nameof(DisplayedRelanceParametres));
                }
            }

            // Only the relance display property is refreshed here, not the facturation settings.
            IsEditingRelance = false;
            RefreshCommandsState();
        }

        private async Task DeleteCurrentReportAsync()
        {
            // Both the company Id and a selected document type are required; otherwise nothing
            // happens.
            if (ItemToEdit?.Id is null || SelectedDocumentType is null) return;

            var result = await _service.CompanyReport_DeleteAsync(ItemToEdit.Id.Value, SelectedDocumentType.Value);
            // Reports are reloaded only when HandleApiResult accepts the delete result.
            if (HandleApiResult(result))
                await LoadReportsAsync();
        }
    }
}
