/*
 * Backs the company edit screen, split into sections: document numbering, company lookup, report
 * templates, email, relance parameters, facturation settings, contract types, RIBs, company files
 * and members. Most sections follow one cycle: an Enter command switches on that section's edit
 * flag and clears the others, edits go into TempObject, Save copies that section's fields into
 * BaseEditObject, sends it with service.Put and then calls BindViewModel, and Cancel asks for
 * confirmation before copying BaseEditObject's values back into TempObject. Report commands act on
 * the entry picked by SelectedReportType, while company files sit in a RootExplorer of folders
 * matched by CategoryCode, with deletes saved and drag-and-drop moves done in memory. Service
 * calls set AppState.IsLoading while they run, and failures show a generic snackbar message.
 */
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.CompanyFile;
using Fenvanex.Framework.Net.UI.Core.Files;
using Fenvanex.Framework.Net.UI.WPF;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using DRADETO.ERP.Common;
using DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Enums.InvoicingSettings;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Services.EDocument;
using DRADETO.ERP.UI.Desktop.Helpers;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views.UserControls;
using DRADETO.ERP.UI.Shared.Messages;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.IO.Compression;
using GongSolutions.Wpf.DragDrop;
using System.Collections;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class CompanyEditViewModel : ERPFormViewModelBase<BAppCompanyToEdit>, IDropTarget
    {
        /// <summary>
        /// Each [ObservableProperty] field here becomes a public property that raises
        /// PropertyChanged, generated by the MVVM toolkit.
        /// </summary>
        [ObservableProperty]
        private BCompanyFacturXSettingsToEdit? factureXSetttings;

        /// <summary>
        /// Starts as null! and is replaced as a whole list; assigning a different list runs
        /// OnReportsChanged, but adding to or removing from the existing list does not.
        /// </summary>
        [ObservableProperty]
        private List<BAppCompanyReportToEdit> reports = null!;

        /// <summary>
        /// DisplayedRelanceParametres searches this list for the entry whose RelanceLevel equals
        /// SelectedRelanceLevel.
        /// </summary>
        [ObservableProperty]
        private List<BRelanceParametresToEdit> relanceParametres = null!;

        [ObservableProperty]
        private BCompanyFacturationSettingsToEdit? facturationSettings;

        /// <summary>
        /// Row of TypesContrats being edited; LoadTypesContratsAsync clears it, and
        /// DeleteTypeContratAsync clears it when the deleted row is this one.
        /// </summary>
        [ObservableProperty]
        private BTypeContratToEdit? selectedTypeContrat;

        /// <summary>
        /// Gates CanDeleteRib; cleared by LoadRibsAsync and by deleting this same RIB.
        /// </summary>
        [ObservableProperty]
        private BAppCompanyRIBToEdit? selectedRib;

        /// <summary>
        /// Entry of the company file tree that open, delete, edit and drag-and-drop act on;
        /// CanOpenFile depends on it being non-null.
        /// </summary>
        [ObservableProperty]
        private CompanyAppFileToList? selectedCompanyAppFile;


        /// <summary>
        /// Generated hook that the toolkit calls after Reports receives a different list. The
        /// displayed properties below are computed getters with no storage of their own, so
        /// bindings only re-read them when told to here.
        /// </summary>
        partial void OnReportsChanged(List<BAppCompanyReportToEdit> value)
        {
            OnPropertyChanged(nameof(DisplayedReport));
            OnPropertyChanged(nameof(DisplayedReportExists));
            OnPropertyChanged(nameof(DisplayedRelanceParametres));
            // These two names are passed as literal strings, so the compiler will not catch a
            // rename of those properties.
            OnPropertyChanged("DisplayedDevisFacturationSettings");
            OnPropertyChanged("DisplayedFactureFacturationSettings");
        }

        /// <summary>
        /// Null when the list is null or when no entry matches the selected level.
        /// </summary>
        public BRelanceParametresToEdit? DisplayedRelanceParametres => RelanceParametres?.FirstOrDefault(r => r.RelanceLevel == SelectedRelanceLevel);
        /// <summary>
        /// For example, with Facture and Devis entries and SelectedReportType set to Avoir, this
        /// returns null and DisplayedReportExists returns false.
        /// </summary>
        public BAppCompanyReportToEdit? DisplayedReport => Reports?.FirstOrDefault(r => r.ReportType == SelectedReportType);
        /// <summary>
        /// Comparing with true turns the null from a null Reports into false.
        /// </summary>
        public bool DisplayedReportExists => Reports?.Any(r => r.ReportType == SelectedReportType) == true;

        /// <summary>
        /// The =&gt; makes this a getter, so every read builds a new set of these sixteen document
        /// types instead of reusing a cached one.
        /// </summary>
        private static HashSet<DocumentType> CompanyReportTypes =>
        [
            DocumentType.Facture,
            DocumentType.Devis,
            DocumentType.HonorairesAccessoires,
            DocumentType.RelanceFacture,
            DocumentType.BonCommande,
            DocumentType.BonLivraison,
            DocumentType.BonRetour,
            DocumentType.BonReception,
            DocumentType.Avoir,
            DocumentType.Adhesion,
            DocumentType.CommandeSalarie,
            DocumentType.CommandeScolaire,
            DocumentType.DemandeDevis,
            DocumentType.DemandeDevisFournisseur,
            DocumentType.BonCommandeFournisseur,
            DocumentType.BonReceptionFournisseur
        ];

        /// <summary>
        /// Reads the whole chosen image into memory and stores it in TempObject.Picture as Base64,
        /// which makes the text about four thirds of the file size: a 300 KB image becomes roughly
        /// 400 KB of text.
        /// </summary>
        [RelayCommand]
        private void SelectLogo()
        {
            // Open file dialog to select logo
            var selectedFile = FileDialogService.ShowFileDialogForImage("Selectionner le logo", FileDialogMode.Open);
            // A cancelled dialog returns null, which leaves the current picture as it was.
            if (selectedFile != null)
            {
                var imgByteArray = File.ReadAllBytes(selectedFile.FullName);

                var base64Img = Convert.ToBase64String(imgByteArray);

                TempObject.Picture = base64Img;

                // Picture changed inside TempObject, so the notification is raised on TempObject
                // itself to make bindings that go through it read the values again.
                OnPropertyChanged(nameof(TempObject));
            }

        }

        [RelayCommand(CanExecute = nameof(CanClearLogo))]
        private void ClearLogo()
        {
            TempObject.Picture = null;
            OnPropertyChanged(nameof(TempObject));
        }

        public bool CanClearLogo()
        {
            // A null or empty Picture means there is no logo, so the clear command is disabled.
            return !string.IsNullOrEmpty(TempObject.Picture);
        }

        [RelayCommand(CanExecute = nameof(CanEnterEditNumbering))]
        private void EnterEditNumbering()
        {
            // Fills TempObject from the current selections before edit mode starts, so the form
            // opens showing them.
            TempObject.SelectedDocumentNumberingSettingsId = SelectedDocumentNumberingSettings?.Id;
            TempObject.SelectedDocumentNumberingSettings = SelectedDocumentNumberingSettings;

            // The null-forgiving operators treat the selected mask type and end-of-year policy as
            // set before this command runs.
            TempObject.InvoicingSettingsMaskType = SelectedTempInvoicingSettingsMaskType!.Value;
            TempObject.InvoicingSettingsEndOfYearPolicy = SelectedTempInvoicingSettingsEndOfYearPolicy!.Value;

            // Only the numbering and commercial flags are switched on; every other section's flag
            // is turned off, so just one section can be edited at a time.
            IsNumeroteurEditMode = true;
            IsCommercialEditModeEnabled = true;
            IsParametreEditModeEnabled = false;
            IsProprietesEditModeEnabled = false;
            IsMentionEditModeEnabled = false;
            IsEmailEditModeEnabled = false;
            IsRelanceEditModeEnabled = false;
            IsFacturationEditModeEnabled = false;
            IsRibEditModeEnabled = false;
        }

        /// <summary>
        /// Requires write rights and a numbering edit that is not already running.
        /// </summary>
        public bool CanEnterEditNumbering() => !IsNumeroteurEditMode && UserCanWrite;

        [RelayCommand(CanExecute = nameof(CanSaveNumbering))]
        private async Task SaveNumbering()
        {
            try
            {
                // The four numbering fields go into BaseEditObject before the Put. If the call
                // fails, BaseEditObject still holds them, and because the flag resets below are
                // skipped, the section stays in edit mode.
                BaseEditObject.SelectedDocumentNumberingSettings = TempObject.SelectedDocumentNumberingSettings;
                BaseEditObject.SelectedDocumentNumberingSettingsId = TempObject.SelectedDocumentNumberingSettingsId;
                BaseEditObject.InvoicingSettingsEndOfYearPolicy = TempObject.InvoicingSettingsEndOfYearPolicy;
                BaseEditObject.InvoicingSettingsMaskType = TempObject.InvoicingSettingsMaskType;

                // Set just before the call; the finally block clears it after both success and
                // failure.
                AppState.IsLoading = true;
                // Save company changes
                var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.Put(BaseEditObject));
                result.EnsureIsSuccess();

                IsNumeroteurEditMode = false;
                IsCommercialEditModeEnabled = false;
                IsParametreEditModeEnabled = false;
                IsProprietesEditModeEnabled = false;
                IsMentionEditModeEnabled = false;
                IsEmailEditModeEnabled = false;
                IsRelanceEditModeEnabled = false;
                IsFacturationEditModeEnabled = false;
                IsRibEditModeEnabled = false;

                // Runs only after a successful Put, once all edit flags are off.
                BindViewModel();
            }
            catch (Exception e)
            {
                // Exceptions from the Put or from EnsureIsSuccess end up here; the user sees only
                // the generic message.
                await SnackbarAlert.Instance.ShowMessage(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur,
                    SplitViewContainer);
            }
            finally
            {
                AppState.IsLoading = false;
            }
        }

        /// <summary>
        /// When the project end-date extension flag is set, only a non-blank Prefix is required,
        /// and validation errors are ignored. A null SelectedDocumentNumberingSettings makes this
        /// return false.
        /// </summary>
        public bool CanSaveNumbering() => TempObject.InvoicingProjectExtendEndDateOnNumberingChanged
                                        ? !string.IsNullOrWhiteSpace(TempObject.SelectedDocumentNumberingSettings?.Prefix)
                                        : TempObject.SelectedDocumentNumberingSettings?.HasErrors == false &&
                                            !TempObject.InvoicingSettingsMaskType.HasErrors &&
                                            !TempObject.InvoicingSettingsEndOfYearPolicy.HasErrors;

        [RelayCommand(CanExecute = nameof(CanCancelNumberingEdit))]
        private async Task CancelNumberingEdit()
        {
            // When the user declines, the method returns before anything changes, so the edit goes
            // on.
            var result = await AskCancelEditValidation(Resources.CancelEditCompanyNumbering);
            if (!result)
                return;

            // Copies the saved values back, which undoes only the numbering fields and leaves
            // other sections alone.
            TempObject.SelectedDocumentNumberingSettingsId = BaseEditObject.SelectedDocumentNumberingSettingsId;
            TempObject.SelectedDocumentNumberingSettings = BaseEditObject.SelectedDocumentNumberingSettings;

            TempObject.InvoicingSettingsMaskType = BaseEditObject.InvoicingSettingsMaskType;
            TempObject.InvoicingSettingsEndOfYearPolicy = BaseEditObject.InvoicingSettingsEndOfYearPolicy;

            // In this cancel path BindViewModel runs before the flags are reset, which is the
            // opposite order to SaveNumbering.
            BindViewModel();

            IsNumeroteurEditMode = false;
            IsCommercialEditModeEnabled = false;
            IsParametreEditModeEnabled = false;
            IsProprietesEditModeEnabled = false;
            IsMentionEditModeEnabled = false;
            IsEmailEditModeEnabled = false;
            IsRelanceEditModeEnabled = false;
            IsFacturationEditModeEnabled = false;
            IsRibEditModeEnabled = false;
            OnPropertyChanged(nameof(TempObject));
        }

        public bool CanCancelNumberingEdit()
        {
            // Cancel is offered only when OpNumbering is Update and numbering edit mode is on.
            return OpNumbering == Enums.Database.Operation.Update && IsNumeroteurEditMode;
        }

        /// <summary>
        /// This is a plain auto-property, so assigning it raises no PropertyChanged by itself.
        /// </summary>
        public bool IsNumeroteurEditMode { get; set; }

        /// <summary>
        /// The toolkit drops the Async suffix from the method name, so this becomes
        /// TryGetInfosEntrepriseCommand. UseSiren picks the lookup direction: Siren to Siret and
        /// VAT, or Siret/VAT to Siren.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanGetInfosEntreprise))]
        private async Task TryGetInfosEntrepriseAsync()
        {
            try
            {
                AppState.IsLoading = true;

                if (UseSiren)
                {
                    // With no Siren there is nothing to search, so a warning is shown. Because
                    // this return is inside the try, the finally block still resets IsLoading.
                    if (UseSiren && string.IsNullOrEmpty(TempObject.Siren))
                    {
                        DialogBoxManager.ShowOk(Resources.AtLeastOneIdRequired,
                                            DialogMode.SimpleOk,
                                            MsgBoxType.Warning);
                        return;
                    }

                    // The search returns a list; the emptiness check above makes the
                    // null-forgiving Siren acceptable.
                    var results = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.GetSirenDataSearchAsync(TempObject.Siren!));
                    results.EnsureIsSuccess();

                    // A null list and an empty list are treated the same: an informational message
                    // and no field changes.
                    if (results.Data == null || results.Data.Count == 0)
                    {
                        await SnackbarAlert.Instance.ShowMessage(Resources.InfosEntrepriseEmpty, SnackbarMessageQueue.eInformation,
                            SplitViewContainer, 5000);
                    }
                    else
                    {
                        // Only the first result is used. It is written to both TempObject and
                        // BaseEditObject, so the two agree without a save.
                        TempObject.Siret = results.Data[0].Siret;
                        TempObject.VAT = results.Data[0].TVA;

                        BaseEditObject.Siret = results.Data[0].Siret;
                        BaseEditObject.VAT = results.Data[0].TVA;
                    }
                }
                else
                {
                    // Only a request where both Siret and VAT are empty is blocked. For example,
                    // with Siret empty and VAT filled, the lookup runs and the empty Siret is
                    // passed on, because the ! only silences the compiler.
                    if (!UseSiren && string.IsNullOrEmpty(TempObject.Siret) && string.IsNullOrEmpty(TempObject.VAT))
                    {
                        DialogBoxManager.ShowOk(Resources.AtLeastOneIdRequired,
                                            DialogMode.SimpleOk,
                                            MsgBoxType.Warning);
                        return;
                    }

                    var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.GetSirenDataAsync(TempObject.Siret!, TempObject.VAT!));
                    result.EnsureIsSuccess();

                    // This lookup returns a single object rather than a list, so only null counts
                    // as no result.
                    if (result.Data == null)
                    {
                        await SnackbarAlert.Instance.ShowMessage(Resources.InfosEntrepriseEmpty, SnackbarMessageQueue.eInformation,
                            SplitViewContainer, 5000);
                    }
                    else
                    {
                        // Siren is written to both objects, as in the other branch.
                        TempObject.Siren = result.Data.Siren;
                        BaseEditObject.Siren = result.Data.Siren;
                    }
                }

            }
            catch (Exception e)
            {
                await SnackbarAlert.Instance.ShowMessage(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur,
                    SplitViewContainer);
            }
            finally
            {
                AppState.IsLoading = false;
            }

        }

        public bool CanGetInfosEntreprise()
        {
            return UserCanWrite;
        }

        // Rapports

        [RelayCommand(CanExecute = nameof(CanEditReportInDesigner))]
        private async Task EditReportInDesignerAsync()
        {
            // Fetches the stored report template for SelectedReportType and opens it in a modal
            // designer window. ShowDialog blocks until the window closes, and nothing is saved
            // back from this method.
            try
            {
                var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.GetCompanyReportAsync(SelectedReportType!.Value));
                result.EnsureIsSuccess();

                // Null data is reported with the error message, not the informational one used by
                // the export command.
                if (result.Data is null)
                {
                    SnackbarAlert.Instance.ShowMessageSync(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur, SplitViewContainer);
                    return;
                }

                var reportDesigner = new ReportDesignerWindow(result.Data.Stream!, result.Data.FileName!);
                reportDesigner.ShowDialog();
            }
            catch (Exception ex)
            {
                SnackbarAlert.Instance.ShowMessageSync(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur, SplitViewContainer);
            }
        }

        /// <summary>
        /// Every report command has this same condition: a report type must be selected.
        /// </summary>
        public bool CanEditReportInDesigner() => SelectedReportType != null;

        /// <summary>
        /// Lets the user pick a .frx file, starting in the last report destination folder, and
        /// passes its path to SaveCompanyReport for the selected report type.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanImportReport))]
        private async Task ImportReportAsync()
        {
            try
            {
                var filter = FileDialogService.CreateFilter("Etats", FileExtensions.Frx);
                var selectedFile = FileDialogService.ShowFileDialog(
                    caption: Resources.SelectAReport,
                    fileDialogMode: FileDialogMode.Open,
                    filter: filter ?? string.Empty,
                    initialDirectory: DesktopSettings.LastDestinationPathForReport?.FullName);

                // A cancelled dialog ends the command quietly.
                if (selectedFile is null)
                    return;

                var tcs = new TaskCompletionSource<bool>();

                AddPrintReportMessage.SendAsync((a, c) => tcs.TrySetResult(true));

                // The service receives the file path, not the file contents.
                var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.SaveCompanyReport(SelectedReportType!.Value, selectedFile.FullName));
                result.EnsureIsSuccess();

                SnackbarAlert.Instance.ShowMessageSync(Resources.ReportImported, SnackbarMessageQueue.eInformation, SplitViewContainer);
            }
            catch (Exception e)
            {
                // Only an ApiException whose Response is an ErrorResult with code DataNotFound
                // opens the debug window. Any other exception, such as an IOException, makes the
                // as cast yield null, the comparison fails, and the snackbar is shown.
                if (((e as ApiException)?.Response as ErrorResult)?.ErrorCode == ErrorApi.DataNotFound)
                    DialogBoxManager.ShowDebugWindow(Resources.DefaultErrorMessage, e);
                else
                    SnackbarAlert.Instance.ShowMessageSync(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur, SplitViewContainer);
            }
        }

        public bool CanImportReport() => SelectedReportType != null;

        [RelayCommand(CanExecute = nameof(CanExportReport))]
        private async Task ExportReportAsync()
        {
            try
            {
                // Export fetches the same report that the designer command opens.
                var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.GetCompanyReportAsync(SelectedReportType!.Value));
                result.EnsureIsSuccess();

                // Null data here gets an informational message saying there is no report to
                // export, not an error.
                if (result.Data == null)
                {
                    await SnackbarAlert.Instance.ShowMessage(Resources.CannotExportNullReport, SnackbarMessageQueue.eInformation, SplitViewContainer, 5000);
                    return;
                }

                var filter = FileDialogService.CreateFilter(Resources.Reports_FileType_Name, FileExtensions.Frx);

                // For example, when LastDestinationPathForReport is null, FullName is null, the
                // whitespace test passes, and the dialog opens in the application's base
                // directory.
                var initialDirectory = string.IsNullOrWhiteSpace(DesktopSettings.LastDestinationPathForReport?.FullName)
                    ? AppDomain.CurrentDomain.BaseDirectory
                    : DesktopSettings.LastDestinationPathForReport!.FullName;

                // The server's file name is offered as the default name for the save.
                var selectedFile = FileDialogService.ShowFileDialog(
                        caption: Resources.SaveAs,
                        fileDialogMode: FileDialogMode.Save,
                        filter: filter ?? string.Empty,
                        initialDirectory: initialDirectory,
                        fileName: result.Data.FileName); // Le nom de base


                if (selectedFile is not null)
                {
                    // Null-safe write
                    if (result.Data.Stream is not null)
                    {
                        // Rewinding makes the whole stream get written; a stream that cannot seek
                        // is written from its current position.
                        if (result.Data.Stream.CanSeek)
                            result.Data.Stream.Position = 0;

                        await CompanyReportPathDialogSaveAsync(selectedFile.FullName, result.Data.Stream, Encoding.UTF8);
                    }
                    else
                    {
                        // With no stream, the byte-array overload is still called with zero bytes.
                        await CompanyReportPathDialogSaveAsync(selectedFile.FullName, Array.Empty<byte>());
                    }
                }
            }
            catch (Exception e)
            {
                SnackbarAlert.Instance.ShowMessageSync(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur, SplitViewContainer);
            }
        }

        public bool CanExportReport() => SelectedReportType != null;

        [RelayCommand(CanExecute = nameof(CanDeleteReport))]
        private async Task DeleteReportAsync()
        {
            try
            {
                // This is a synchronous service call, even though the method is async.
                var result = AppState.ServiceProvider.ExecuteUIService(service => service.DeleteCompanyReport(SelectedReportType!.Value));
                result.EnsureIsSuccess();

                // The local entry stays in Reports with both streams set to null, so
                // DisplayedReportExists, which only looks for an entry of that type, is still true
                // afterwards.
                var element = Reports?.FirstOrDefault(r => r.ReportType == SelectedReportType);
                if (element is not null)
                    element.Stream = element.OriginalStream = null;

                SnackbarAlert.Instance.ShowMessageSync(Resources.ReportDeleted, SnackbarMessageQueue.eInformation, SplitViewContainer, 5000);
                // Reports was changed in place rather than replaced, so OnReportsChanged does not
                // run and the notifications are raised by hand.
                OnPropertyChanged(nameof(DisplayedReport));
                OnPropertyChanged(nameof(DisplayedReportExists));
            }
            catch (Exception e)
            {
                SnackbarAlert.Instance.ShowMessageSync(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur, SplitViewContainer);
            }
        }

        public bool CanDeleteReport() => SelectedReportType != null;

        // Emails

        [RelayCommand(CanExecute = nameof(CanEnterEditEmail))]
        private void EnterEditEmail()
        {
            // Only the email flag can become true, and only for users with write rights; for a
            // read-only user every section flag ends up false.
            IsCommercialEditModeEnabled = false;
            IsEmailEditModeEnabled = UserCanWrite;
            IsNumeroteurEditMode = false;
            IsParametreEditModeEnabled = false;
            IsProprietesEditModeEnabled = false;
            IsMentionEditModeEnabled = false;
            IsRelanceEditModeEnabled = false;
            IsFacturationEditModeEnabled = false;
            IsRibEditModeEnabled = false;
        }

        /// <summary>
        /// Depends only on the flag, so a read-only user can run the command, which then just turns
        /// the other sections off.
        /// </summary>
        public bool CanEnterEditEmail() => !IsEmailEditModeEnabled;

        [RelayCommand(CanExecute = nameof(CanSaveEmail))]
        private async Task SaveEmailAsync()
        {
            // Validates every property of TempObject, not only the required ones. On any failure
            // the method returns without a message, and the collected results are not shown.
            List<ValidationResult> validations = [];

            if (!Validator.TryValidateObject(TempObject, new ValidationContext(TempObject), validations, true))
                return;

            try
            {
                if (TempObject is not null && BaseEditObject is not null)
                {
                    // Reports! is evaluated inside the try, so a null Reports is caught and shown
                    // as the generic error. ToList makes a new list holding the same entries.
                    if (Reports!.Any(r => r.ReportType == SelectedReportType))
                    {
                        TempObject.Reports = Reports.ToList();
                    }

                    // Exactly eight email fields are copied; the other sections' fields in
                    // BaseEditObject keep their saved values.
                    BaseEditObject.Email = TempObject.Email;
                    BaseEditObject.EmailServer = TempObject.EmailServer;
                    BaseEditObject.EmailPort = TempObject.EmailPort;
                    BaseEditObject.EmailSecure = TempObject.EmailSecure;
                    BaseEditObject.EmailPassword = TempObject.EmailPassword;
                    BaseEditObject.EmailFrom = TempObject.EmailFrom;
                    BaseEditObject.EmailBodyFormattingPolicy = TempObject.EmailBodyFormattingPolicy;
                    BaseEditObject.EmailSenderPolicyUsed = TempObject.EmailSenderPolicyUsed;

                    // Save user changes
                    AppState.IsLoading = true;
                    var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.Put(BaseEditObject));
                    result.EnsureIsSuccess();

                    // Actualiser
                    BindViewModel();
                }

                // This flag is reset even when the null check above skipped the save.
                IsEmailEditModeEnabled = false;
            }
            catch (Exception e)
            {
                await SnackbarAlert.Instance.ShowMessage(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur,
                    SplitViewContainer);
            }
            finally
            {
                AppState.IsLoading = false;
            }
        }

        public bool CanSaveEmail() => EmailEditFormIsValid();

        /// <summary>
        /// If TempObject is null, the first test already gives false and the rest is skipped. For
        /// example, Port 587 with Email, Server and Password filled gives true, Port 0 gives false,
        /// and EmailFrom is never required.
        /// </summary>
        private bool EmailEditFormIsValid() => !string.IsNullOrEmpty(TempObject?.Email) &&
                                           !string.IsNullOrEmpty(TempObject.EmailServer) &&
                                           TempObject.EmailPort != null && TempObject.EmailPort > 0 &&
                                           !string.IsNullOrEmpty(TempObject.EmailPassword);

        [RelayCommand(CanExecute = nameof(CanCancelEmailEdit))]
        private async Task CancelEmailEdit()
        {
            var result = await AskCancelEditValidation(Resources.CancelEditMails);
            if (!result)
                return;

            // Restores the same eight fields that SaveEmailAsync copies.
            TempObject.Email = BaseEditObject.Email;
            TempObject.EmailServer = BaseEditObject.EmailServer;
            TempObject.EmailPort = BaseEditObject.EmailPort;
            TempObject.EmailSecure = BaseEditObject.EmailSecure;
            TempObject.EmailPassword = BaseEditObject.EmailPassword;
            TempObject.EmailFrom = BaseEditObject.EmailFrom;
            TempObject.EmailBodyFormattingPolicy = BaseEditObject.EmailBodyFormattingPolicy;
            TempObject.EmailSenderPolicyUsed = BaseEditObject.EmailSenderPolicyUsed;

            IsEmailEditModeEnabled = false;
            // If Reports has an entry for the selected type, SelectedReport is taken again from
            // TempObject.Reports.
            if (Reports!.Any(r => r.ReportType == SelectedReportType))
            {
                TempObject.SelectedReport = TempObject.Reports?.FirstOrDefault(r => r.ReportType == SelectedReportType);
            }
        }

        public bool CanCancelEmailEdit() => IsEmailEditModeEnabled;

        // Relances

        [RelayCommand(CanExecute = nameof(CanEnterEditRelance))]
        private void EnterEditRelance()
        {
            IsCommercialEditModeEnabled = false;
            IsEmailEditModeEnabled = false;
            IsNumeroteurEditMode = false;
            IsParametreEditModeEnabled = false;
            IsProprietesEditModeEnabled = false;
            IsMentionEditModeEnabled = false;
            // Only the relance flag can be switched on, and only with write rights.
            IsRelanceEditModeEnabled = UserCanWrite;
            IsFacturationEditModeEnabled = false;
            IsRibEditModeEnabled = false;
        }

        public bool CanEnterEditRelance() => !IsRelanceEditModeEnabled;

        [RelayCommand(CanExecute = nameof(CanSaveRelance))]
        private async Task SaveRelanceAsync()
        {
            List<ValidationResult> validations = [];

            // Each entry is validated with all of its properties; the first invalid one stops the
            // save without a message. This loop runs before the try, so an exception from it
            // reaches no snackbar.
            foreach (var relanceCompanyParametres in TempObject.RelanceParametres)
            {
                var result = Validator.TryValidateObject(relanceCompanyParametres, new ValidationContext(relanceCompanyParametres), validations, true);
                if (!result) { return; }
            }

            // The entry for the current level is used only to decide whether Reports is copied
            // into TempObject.
            var selectedReport = TempObject.RelanceParametres.FirstOrDefault(r => r.RelanceLevel == SelectedRelanceLevel);


            try
            {
                if (selectedReport is not null && Reports!.Any(r => r.ReportType == SelectedReportType))
                {
                    TempObject.Reports = Reports.ToList();
                }

                // The whole relance list replaces BaseEditObject's list before the Put.
                BaseEditObject.RelanceParametres = TempObject.RelanceParametres;
                // Save user changes
                AppState.IsLoading = true;
                var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.Put(BaseEditObject));
                result.EnsureIsSuccess();

                // Actualiser
                BindViewModel();

                IsCommercialEditModeEnabled = false;
                IsEmailEditModeEnabled = false;
                IsNumeroteurEditMode = false;
                IsParametreEditModeEnabled = false;
                IsProprietesEditModeEnabled = false;
                IsMentionEditModeEnabled = false;
                IsRelanceEditModeEnabled = false;
                IsFacturationEditModeEnabled = false;
                IsRibEditModeEnabled = false;
            }
            catch (Exception e)
            {
                await SnackbarAlert.Instance.ShowMessage(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur,
                    SplitViewContainer);
            }
            finally
            {
                AppState.IsLoading = false;
            }
        }

        public bool CanSaveRelance() => TempObject is not null && RelanceIsFormIsValid();

        /// <summary>
        /// Fails only when some entry has DelaisMontantMini of zero or less. For example, entries
        /// with 10 and 0 make Any true, so the form is invalid. A null TempObject or list gives
        /// null, and null != true is true.
        /// </summary>
        private bool RelanceIsFormIsValid() => TempObject?.RelanceParametres?.Any(r => r.DelaisMontantMini <= 0) != true;

        [RelayCommand(CanExecute = nameof(CanCancelRelanceEdit))]
        private async Task CancelRelanceEdit()
        {
            var result = await AskCancelEditValidation(Resources.CancelEditRelances);
            if (!result)
                return;

            // Restores the whole relance list from BaseEditObject.
            TempObject.RelanceParametres = BaseEditObject.RelanceParametres;


            if (Reports!.Any(r => r.ReportType == SelectedReportType))
            {
                TempObject.SelectedReport = TempObject.Reports?.FirstOrDefault(r => r.ReportType == SelectedReportType);
            }

            IsCommercialEditModeEnabled = false;
            IsEmailEditModeEnabled = false;
            IsNumeroteurEditMode = false;
            IsParametreEditModeEnabled = false;
            IsProprietesEditModeEnabled = false;
            IsMentionEditModeEnabled = false;
            IsRelanceEditModeEnabled = false;
            IsFacturationEditModeEnabled = false;
            IsRibEditModeEnabled = false;
        }

        public bool CanCancelRelanceEdit() => IsRelanceEditModeEnabled;

        // Facturation
        [RelayCommand(CanExecute = nameof(CanEnterEditFacturationParametre))]
        private void EnterEditFacturationParametre()
        {
            IsCommercialEditModeEnabled = false;
            IsEmailEditModeEnabled = false;
            IsNumeroteurEditMode = false;
            IsParametreEditModeEnabled = false;
            IsProprietesEditModeEnabled = false;
            IsMentionEditModeEnabled = false;
            IsRelanceEditModeEnabled = false;
            // Only the facturation flag can be switched on, and only with write rights.
            IsFacturationEditModeEnabled = UserCanWrite;
            IsRibEditModeEnabled = false;
        }

        public bool CanEnterEditFacturationParametre() => !IsFacturationEditModeEnabled;

        [RelayCommand(CanExecute = nameof(CanSaveFacturationParametre))]
        private async Task SaveFacturationParametreAsync()
        {
            try
            {
                // The CanExecute check is repeated here; when it fails, nothing is saved and edit
                // mode stays on.
                if (FacturationParametreIsFormIsValid())
                {
                    if (Reports!.Any(r => r.ReportType == SelectedReportType))
                    {
                        TempObject.Reports = Reports.ToList();
                    }

                    // Only FacturationSettings is copied into BaseEditObject, as a single object.
                    BaseEditObject.FacturationSettings = TempObject.FacturationSettings;

                    // Save user changes
                    AppState.IsLoading = true;
                    var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.Put(BaseEditObject));
                    result.EnsureIsSuccess();

                    // Actualiser
                    BindViewModel();

                    IsCommercialEditModeEnabled = false;
                    IsEmailEditModeEnabled = false;
                    IsNumeroteurEditMode = false;
                    IsParametreEditModeEnabled = false;
                    IsProprietesEditModeEnabled = false;
                    IsMentionEditModeEnabled = false;
                    IsRelanceEditModeEnabled = false;
                    IsFacturationEditModeEnabled = false;
                    IsRibEditModeEnabled = false;
                }

            }
            catch (Exception e)
            {
                await SnackbarAlert.Instance.ShowMessage(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur,
                    SplitViewContainer);
            }
            finally
            {
                AppState.IsLoading = false;
            }
        }

        public bool CanSaveFacturationParametre() => TempObject is not null && FacturationParametreIsFormIsValid();

        /// <summary>
        /// Requires FacturationSettings to exist and both validity delays to be free of errors.
        /// </summary>
        private bool FacturationParametreIsFormIsValid() => TempObject?.FacturationSettings is not null &&
                   !TempObject.FacturationSettings.DevisValidityDelay.HasErrors &&
                   !TempObject.FacturationSettings.FacturationValidityDelay.HasErrors;

        [RelayCommand(CanExecute = nameof(CanCancelFacturationParametreEdit))]
        private async Task CancelFacturationParametreEdit()
        {
            var result = await AskCancelEditValidation(Resources.CancelEditFacturationParametres);
            if (!result)
                return;

            // Restores the saved FacturationSettings object.
            TempObject.FacturationSettings = BaseEditObject.FacturationSettings;


            if (Reports!.Any(r => r.ReportType == SelectedReportType))
            {
                TempObject.SelectedReport = TempObject.Reports?.FirstOrDefault(r => r.ReportType == SelectedReportType);
            }

            IsCommercialEditModeEnabled = false;
            IsEmailEditModeEnabled = false;
            IsNumeroteurEditMode = false;
            IsParametreEditModeEnabled = false;
            IsProprietesEditModeEnabled = false;
            IsMentionEditModeEnabled = false;
            IsRelanceEditModeEnabled = false;
            IsFacturationEditModeEnabled = false;
            IsRibEditModeEnabled = false;
        }

        public bool CanCancelFacturationParametreEdit() => IsFacturationEditModeEnabled;

        // Types Contrats

        [RelayCommand]
        private async Task LoadTypesContratsAsync()
        {
            // The selection is cleared before reloading so it cannot point at a row from the old
            // list.
            SelectedTypeContrat = null;
            await LoadResourcesAsync(service => service.GetTypesContratsForCompanyAsync(Id));
            // Both objects are notified because LoadResourcesAsync may have refreshed either one.
            OnPropertyChanged(nameof(TempObject));
            OnPropertyChanged(nameof(BaseEditObject));
        }

        [RelayCommand]
        private void AddTypeContrat()
        {
            // Creates the list if it is missing, then puts a blank contract type at index 0 so it
            // appears first. No service call happens until a save.
            TempObject.TypesContrats ??= [];
            TempObject.TypesContrats.Insert(0, new BTypeContratToEdit());
        }

        [RelayCommand]
        private void EditTypeContrat(BTypeContratToEdit? typeContrat)
        {
            // The same row goes into both selections used by the edit view.
            SelectedTypeContrat = typeContrat;
            SelectedTypeContratTempUserActivity = typeContrat;
        }

        [RelayCommand]
        private async Task DeleteTypeContratAsync(BTypeContratToEdit? typeContrat)
        {
            // A null command parameter does nothing.
            if (typeContrat == null)
                return;

            // Both selections are cleared before the delete so neither one still points at the
            // removed row.
            if (typeContrat == SelectedTypeContrat)
            {
                SelectedTypeContrat = null;
            }

            if (typeContrat == SelectedTypeContratTempUserActivity)
            {
                SelectedTypeContratTempUserActivity = null;
            }

            // When TempObject.TypesContrats is null, a new empty list is passed in its place.
            await DeleteResourceAsync(service => service.DeleteTypeContratForCompanyAsync(typeContrat.Id), TempObject.TypesContrats ?? [], typeContrat);
        }

        // RIBs

        [RelayCommand]
        private void AddRib()
        {
            // Inserts a blank RIB at the top, then rebuilds OldRIBs from copies of every RIB, the
            // new one included.
            TempObject.RIBs ??= [];
            TempObject.RIBs.Insert(0, new BAppCompanyRIBToEdit());
            TempObject.OldRIBs = [];
            TempObject.RIBs.ForEach(r => TempObject.OldRIBs.Add(r.CopyInNewInstance()!));
        }

        /// <summary>
        /// Enabling depends on SelectedLegalEntity, not on the RIB passed as parameter.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanEditRib))]
        private void EditRib(BAppCompanyRIBToEdit? rib)
        {
            SelectedRib = rib;
            LegalEntityRibTempActivity = rib;
        }

        private bool CanEditRib() => SelectedLegalEntity != null;

        /// <summary>
        /// CanDeleteRib checks SelectedRib, while the RIB deleted is the command parameter; the two
        /// can be different rows.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanDeleteRib))]
        private async Task DeleteRibAsync(BAppCompanyRIBToEdit? rib)
        {
            if (rib == null)
                return;

            if (rib == SelectedRib)
            {
                SelectedRib = null;
            }

            if (rib == LegalEntityRibTempActivity)
            {
                LegalEntityRibTempActivity = null;
            }

            // TempObject.RIBs is assumed to be non-null here.
            await DeleteResourceAsync(service => service.DeleteCompanyAppRIBAsync(rib.Id), TempObject.RIBs!, rib);
        }

        private bool CanDeleteRib() => SelectedRib != null;

        /// <summary>
        /// Has no RelayCommand attribute, so the toolkit generates no command for it.
        /// </summary>
        private async Task LoadRibsAsync()
        {
            SelectedRib = null;
            await LoadResourcesAsync(service => service.GetCompanyAppRIBAsync(Id));
            OnPropertyChanged(nameof(TempObject));
            OnPropertyChanged(nameof(BaseEditObject));
        }

        public bool IsParametreEditModeEnabled { get; set; }

        /// <summary>
        /// Predicate used to filter reports; a null item compares a null ReportType with
        /// SelectedDocumentType.
        /// </summary>
        public bool FilterReportByDocumentType(BAppCompanyReportToEdit? item) => SelectedDocumentType == item?.ReportType;

        /// <summary>
        /// Replaces the whole file tree with the server copy, which drops any file changes not yet
        /// saved.
        /// </summary>
        [RelayCommand]
        private async Task LoadCompanyAppFilesAsync()
        {
            try
            {
                AppState.IsLoading = true;
                SelectedCompanyAppFile = null;

                var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.GetCompanyAppFileAsync(Id));
                result.EnsureIsSuccess();

                TempObject.CompanyAppFileExplorer = new RootExplorer { Files = result.Data };

                OnPropertyChanged(nameof(TempObject));
                OnPropertyChanged(nameof(BaseEditObject));
            }
            catch (Exception e)
            {
                SnackbarAlert.Instance.ShowMessageSync(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur, SplitViewContainer);
            }
            finally
            {
                AppState.IsLoading = false;
            }
        }

        [RelayCommand]
        private void AddCompanyAppFile()
        {
            // Creates the explorer and its file list when they are missing, so the insert below
            // always has a list to use.
            TempObject.CompanyAppFileExplorer ??= new RootExplorer();
            TempObject.CompanyAppFileExplorer.Files ??= [];

            // The new placeholder file is inserted at the root, not inside a folder, so the
            // folder lookup in DeleteCompanyAppFileAsync cannot find it. It has an
            // empty body and a .txt extension.
            TempObject.CompanyAppFileExplorer.Files.Insert(0, new FileExplorer()
            {
                IsDirectory = false,
                Name = Resources.BlankFilename,
                Data = "",
                Extension = ".txt"
            });

            // The new placeholder is at index 0, so First selects it.
            SelectedCompanyAppFile = TempObject.CompanyAppFileExplorer.Files.First();
        }


        [RelayCommand]
        private void EditCompanyAppFile()
        {
            // Marks the selected file as the one being edited, with no copy made.
            CompanyAppFileTempActivity = SelectedCompanyAppFile;
        }

        [RelayCommand]
        private async Task DeleteCompanyAppFileAsync()
        {
            // These early returns happen before IsLoading is set, so there is nothing to reset.
            if (SelectedCompanyAppFile == null || TempObject.CompanyAppFileExplorer is null || AppState.CurrentCompany is null)
                return;

            AppState.IsLoading = true;

            // The selection is copied into a local variable so later changes to
            // SelectedCompanyAppFile do not affect this delete.
            var selected = SelectedCompanyAppFile;

            // Clears the edit activity when it refers to the same Id as the file being deleted.
            if (CompanyAppFileTempActivity?.Id == selected.Id)
                CompanyAppFileTempActivity = null;

            // This matches the folder by CategoryCode against the file's CategoryCode, as the drop
            // and open paths do.
            var folder = TempObject.CompanyAppFileExplorer.Files?.FirstOrDefault(f => f.IsDirectory && f.CategoryCode == selected.CategoryCode);

            // With no matching folder, IsLoading is reset here by hand because this method has no
            // finally block.
            if (folder == null)
            {
                AppState.IsLoading = false;
                return;
            }

            // Only the folder's direct children are searched; when the file is not found, the save
            // below still runs.
            var file = folder.Files?.FirstOrDefault(f => selected.Id == f.Id);

            if (file != null)
                folder.Files!.Remove(file);

            // SaveCompanyAppFilesAsync catches its own errors and returns false, so the result is
            // checked here instead of catching an exception.
            var isSaved = await SaveCompanyAppFilesAsync(); // met à jour la base sur le serveur

            // On annule les changements sur le model editable
            if (!isSaved)
            {
                // Reloading from the server throws away the local removal, and its finally block
                // resets IsLoading.
                await LoadCompanyAppFilesAsync();
                return;
            }

            // Une fois sauvegardé, mettre à jour le cache local
            await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.SaveCompanyAppFileOnPc(AppState.CurrentCompany.Id, TempObject.CompanyAppFileExplorer!.Files!)).DiscardResultIfSuccess();

            AppState.IsLoading = false;
        }

        /// <summary>
        /// Sends the selected file to the document manager view model obtained from the service
        /// provider; GetRequiredService throws if that type is not registered. Errors are only
        /// written to the log, not shown to the user.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanOpenFile))]
        private async Task OpenFileAsync()
        {
            try
            {
                var vm = AppState.ServiceProvider.GetRequiredService<DocumentManagerViewModel>();

                foreach (var explorer in TempObject.CompanyAppFileExplorer?.Files ?? [])
                {
                    // Parent links are rebuilt first so the document manager can walk up from the
                    // file.
                    await ReconstructFileParents(explorer);
                }
                // The folder is found by the selected file's CategoryCode and the file by Id among
                // that folder's direct children; if either is missing the method returns.
                var folder = TempObject.CompanyAppFileExplorer?.Files?.FirstOrDefault(f => f.IsDirectory && f.CategoryCode == SelectedCompanyAppFile!.CategoryCode);
                var file = folder?.Files?.FirstOrDefault(f => f.Id == SelectedCompanyAppFile!.Id);
                if (file == null) return;
                // The manager gets a root containing only that one folder.
                vm.CurrentRootExplorer = new RootExplorer { Files = [folder!] };

                vm.CurrentFileExplorer = file;
                string? codeTarget = vm.SelectDestinationAppFileExplorerItem(file);
                await vm.OpenFileExplorerFileWhereIAm(file, codeTarget);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);

            }
        }

        /// <summary>
        /// Rebuilds Parent links depth first. Each child is processed before its Parent is set,
        /// because the recursive call ends by setting that child's Parent to null. For folder A
        /// holding file B: the call for B sets B.Parent to null, the loop in A then sets B.Parent
        /// to A, and finally A.Parent becomes null. Nothing here actually waits, so the whole walk
        /// finishes synchronously.
        /// </summary>
        private async Task ReconstructFileParents(FileExplorer file)
        {
            foreach (var fileExplorer in file.Files ?? [])
            {
                await ReconstructFileParents(fileExplorer);
                fileExplorer.Parent = file;
            }

            file.Parent = null;
        }

        public bool CanOpenFile() => SelectedCompanyAppFile != null;

        private async Task<bool> SaveCompanyAppFilesAsync()
        {
            try
            {
                AppState.IsLoading = true;

                // The whole explorer tree is written into BaseEditObject and sent with a full Put
                // of the company.
                BaseEditObject.CompanyAppFile = TempObject.CompanyAppFileExplorer;

                var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.Put(BaseEditObject));
                result.EnsureIsSuccess();
                return true;
            }
            catch (Exception e)
            {
                await SnackbarAlert.Instance.ShowMessage(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur,
                    SplitViewContainer);
                // Errors are turned into false so the caller can decide whether to roll back.
                return false;
            }
            finally
            {
                AppState.IsLoading = false;
            }
        }

        /// <summary>
        /// Drag-and-drop handler: moves the selected file between top-level folders matched by
        /// CategoryCode. The move changes only TempObject's tree and makes no service call.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            var targetFolder = dropInfo.TargetItem as FileExplorer;
            // Despite its name, fromFolder holds the selected file, which is what gets moved.
            var fromFolder = SelectedCompanyAppFile;

            // The drop target must be a directory, and there must be a selection.
            if (targetFolder == null || !targetFolder.IsDirectory || fromFolder?.Id == null)
                return;

            // Both folders are looked up by CategoryCode among the top-level entries only, and the
            // file is found by Id inside the source folder.
            var fromFolderExplorer = TempObject?.CompanyAppFileExplorer?.Files?.FirstOrDefault(c => c != null && c.IsDirectory && c.CategoryCode == fromFolder.CategoryCode);
            var targetFolderExplorer = TempObject?.CompanyAppFileExplorer?.Files?.FirstOrDefault(c => c != null && c.IsDirectory && c.CategoryCode == targetFolder.CategoryCode);
            var fileExplorerToMove = fromFolderExplorer?.Files?.FirstOrDefault(w => w.Id == fromFolder.Id);

            if (fromFolderExplorer == null || targetFolderExplorer == null || fileExplorerToMove == null)
                return;

            // If the removal fails, the add is skipped so the file is not placed twice. Dropping
            // onto the file's own folder removes it and adds it back at the end.
            if (!fromFolderExplorer.Files!.Remove(fileExplorerToMove))
                return;

            targetFolderExplorer.Files ??= [];

            targetFolderExplorer.Files.Add(fileExplorerToMove);

            // The moved entry becomes the selection again.
            SelectedCompanyAppFile = fileExplorerToMove;
        }

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // Only file entries can be dragged; folders and other item types leave the drop info
            // untouched.
            if (dropInfo.DragInfo.SourceItem is null || dropInfo.DragInfo.SourceItem is not FileExplorer sender || !sender.IsFile)
                return;

            // NotHandled becomes true only when the target collection is an ArrayList that
            // contains the target item; in every other case it is false.
            dropInfo.NotHandled = dropInfo.TargetCollection is ArrayList a && a.Contains(dropInfo.TargetItem);
            // Once past the guard, every drag over a target shows a Move effect and a highlight
            // adorner.
            dropInfo.Effects = DragDropEffects.Move;
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        }

        [RelayCommand]
        private async Task LoadMembersAsync()
        {
            try
            {
                AppState.IsLoading = true;

                // The lookup uses AppState.CurrentCompany rather than Id; a null CurrentCompany
                // throws inside the try and is shown as the generic error.
                var result = await AppState.ServiceProvider.ExecuteUIServiceAsync(service => service.GetCompanyMembers(AppState.CurrentCompany!.Id));
                result.EnsureIsSuccess();

                // The whole list is replaced with the server result.
                Members = result.Data;
            }
            catch (Exception e)
            {
                SnackbarAlert.Instance.ShowMessageSync(Resources.DefaultErrorMessage, SnackbarMessageQueue.eErreur, SplitViewContainer);
            }
            finally
            {
                AppState.IsLoading = false;
            }
        }
    }
}
