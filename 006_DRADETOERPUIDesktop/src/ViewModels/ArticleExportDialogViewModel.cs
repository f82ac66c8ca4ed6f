/*
 * Lets the user choose whether inactive articles are included and where to save, then asks the ERP
 * service for the current company's article export as CSV lines. It writes those lines to the
 * chosen file as UTF-8, opens the file with the shell and closes the dialog. Closing goes through
 * CloseAction, which the dialog host can replace.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class ArticleExportDialogViewModel : ERPViewModelBase, HandyControl.Tools.Extension.IDialogResultable<object>
{
    private readonly IERPService              _service;
    private readonly ERPAccountStore          _accountStore;

    public override string Title => "Export des articles";
    public override string IconKey => "FileTableOutline";
    public override string? Subtitle => "Choix du type d'export";

    public object? Result { get; set; }
    /// <summary>
    /// Defaults to an empty delegate so Validate and Cancel can invoke it even when no host has set
    /// it.
    /// </summary>
    public Action CloseAction { get; set; } = () => { };

    [ObservableProperty]
    private bool? isReadOnly = false;

    [ObservableProperty]
    private bool? exportInactives = false;

    public ArticleExportDialogViewModel(
        IAppLogger appLogger, 
        IDesktopUIService uiService,
        IERPService service,
        ERPAccountStore accountStore) : base(appLogger, uiService)
    {
        _service = service;
        _accountStore = accountStore;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
    }

    protected override void RefreshCommandsState() { }

    private bool CanValidate() => true;
    [RelayCommand(CanExecute = nameof(CanValidate))]
    private async Task Validate()
    {
        SaveFileDialog dialog = new() { Filter = "Csv (*.csv)|*.csv", Title = "Sélectionner le fichier d'export" };

        // ShowDialog returns a nullable bool, and GetValueOrDefault turns a cancelled or null
        // result into false, so no export is requested unless the user confirmed a path.
        if (dialog.ShowDialog().GetValueOrDefault())
        {
            // A missing company id is sent as 0 rather than null. ExportInactives goes to the
            // request's own flag; an unticked (or null) box leaves inactive articles out.
            ApiResult<ArticlesExportCsvResponse>? getFullPackage = await _service.Articles_ExportCsvAsync(new() { CompanyId = _accountStore.CurrentCompanyId.GetValueOrDefault(), ExportInactives = ExportInactives.GetValueOrDefault() }, default);
            // A null result, null data or zero lines writes no file and leaves the dialog open.
            if (getFullPackage?.Data?.CsvLines != null && getFullPackage.Data.CsvLines.Any())
            {
                // WriteAllLines replaces any existing file at the chosen path.
                System.IO.File.WriteAllLines(dialog.FileName, getFullPackage.Data.CsvLines, Encoding.UTF8);

                // UseShellExecute lets the operating system open the CSV with the program
                // associated with its extension, instead of trying to run it as an executable.
                var psi = new ProcessStartInfo(dialog.FileName) { UseShellExecute = true };
                Process.Start(psi);
                // The dialog closes only after the file has been written and opened.
                CloseAction.Invoke();
            }
        }
    }
    private bool CanCancel() => true;
    [RelayCommand(CanExecute = nameof(CanCancel))] private void Cancel() => CloseAction.Invoke();
}
