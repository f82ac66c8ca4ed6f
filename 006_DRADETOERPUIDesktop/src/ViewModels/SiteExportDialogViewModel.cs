/*
 * Shows a dialog where the user picks one of four site export types, then writes the
 * server-produced CSV to a file of their choice. The four ExportType_* booleans are views over the
 * single ExportType field, which lets radio buttons bind to them. Validate asks for a target path,
 * sends the current company and the chosen type to the service, writes the returned lines, opens
 * the file and closes the dialog. Cancel closes the dialog without exporting.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class SiteExportDialogViewModel : ERPViewModelBase, IDialogResultable<Object>
    {
        private readonly IERPService _service;
        /// <summary>
        /// Holds the selection behind all four ExportType_* flags. It starts at the enum's default
        /// value until a setter changes it, and it is sent unchanged in the export request.
        /// </summary>
        private SiteExportType ExportType;
        private readonly ERPAccountStore _accountStore;

        public override string? Title => "Export des sites";
        public override string? IconKey => "FileTableOutline";
        public override string? Subtitle => "Choix du type d'export";

        /// <summary>
        /// The four ExportType_* properties act as one radio group. Each getter compares the shared
        /// field, and a setter only reacts to true, so unchecking one leaves the selection
        /// unchanged. All four notifications are raised because one selection changes what the
        /// other three getters return.
        /// </summary>
        public bool ExportType_Tous
        {
            get => ExportType == SiteExportType.Tous;
            set
            {
                if (value)
                {
                    ExportType = SiteExportType.Tous;
                    OnPropertyChanged(nameof(ExportType_Tous));
                    OnPropertyChanged(nameof(ExportType_CE_Cloche));
                    OnPropertyChanged(nameof(ExportType_CE_Paratonnerre));
                    OnPropertyChanged(nameof(ExportType_CE_ClocheEtParatonnerre));
                }
            }
        }
        public bool ExportType_CE_Cloche
        {
            get => ExportType == SiteExportType.CE_Cloche;
            set
            {
                if (value)
                {
                    ExportType = SiteExportType.CE_Cloche;
                    OnPropertyChanged(nameof(ExportType_Tous));
                    OnPropertyChanged(nameof(ExportType_CE_Cloche));
                    OnPropertyChanged(nameof(ExportType_CE_Paratonnerre));
                    OnPropertyChanged(nameof(ExportType_CE_ClocheEtParatonnerre));
                }
            }
        }
        public bool ExportType_CE_Paratonnerre
        {
            get => ExportType == SiteExportType.CE_Paratonnerre;
            set
            {
                if (value)
                {
                    ExportType = SiteExportType.CE_Paratonnerre;
                    OnPropertyChanged(nameof(ExportType_Tous));
                    OnPropertyChanged(nameof(ExportType_CE_Cloche));
                    OnPropertyChanged(nameof(ExportType_CE_Paratonnerre));
                    OnPropertyChanged(nameof(ExportType_CE_ClocheEtParatonnerre));
                }
            }
        }
        public bool ExportType_CE_ClocheEtParatonnerre
        {
            get => ExportType == SiteExportType.CE_ClocheEtParatonnerre;
            set
            {
                if (value)
                {
                    ExportType = SiteExportType.CE_ClocheEtParatonnerre;
                    OnPropertyChanged(nameof(ExportType_Tous));
                    OnPropertyChanged(nameof(ExportType_CE_Cloche));
                    OnPropertyChanged(nameof(ExportType_CE_Paratonnerre));
                    OnPropertyChanged(nameof(ExportType_CE_ClocheEtParatonnerre));
                }
            }
        }


        #region IDialogResultable

        public object? Result { get; set; }
        /// <summary>
        /// Defaults to a no-op, so Validate and Cancel close nothing until the hosting dialog
        /// assigns it.
        /// </summary>
        public Action CloseAction { get; set; } = () => { };

        #endregion
        #region Propriétés supplémentaires

        [ObservableProperty]
        private bool? isReadOnly = false;

        #endregion

        #region Constructeur

        public SiteExportDialogViewModel(
            IAppLogger appLogger,
            IDesktopUIService uiService,
            IERPService service,
            ERPAccountStore accountStore) : base(appLogger, uiService)
        {
            _service = service;
            _accountStore = accountStore;

            OnPropertyChanged(nameof(ExportType_Tous));
            OnPropertyChanged(nameof(ExportType_CE_Cloche));
            OnPropertyChanged(nameof(ExportType_CE_Paratonnerre));
            OnPropertyChanged(nameof(ExportType_CE_ClocheEtParatonnerre));
        }
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Raised again after base initialization so the radio group shows the current
            // ExportType.
            OnPropertyChanged(nameof(ExportType_Tous));
            OnPropertyChanged(nameof(ExportType_CE_Cloche));
            OnPropertyChanged(nameof(ExportType_CE_Paratonnerre));
            OnPropertyChanged(nameof(ExportType_CE_ClocheEtParatonnerre));

        }

        #endregion

        #region Commandes personnalisées
        protected override void RefreshCommandsState() { }

        /// <summary>
        /// Both commands are always enabled, so RefreshCommandsState has nothing to update.
        /// </summary>
        private bool CanValidate()
            => true;
        [RelayCommand(CanExecute = nameof(CanValidate))]
        private async Task Validate()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "Csv (*.csv)|*.csv",
                Title = "Sélectionner le fichier d'export"
            };
            // ShowDialog returns a nullable bool. Only an explicit true, meaning a file was
            // chosen, goes on to the export.
            if (dialog.ShowDialog() == true)
            {
                // A missing current company becomes 0 through GetValueOrDefault. The default token
                // means this dialog cannot cancel the call.
                var apiResult = await _service.Sites_ExportCsvAsync(
                    new SitesExportCsvRequest
                    {
                        CompanyId = _accountStore.CurrentCompanyId.GetValueOrDefault(),
                        ExportType = ExportType
                    }, default);
                // If the result, its data or its lines are null or empty, nothing is written and
                // the dialog stays open.
                if (apiResult != null && apiResult.Data != null && apiResult.Data.CsvLines != null && apiResult.Data.CsvLines.Any())
                {
                    // Each returned string becomes one line. An existing file is overwritten, and
                    // Encoding.UTF8 writes a byte-order mark.
                    File.WriteAllLines(dialog.FileName, apiResult.Data.CsvLines, Encoding.UTF8);

                    // With UseShellExecute, the CSV opens in the application associated with .csv.
                    // The dialog closes only after that.
                    Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });

                    CloseAction();
                }
            }
        }
        private bool CanCancel()
            => true;
        [RelayCommand(CanExecute = nameof(CanCancel))]
        private void Cancel()
            => CloseAction();
        #endregion
    }
}
