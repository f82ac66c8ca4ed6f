/*
 * Provides three commands that work on a company's report template for the selected document type:
 * editing it in an external designer program, exporting it to a file and importing it from a file.
 * Each command needs a saved company Id and a selected document type. Each reads the stored
 * template through _service.CompanyReport_GetForEditAsync. Edit and import save through
 * CompanyReport_EditAsync, copy the email subject and body from DisplayedReport, and reload the
 * list through LoadReportsAsync when HandleApiResult returns true.
 */
using DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using CommunityToolkit.Mvvm.Input;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// ViewModel du formulaire d'édition de l'entreprise.
    /// </summary>
    partial class CompanyEditViewModel : Base.ERPFormViewModelBase<BAppCompanyToEdit>, IDropTarget
    {
        /// <summary>
        /// Lance le designer de rapport DevExpress sur le modèle du rapport sélectionné :
        /// le modèle est extrait dans un fichier temporaire, édité par l'exécutable du designer,
        /// puis réimporté et sauvegardé s'il a changé.
        /// </summary>
        [RelayCommand]
        private async Task EditAsync()
        {
            // Returns without a message when the company has no Id yet or no document type is
            // chosen, because both are needed to address the template.
            if (ItemToEdit?.Id is null || SelectedDocumentType is null) return;

            // When the designer is not found, the user is told and no busy state or temporary file
            // is set up.
            var designerExePath = FindDesignerExePath();
            if (designerExePath is null)
            {
                NotifyInfo("Le designer de rapport (Desktop.ReportDesigner.exe) est introuvable.", MessageToken, false);
                return;
            }

            // The GUID gives each edit its own temporary file, so two edits do not share one path.
            var tempFilePath = Path.Combine(Path.GetTempPath(), $"dradeto_report_{Guid.NewGuid()}.repx");
            // Stays null when no template bytes were written, and the later check then counts any
            // file that exists as modified.
            DateTime? originalLastWriteUtc = null;
            BAppCompanyReportToEdit? existingReport = null;

            // Extrait le modèle existant via l'API dédiée.
            if (DisplayedReportExists)
            {
                // If this call fails, existingReport stays null and a new record is built on save.
                // If it succeeds with null Report_Data, the record is kept but the designer starts
                // with no file.
                var getResult = await _service.CompanyReport_GetForEditAsync(ItemToEdit.Id.Value, SelectedDocumentType.Value);
                if (getResult.IsSuccess && getResult.Data is not null)
                {
                    existingReport = getResult.Data;
                    if (existingReport.Report_Data is not null)
                    {
                        await File.WriteAllBytesAsync(tempFilePath, existingReport.Report_Data);
                        originalLastWriteUtc = File.GetLastWriteTimeUtc(tempFilePath);
                    }
                }
            }

            IsBusy = true;
            Status = "Le designer de rapports est ouvert...";
            RefreshReportCommandsState();

            Process? process = null;
            try
            {
                // The temporary path is quoted so spaces in the temp folder survive, and it is
                // followed by the document type's numeric value, for example
                // "...\dradeto_report_x.repx" 3 for a type whose value is 3.
                var startInfo = new ProcessStartInfo
                {
                    FileName = designerExePath,
                    Arguments = $"\"{tempFilePath}\" {(short)SelectedDocumentType.Value}",
                    UseShellExecute = true,
                };
                // EnableRaisingEvents must be true, or Exited never fires and the await below
                // never completes.
                process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };

                // Turns the Exited event into an awaitable task, so the UI thread stays free while
                // the designer is open.
                var exitTcs = new TaskCompletionSource<bool>();
                process.Exited += (_, _) => exitTcs.TrySetResult(true);

                process.Start();
                await exitTcs.Task;

                // Sauvegarde uniquement si le modèle a été modifié par l'utilisateur.
                var modified = File.Exists(tempFilePath)
                    && (originalLastWriteUtc is null || File.GetLastWriteTimeUtc(tempFilePath) > originalLastWriteUtc.Value);
                // If the template was written at 10:00 and the designer saves at 10:05, the later
                // write time counts as a change. Closing without saving keeps the same time and
                // returns here, and the finally block still cleans up.
                if (!modified) return;

                var newReportData = await File.ReadAllBytesAsync(tempFilePath);
                // A new active record is created only when no existing record was loaded.
                existingReport ??= new BAppCompanyReportToEdit
                {
                    AppCompanyId = ItemToEdit.Id.Value,
                    ReportType = SelectedDocumentType.Value,
                    IsActive = true
                };
                existingReport.Report_Data = newReportData;
                // Takes the email fields from DisplayedReport so that saving the template does not
                // overwrite them with older stored values.
                if (DisplayedReport is not null)
                {
                    existingReport.EmailSubject = DisplayedReport.EmailSubject;
                    existingReport.EmailBody = DisplayedReport.EmailBody;
                }

                var editResult = await _service.CompanyReport_EditAsync(existingReport);
                if (HandleApiResult(editResult))
                    await LoadReportsAsync();
            }
            finally
            {
                // Also runs after the early return above and when Start throws, so busy state and
                // the temporary file are always reset.
                process?.Dispose();
                IsBusy = false;
                Status = null;
                if (File.Exists(tempFilePath))
                {
                    // A failed delete, for example a file still locked, is ignored so cleanup does
                    // not throw.
                    try { File.Delete(tempFilePath); }
                    catch { }
                }
                // Called after IsBusy is cleared so the commands can read the restored state.
                RefreshReportCommandsState();
            }
        }

        /// <summary>
        /// Exporte le modèle du rapport sélectionné vers un fichier choisi par l'utilisateur.
        /// </summary>
        [RelayCommand]
        private async Task ExportAsync()
        {
            if (ItemToEdit?.Id is null || SelectedDocumentType is null) return;

            var result = await _service.CompanyReport_GetForEditAsync(ItemToEdit.Id.Value, SelectedDocumentType.Value);
            // Any failure, or a record without template bytes, is passed to HandleApiResult and
            // the export stops.
            if (!result.IsSuccess || result.Data?.Report_Data is null)
            {
                HandleApiResult(result);
                return;
            }

            // Uses the label paired with the selected type in DocumentTypes, or the enum value's
            // name when there is no match.
            var documentTypeLabel = DocumentTypes?
                .FirstOrDefault(p => p.Item1 == SelectedDocumentType.Value)?.Item2
                ?? SelectedDocumentType.ToString();

            var saveFileDialog = new SaveFileDialog
            {
                Filter = "Rapports DevExpress (*.repx)|*.repx",
                FileName = $"rapport_{documentTypeLabel}.repx",
                Title = "Exporter le modèle de rapport"
            };

            // ShowDialog returns a nullable bool, so a cancelled or closed dialog stops here.
            if (saveFileDialog.ShowDialog() != true) return;

            await File.WriteAllBytesAsync(saveFileDialog.FileName, result.Data.Report_Data);
        }

        /// <summary>
        /// Importe un fichier de modèle de rapport (.repx) pour le type de document sélectionné.
        /// Crée l'enregistrement de modèle s'il n'existe pas encore, sinon remplace les données du modèle existant.
        /// </summary>
        [RelayCommand]
        private async Task ImportAsync()
        {
            if (ItemToEdit?.Id is null || SelectedDocumentType is null) return;

            var openFileDialog = new OpenFileDialog
            {
                Filter = "Rapports DevExpress (*.repx)|*.repx",
                Title = "Importer un modèle de rapport"
            };

            if (openFileDialog.ShowDialog() != true) return;

            // The file is read before any service call, so a file that cannot be read throws
            // before anything is saved.
            var newReportData = await File.ReadAllBytesAsync(openFileDialog.FileName);

            // Charge le modèle existant pour conserver son identifiant et ses champs de configuration
            BAppCompanyReportToEdit reportToEdit;
            // Unlike edit, this fetch ignores DisplayedReportExists, and any failure falls back to
            // a new active record.
            var existingReportResult = await _service.CompanyReport_GetForEditAsync(ItemToEdit.Id.Value, SelectedDocumentType.Value);
            if (existingReportResult.IsSuccess && existingReportResult.Data is not null)
            {
                reportToEdit = existingReportResult.Data;
            }
            else
            {
                reportToEdit = new BAppCompanyReportToEdit
                {
                    AppCompanyId = ItemToEdit.Id.Value,
                    ReportType = SelectedDocumentType.Value,
                    IsActive = true
                };
            }

            // Only the template bytes are replaced, so the loaded record keeps its Id and its
            // other settings.
            reportToEdit.Report_Data = newReportData;
            if (DisplayedReport is not null)
            {
                reportToEdit.EmailSubject = DisplayedReport.EmailSubject;
                reportToEdit.EmailBody = DisplayedReport.EmailBody;
            }

            var editResult = await _service.CompanyReport_EditAsync(reportToEdit);
            if (HandleApiResult(editResult))
                await LoadReportsAsync();
        }
    }
}
