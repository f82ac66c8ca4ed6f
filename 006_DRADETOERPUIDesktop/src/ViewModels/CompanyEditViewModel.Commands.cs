using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using static DRADETO.ERP.Shared.Enums;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Model;
using System;
using GongSolutions.Wpf.DragDrop;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class CompanyEditViewModel : ERPFormViewModelBase<BAppCompanyToEdit>, IDropTarget
    {
        protected override async Task<object?> SaveCoreAsync()
        {
            if (ItemToEdit is not null
                && await _service.Company_EditAsync(ItemToEdit) is var result
                && result is not null
                && HandleApiResult(result))
            {
                if (result.Data.HasValue)
                {
                    // Only departments whose colour changed are sent, one request each; a failed
                    // request does not stop the loop or the save.
                    if (DepartementsConfiguration?.Where(o => o.HexColorModified)?.ToList() is { } listDepartementsConfiguration
                        && listDepartementsConfiguration.Any())
                    {
                        foreach (var configuration in listDepartementsConfiguration)
                        {
                            await _service.DepartementConfiguration_EditAsync(configuration);
                        }
                    }

                    if (ChorusSettings is not null)
                    {
                        // The company id from the save result is assigned before the Chorus
                        // settings are saved, so settings for a newly created company point at the
                        // new record.
                        ChorusSettings.CompanyId = result.Data.Value;
                        if (ChorusSettings is not null)
                        {
                            await _service.CompanyChorusSettings_EditAsync(ChorusSettings.ToModel());
                        }
                    }
                    // FacturX settings are saved independently of the Chorus settings, with the
                    // company id from the save result.
                    if (FactureXSetttings is not null)
                    {
                        FactureXSetttings.CompanyId = result.Data.Value;
                        await _service.CompanyFacturXSettings_EditAsync(FactureXSetttings.ToModel());
                    }
                    // Returning null from this method means the save did not produce an id.
                    return result.Data.Value;
                }
            }

            return null;
        }

        [RelayCommand]
        private void SelectLogo()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Images (*.jpg;*.png)|*.jpg;*.png",
                Title = "Sélectionner le logo de la société"
            };

            if (ItemToEdit is not null && openFileDialog.ShowDialog() == true)
            {
                // The file is read fully into memory; only the dialog filter restricts it to jpg
                // or png.
                ItemToEdit.Logo_Data = File.ReadAllBytes(openFileDialog.FileName);
            }
        }

        [RelayCommand(CanExecute = nameof(CanClearLogo))]
        private void ClearLogo()
        {
            if (ItemToEdit is not null)
            {
                ItemToEdit.Logo_Data = null;
            }
        }

        private bool CanClearLogo()
        {
            return ItemToEdit is not null && ItemToEdit.Logo_Data is { Length: > 0 };
        }

        public void DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is System.Windows.DataObject dataObject && dataObject.ContainsFileDropList())
            {
                dropInfo.Effects = System.Windows.DragDropEffects.Copy;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (ItemToEdit is not null && dropInfo.Data is System.Windows.DataObject dataObject && dataObject.ContainsFileDropList())
            {
                var droppedFilePaths = dataObject.GetFileDropList();
                if (droppedFilePaths.Count > 0)
                {
                    // Only the first dropped file is used; others are ignored and the file type is
                    // not checked.
                    var filePath = droppedFilePaths[0];
                    if (filePath is not null && File.Exists(filePath))
                    {
                        ItemToEdit.Logo_Data = File.ReadAllBytes(filePath);
                    }
                    // Raised even when the file was missing, so the clear button state follows
                    // HasLogo after every drop.
                    ClearLogoCommand.NotifyCanExecuteChanged();
                }
            }
        }

        private bool CanEnterEditNumbering()
        {
            return !IsEditingNumbering;
        }

        [RelayCommand(CanExecute = nameof(CanEnterEditNumbering))]
        private void EnterEditNumbering()
        {
            if (!IsEditingNumbering)
            {
                if (DisplayedNumbering is not null)
                {
                    // Editing starts only when a numbering is displayed; the notifications below
                    // run either way to keep button states consistent.
                    IsEditingNumbering = true;
                }
            }

            EnterEditNumberingCommand.NotifyCanExecuteChanged();
            SaveNumberingCommand.NotifyCanExecuteChanged();
            CancelNumberingEditCommand.NotifyCanExecuteChanged();
        }

        private bool CanSaveNumbering()
        {
            return IsEditingNumbering;
        }

        [RelayCommand(CanExecute = nameof(CanSaveNumbering))]
        private async Task SaveNumbering()
        {
            if (IsEditingNumbering)
            {
                if (DisplayedNumbering is not null)
                {
                    if (await _service.Numbering_Edit(DisplayedNumbering) is var result
                        && result is not null
                        && HandleApiResult(result))
                    {
                        if (result.Data.HasValue)
                        {
                            // Leaves edit mode only when the server returned an id, kept so the next
                            // save updates this numbering; on failure the user stays in edit mode
                            // with the entered values.
                            DisplayedNumbering.Id = result.Data;
                            IsEditingNumbering = false;
                        }
                    }
                }
            }

            EnterEditNumberingCommand.NotifyCanExecuteChanged();
            SaveNumberingCommand.NotifyCanExecuteChanged();
            CancelNumberingEditCommand.NotifyCanExecuteChanged();
        }

        private bool CanCancelNumberingEdit()
        {
            return IsEditingNumbering;
        }

        [RelayCommand(CanExecute = nameof(CanCancelNumberingEdit))]
        private async Task CancelNumberingEdit()
        {
            if (IsEditingNumbering)
            {
                if (DisplayedNumbering is not null && DisplayedNumbering.Id is not null)
                {
                    if (await _service.Numbering_GetForEdit(DisplayedNumbering.Id.Value) is var result
                        && result is not null
                        && HandleApiResult(result)
                        && result.Data is not null
                        && Numberings is not null) 
                    {
                        // The cancelled edit is discarded by swapping the local item for the
                        // server copy, matched by Id.
                        var numbering = Numberings.FirstOrDefault(o => o.Id == result.Data.Id);
                        if (numbering is not null) 
                        {
                            Numberings.Remove(numbering);
                        }

                        Numberings.Add(result.Data);
                        // DisplayedNumbering is derived, so it must be raised manually after the
                        // collection swap.
                        OnPropertyChanged(nameof(DisplayedNumbering));
                    }
                }

                // Edit mode is left even if the reload failed, in which case the local unsaved
                // values remain in Numberings.
                IsEditingNumbering = false;
            }

            EnterEditNumberingCommand.NotifyCanExecuteChanged();
            SaveNumberingCommand.NotifyCanExecuteChanged();
            CancelNumberingEditCommand.NotifyCanExecuteChanged();
        }


        public RelayCommand<TextBox> InsertChampNumAutoCommand
            => insertChampNumAutoCommand ?? (insertChampNumAutoCommand = new RelayCommand<TextBox>((tbx) =>
            {
                InsertText(tbx, "[N3]");
            }, CanInsertChampNumAuto));

        private bool CanInsertChampNumAuto(TextBox? textBox)
        {
            // Only one sequence field is allowed per format: with "FA-[A4]-[N5]" already in the
            // box the command is disabled; [N1] or [N2] do not count.
            return textBox is not null && !NumbersFromThreeToNineRegex().IsMatch(textBox.Text);
        }

        public RelayCommand<TextBox> InsertChampAnnee2Command 
            => insertChampAnnee2Command ?? (insertChampAnnee2Command = new RelayCommand<TextBox>((tbx) =>
            {
                InsertText(tbx, "[A2]");
            }, CanInsertChampAnnee2));

        private bool CanInsertChampAnnee2(TextBox? textBox)
        {
            return textBox is not null;
        }

        public RelayCommand<TextBox> InsertChampAnnee4Command 
            => insertChampAnnee4Command ?? (insertChampAnnee4Command = new RelayCommand<TextBox>((tbx) =>
            {
                InsertText(tbx, "[A4]");
            }, CanInsertChampAnnee4));
        private bool CanInsertChampAnnee4(TextBox? textBox)
        {
            return textBox is not null;
        }

        public RelayCommand<TextBox> InsertChampMoisCommand 
            => insertChampMoisCommand ?? (insertChampMoisCommand = new RelayCommand<TextBox>((tbx) =>
            {
                InsertText(tbx, "[M2]");
            }, CanInsertChampMois));
        private bool CanInsertChampMois(TextBox? textBox)
        {
            return textBox is not null;
        }

        private void InsertText(TextBox? textBox, string textToInsert)
        {
            if (textBox is not null)
            {
                textBox.InsertText(textToInsert);
            }
            // Inserting changes the text, so every insert button re-evaluates, notably to disable
            // the sequence insert after [N3] is added.
            NotifyActionsCanExecuteChanged();
        }

        /// <summary>
        /// Bound to text changes so typing a sequence field by hand also disables the insert
        /// button.
        /// </summary>
        public RelayCommand NumFormatTextChangedCommand => _numFormatTextChangedCommand ?? (_numFormatTextChangedCommand = new RelayCommand(NotifyActionsCanExecuteChanged, CanNotifyActions));

        private bool CanNotifyActions()
        {
            return true;
        }

        private void NotifyActionsCanExecuteChanged()
        {
            InsertChampAnnee4Command?.NotifyCanExecuteChanged();
            InsertChampAnnee2Command?.NotifyCanExecuteChanged();
            InsertChampMoisCommand?.NotifyCanExecuteChanged();
            InsertChampNumAutoCommand?.NotifyCanExecuteChanged();
        }

        [GeneratedRegex("\\[N[3-9]\\]")]
        private static partial Regex NumbersFromThreeToNineRegex();


        private bool CanGetInfosEntreprise()
        {
            return ItemToEdit is not null
                && !string.IsNullOrWhiteSpace(ItemToEdit.Siret);
        }

        [RelayCommand(CanExecute = nameof(CanGetInfosEntreprise))]
        private async Task TryGetInfosEntrepriseAsync()
        {
            if (ItemToEdit is not null
                && !string.IsNullOrWhiteSpace(ItemToEdit.Siret))
            {
                // The looked-up details overwrite fields of ItemToEdit; a null result leaves the
                // record unchanged.
                if (await pAPICompanyService.GetBySiretAsync(ItemToEdit.Siret) is var result
                    && result is not null)
                {
                    MapPapiToCompany(result, ItemToEdit);
                }
            }
        }


        // ========== Paramètres du rapport ==========

        /// <summary>
        /// Renvoie le rapport de la société correspondant au type de document sélectionné
        /// </summary>
        public BAppCompanyReportToEdit? DisplayedReport
        {
            get
            {
                if (!SelectedDocumentType.HasValue)
                    return null;
                return Reports.FirstOrDefault(r => r.ReportType == SelectedDocumentType.Value);
            }
        }

        /// <summary>
        /// Renvoie vrai si un rapport existe pour le type de document sélectionné
        /// </summary>
        public bool DisplayedReportExists => DisplayedReport is not null;

        /// <summary>
        /// Renvoie les paramètres de relance correspondant au rapport affiché
        /// </summary>
        public BRelanceParametresToEdit? DisplayedRelanceParametres
        {
            get
            {
                BRelanceParametresToEdit? result = null;
                if(DisplayedReport is not null)
                {
                    // Relance settings are matched by both company and document type, so each
                    // report type has its own reminder settings.
                    result = RelanceParametres.FirstOrDefault(o => o.CompanyId == DisplayedReport.AppCompanyId && o.ReportType == DisplayedReport.ReportType);
                }
                return result;
            }
        }

        /// <summary>
        /// Renvoie les paramètres de facturation correspondant au rapport affiché s'il s'agit d'un devis
        /// </summary>
        public BCompanyFacturationSettingsToEdit? DisplayedDevisFacturationSettings
        {
            get
            {
                BCompanyFacturationSettingsToEdit? result = null;
                if(DisplayedReport is not null && DisplayedReport.ReportType == DocumentType.Devis)
                {
                    // Quote and invoice views share one settings object; a fresh instance is
                    // returned when none is loaded so the view always has something to bind to,
                    // but it is not stored back.
                    result = FacturationSettings ?? new();
                }
                return result;
            }
        }

        /// <summary>
        /// Renvoie les paramètres de facturation correspondant au rapport affiché s'il s'agit d'une facture
        /// </summary>
        public BCompanyFacturationSettingsToEdit? DisplayedFactureFacturationSettings
        {
            get
            {
                BCompanyFacturationSettingsToEdit? result = null;
                if (DisplayedReport is not null && DisplayedReport.ReportType == DocumentType.Facture)
                {
                    result = FacturationSettings ?? new();
                }
                return result;
            }
        }

        // Autre version du chargement des rapports (devis et facture seulement, sans relances ni
        // paramètres de facturation) : hors build, la version construite est dans CompanyEditViewModel.Loading.cs
#if OTHER_VERSION
        /// <summary>
        /// Charge les rapports de cette entreprise (Devis et Factures)
        /// </summary>
        protected async Task LoadReportsAsync()
        {
            // Only persisted companies (Id above zero) have reports; for a new record the
            // collections keep their previous contents.
            if (ItemToEdit?.Id is not null && ItemToEdit.Id.Value > 0)
            {
                // Charger les rapports Devis et Facture

                Reports = [];
                FacturationSettings = null;
                RelanceParametres = [];

                // Always yields exactly two entries, Quote then Invoice; a failed fetch adds an
                // empty placeholder so DisplayedReport is never null for those two types.
                foreach (var documentType in new[] { DocumentType.Devis, DocumentType.Facture })
                {
                    var result = await _service.CompanyReport_GetForEditAsync(ItemToEdit.Id.Value, documentType);
                    if (result.IsSuccess && result.Data is not null)
                    {
                        Reports.Add(result.Data);
                    }
                    else
                    {
                        // Si le rapport n'existe pas, créer un rapport vide pour l'affichage
                        Reports.Add(new BAppCompanyReportToEdit { AppCompanyId = ItemToEdit.Id.Value, ReportType = documentType });
                    }
                }

                // Derived properties do not raise their own notifications, so each one bound by
                // the view must be raised after the collections are rebuilt.
                OnPropertyChanged(nameof(Reports));
                OnPropertyChanged(nameof(DisplayedReport));
                OnPropertyChanged(nameof(DisplayedReportExists));
                OnPropertyChanged(nameof(DisplayedRelanceParametres));
                OnPropertyChanged(nameof(DisplayedDevisFacturationSettings));
                OnPropertyChanged(nameof(DisplayedFactureFacturationSettings));
            }
        }
#endif

        /// <summary>
        /// Actualise l'état de toutes les commandes des rapports
        /// </summary>
        private void RefreshReportCommandsState()
        {
            EditReportInDesignerCommand.NotifyCanExecuteChanged();
            ImportReportCommand.NotifyCanExecuteChanged();
            ExportReportCommand.NotifyCanExecuteChanged();
            DeleteReportCommand.NotifyCanExecuteChanged();
            EnterEditEmailCommand.NotifyCanExecuteChanged();
            SaveEmailCommand.NotifyCanExecuteChanged();
            CancelEmailEditCommand.NotifyCanExecuteChanged();
            EnterEditRelanceCommand.NotifyCanExecuteChanged();
            SaveRelanceCommand.NotifyCanExecuteChanged();
            CancelRelanceEditCommand.NotifyCanExecuteChanged();
            EnterEditFacturationParametreCommand.NotifyCanExecuteChanged();
            SaveFacturationParametreCommand.NotifyCanExecuteChanged();
            CancelFacturationParametreEditCommand.NotifyCanExecuteChanged();
        }

        // ========== Commandes des rapports ==========

        private bool CanEditReportInDesigner()
        {
            // Report commands need a saved company and a chosen document type, and are disabled
            // while the form is busy.
            return ItemToEdit is { Id: > 0 } && SelectedDocumentType is not null && !IsBusy;
        }

        [RelayCommand(CanExecute = nameof(CanEditReportInDesigner))]
        private async Task EditReportInDesignerAsync()
        {
            try
            {
                if (ItemToEdit?.Id is null)
                    return;

                // 1. Construire le chemin du fichier .Report
                var companyName = ItemToEdit.CompanyName ?? "Sans_Nom";
                var findRepportdocumentType = DisplayedReport;

                BAppCompanyReportToEdit? companyReport;
                if (findRepportdocumentType is not null)
                {
                    companyReport = findRepportdocumentType;
                }
                else
                {
                    companyReport = new()
                    {
                        AppCompanyId = ItemToEdit.Id.Value,
                        ReportType = SelectedDocumentType!.Value,
                        IsActive = true,
                    };
                }
                // When no report exists yet for the selected type, a new active report of that type
                // is used: the designer writes that type's default layout to its path.
                var reportPath = companyReport.GetReportPath(companyName);

                // 2. La copie locale reprend le modèle enregistré (la liste des rapports ne porte pas
                // Report_Data) ; sans modèle enregistré, le concepteur écrit le modèle par défaut.
                var stored = await _service.CompanyReport_GetForEditAsync(ItemToEdit.Id.Value, companyReport.ReportType);
                if (!HandleApiResult(stored))
                    return;
                CompanyReportFiles.EnsureDefaultReportFile(reportPath, stored?.Data);
                DateTime? writtenAtUtc = File.Exists(reportPath) ? File.GetLastWriteTimeUtc(reportPath) : null;

                var designerExePath = FindDesignerExePath();
                if (string.IsNullOrEmpty(designerExePath) || !File.Exists(designerExePath))
                {
                    NotifyInfo($"Ce poste ne dispose pas de la permission lancer le concepteur de rapports.");
                    return;
                }

                // Refreshed before launching so command states reflect IsBusy and the current
                // report.
                IsBusy = true;
                Status = "Le concepteur de rapports est ouvert...";
                RefreshReportCommandsState();

                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = designerExePath,
                    WorkingDirectory = Path.GetDirectoryName(designerExePath) ?? AppDomain.CurrentDomain.BaseDirectory,
                    ArgumentList = { reportPath, ((short)companyReport.ReportType).ToString() },
                    UseShellExecute = false,
                    CreateNoWindow = false,
                };

                // 5. Attendre la fermeture du concepteur, puis enregistrer le fichier s'il a été écrit
                // (modèle par défaut créé ou mise en page enregistrée).
                using (var process = System.Diagnostics.Process.Start(psi))
                {
                    await process!.WaitForExitAsync();
                }

                if (File.Exists(reportPath) && (writtenAtUtc is null || File.GetLastWriteTimeUtc(reportPath) > writtenAtUtc.Value))
                {
                    var reportToSave = stored?.Data ?? companyReport;
                    reportToSave.Report_Data = await File.ReadAllBytesAsync(reportPath);
                    if (HandleApiResult(await _service.CompanyReport_EditAsync(reportToSave)))
                    {
                        NotifyInfo("Rapport enregistré avec succès.");
                        await LoadReportsAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                NotifyError($"Erreur lors de l'édition du rapport : {ex.Message}");
            }
            finally
            {
                IsBusy = false;
                Status = null;
                RefreshReportCommandsState();
            }
        }

        private bool CanImportReport()
        {
            return ItemToEdit is { Id: > 0 } && SelectedDocumentType is not null && !IsBusy;
        }

        [RelayCommand(CanExecute = nameof(CanImportReport))]
        private async Task ImportReportAsync()
        {
            try
            {
                if (ItemToEdit?.Id is null)
                    return;

                var companyName = ItemToEdit.CompanyName ?? "Sans_Nom";

                var findRepportdocumentType = DisplayedReport;

                var dlg = new Microsoft.Win32.OpenFileDialog
                {
                    Title = "Importer un rapport",
                    Filter = "Fichiers BIN (*.rdf)|*.rdf|XML (*.xml)|*.xml|Tous|*.*"
                };
                if (dlg.ShowDialog() != true || string.IsNullOrEmpty(dlg.FileName))
                    return;

                // Without a report for the selected type yet, the import creates an active one of
                // that type, as the designer does.
                var current = findRepportdocumentType ?? new()
                {
                    AppCompanyId = ItemToEdit.Id.Value,
                    ReportType = SelectedDocumentType!.Value,
                    IsActive = true,
                };
                if (current is not null)
                {
                    // The import goes through SetReportFile and WriteReportContentToFileAsync
                    // before the server update, so the local file and the stored record change
                    // together.
                    current.SetReportFile(companyName, dlg.FileName);
                    await current.WriteReportContentToFileAsync();

                    var result = await _service.CompanyReport_EditAsync(current);
                    if (HandleApiResult(result))
                    {
                        NotifyInfo("Rapport importé avec succès.");
                        // Reload so the displayed report reflects what the server now holds.
                        await LoadReportsAsync();
                        RefreshReportCommandsState();
                    }
                }
            }
            catch (Exception ex)
            {
                NotifyError($"Erreur lors de l'import du rapport : {ex.Message}");
            }
            finally
            {
                RefreshReportCommandsState();
            }
        }

        private bool CanExportReport()
        {
            return ItemToEdit is { Id: > 0 } && SelectedDocumentType is not null && DisplayedReportExists && !IsBusy;
        }

        [RelayCommand(CanExecute = nameof(CanExportReport))]
        private async Task ExportReportAsync()
        {
            try
            {
                if (ItemToEdit?.Id is null)
                    return;

                var companyName = ItemToEdit.CompanyName ?? "Sans_Nom";
                // Re-reads DisplayedReport at call time; CanExportReport requires
                // DisplayedReportExists, so it is non-null whenever the command runs through its
                // CanExecute gate.
                var findRepportdocumentType = DisplayedReport;

                // The report is fetched again from the server rather than taken from Reports, so
                // the exported path is derived from the stored record, not from unsaved edits on
                // screen.
                var resultCompanyReport = await _service.CompanyReport_GetForEditAsync(
                    ItemToEdit.Id.Value,
                    findRepportdocumentType.ReportType);
                var companyReport = resultCompanyReport?.Data;
                if (companyReport?.Report_Data is not { Length: > 0 })
                {
                    NotifyInfo("Aucun rapport à exporter.");
                    return;
                }
                var reportPath = companyReport.GetReportPath(companyName);

                var dlg = new Microsoft.Win32.SaveFileDialog
                {
                    Title = "Exporter le rapport",
                    Filter = "Fichiers BIN (*.rdf)|*.rdf|XML (*.xml)|*.xml|Tous|*.*",
                    FileName = Path.GetFileName(reportPath),
                };
                if (dlg.ShowDialog() != true || string.IsNullOrEmpty(dlg.FileName))
                    return;

                await File.WriteAllBytesAsync(dlg.FileName, companyReport.Report_Data);
                NotifyInfo("Rapport exporté avec succès.");
            }
            catch (Exception ex)
            {
                NotifyError($"Erreur lors de l'export du rapport : {ex.Message}");
            }
            finally
            {
                RefreshReportCommandsState();
            }
        }

        private bool CanDeleteReport()
        {
            return ItemToEdit is { Id: > 0 } && SelectedDocumentType is not null && DisplayedReportExists && !IsBusy;
        }

        [RelayCommand(CanExecute = nameof(CanDeleteReport))]
        private async Task DeleteReportAsync()
        {
            try
            {
                if (ItemToEdit?.Id is null)
                    return;

                var findRepportdocumentType = DisplayedReport;

                var confirmed = await UI.ConfirmAsync<ValidationDialogView>(
                    "Êtes-vous certain de vouloir supprimer le modèle de rapport de cette société ?");

                if (!confirmed)
                {
                    return;
                }

                var current = findRepportdocumentType;
                if (current is not null)
                {
                    // Deleting clears the local file then saves the report record, rather than
                    // removing the record; LoadReportsAsync then shows the placeholder or updated
                    // entry.
                    current.DeleteFichierRapport();
                    await current.WriteReportContentToFileAsync();

                    var result = await _service.CompanyReport_EditAsync(current);
                    if (HandleApiResult(result))
                    {
                        NotifyInfo("Rapport supprimé avec succès.");
                        await LoadReportsAsync();
                        RefreshReportCommandsState();
                    }
                }
            }
            catch (Exception ex)
            {
                NotifyError($"Erreur lors de la suppression du rapport : {ex.Message}");
            }
            finally
            {
                RefreshReportCommandsState();
            }
        }

        private static string? FindDesignerExePath()
        {
            // D'abord dans le dossier de l'application (si copié)
            var next = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportDesigner", "Desktop.ReportDesigner.exe");
            if (File.Exists(next))
            {
                return next;
            }

            // Sinon en monorepo : concepteur .NET
            var net = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\..\001_DesktopReportDesigner\bin\Debug\net8.0-windows\Desktop.ReportDesigner.exe"));
            if (File.Exists(net))
            {
                return net;
            }

            return null;
        }

        // ========== Commandes d'édition du courriel ==========

        private bool CanEnterEditEmail()
        {
            // E-mail text lives on the report, so editing needs a displayed report.
            return !IsEditingEmail && DisplayedReportExists;
        }

        [RelayCommand(CanExecute = nameof(CanEnterEditEmail))]
        private void EnterEditEmail()
        {
            IsEditingEmail = true;
            RefreshCommandsState();
        }

        private bool CanSaveEmail()
        {
            return IsEditingEmail && DisplayedReport is not null;
        }

        [RelayCommand(CanExecute = nameof(CanSaveEmail))]
        private async Task SaveEmailAsync()
        {
            if (DisplayedReport is not null)
            {
                // Recharger le rapport complet depuis le serveur pour éviter d'écraser ReportContent
                var result = await _service.CompanyReport_GetForEditAsync(DisplayedReport.AppCompanyId, DisplayedReport.ReportType);
                if (result.IsSuccess && result.Data is not null)
                {
                    var reportToUpdate = result.Data;
                    // Mettre à jour uniquement le sujet et le corps du courriel
                    reportToUpdate.EmailSubject = DisplayedReport.EmailSubject;
                    reportToUpdate.EmailBody = DisplayedReport.EmailBody;
                    
                    var editResult = await _service.CompanyReport_EditAsync(reportToUpdate);
                    if (HandleApiResult(editResult))
                    {
                        IsEditingEmail = false;
                        RefreshCommandsState();
                        // Reloading rebuilds Reports, so any DisplayedReport reference captured
                        // before this call no longer points at the displayed item.
                        await LoadReportsAsync();
                    }
                }
            }
        }

        private bool CanCancelEmailEdit()
        {
            return IsEditingEmail;
        }

        [RelayCommand(CanExecute = nameof(CanCancelEmailEdit))]
        private async Task CancelEmailEdit()
        {
            // Annuler: rafraîchir les données depuis le serveur
            if (DisplayedReport is not null)
            {
                var result = await _service.CompanyReport_GetForEditAsync(DisplayedReport.AppCompanyId, DisplayedReport.ReportType);
                if (result.IsSuccess && result.Data is not null)
                {
                    // Reports holds at most one entry per document type (the company's reports, keyed
                    // by company and type), so matching on ReportType alone finds the slot to
                    // replace.
                    var index = Reports.FindIndex(r => r.ReportType == result.Data.ReportType);
                    if (index >= 0)
                    {
                        // Replacing the element does not notify by itself, hence the explicit
                        // property change notifications for every derived Displayed* property.
                        Reports[index] = result.Data;
                        OnPropertyChanged(nameof(Reports));
                        OnPropertyChanged(nameof(DisplayedReport));
                        OnPropertyChanged(nameof(DisplayedRelanceParametres));
                        OnPropertyChanged(nameof(DisplayedDevisFacturationSettings));
                        OnPropertyChanged(nameof(DisplayedFactureFacturationSettings));
                    }
                }
            }
            // Editing mode is left even when the reload fails, so cancel always returns the form
            // to read-only.
            IsEditingEmail = false;
            RefreshCommandsState();
        }

        // ========== Commandes d'édition des relances ==========

        private bool CanEnterEditRelance()
        {
            return !IsEditingRelance && DisplayedRelanceParametres is not null;
        }

        [RelayCommand(CanExecute = nameof(CanEnterEditRelance))]
        private void EnterEditRelance()
        {
            IsEditingRelance = true;
            RefreshCommandsState();
        }

        private bool CanSaveRelance()
        {
            return IsEditingRelance && DisplayedRelanceParametres is not null;
        }

        [RelayCommand(CanExecute = nameof(CanSaveRelance))]
        private async Task SaveRelanceAsync()
        {
            if (DisplayedRelanceParametres is not null)
            {
                var result = await _service.RelanceParametres_EditAsync(DisplayedRelanceParametres);
                if (HandleApiResult(result))
                {
                    IsEditingRelance = false;
                    RefreshCommandsState();
                    await LoadReportsAsync();
                }
            }
        }

        private bool CanCancelRelanceEdit()
        {
            return IsEditingRelance;
        }
    }
}
