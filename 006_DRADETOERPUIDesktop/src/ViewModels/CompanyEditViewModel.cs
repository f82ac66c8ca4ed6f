/*
 * A WPF edit form for a company record that loads the company and its related settings through the
 * ERP service and keeps several derived views in step with the selected document type.
 * LoadEntityCoreAsync refreshes the entity itself, and the other loaders each read ItemToEdit.Id,
 * so they only fetch anything once the entity has an Id. SelectedDocumentType is the shared key:
 * changing it raises change notifications for the numbering, report, reminder and billing views
 * that depend on it. Text commands insert bracketed placeholder tokens into a TextBox, and
 * MapPapiToCompany copies company-registry data into the entity.
 */
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Services.PAPIs;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Controls;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GongSolutions.Wpf.DragDrop;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class CompanyEditViewModel : ERPFormViewModelBase<BAppCompanyToEdit>, IDropTarget
    {
        /// <summary>
        /// Starts true, so only active documents are shown until the user changes the filter.
        /// </summary>
        private bool filterOnlyActiveDocuments = true;

        public bool FilterOnlyActiveDocuments
        {
            get => this.filterOnlyActiveDocuments; set
            {
                this.filterOnlyActiveDocuments = value;
                this.OnPropertyChanged("FilterOnlyActiveDocuments");
                // Every assignment, even of the same value, raises the change and starts a reload
                // of the files. The returned task is not awaited, so the setter returns before the
                // reload finishes.
                this.LoadCompanyAppFilesCommand.ExecuteAsync(null);
            }
        }

        private bool filterTypesContratsActifs = true;

        /// <summary>
        /// Only the registry service is kept here; the other dependencies and the entity are passed
        /// to the base form.
        /// </summary>
        public CompanyEditViewModel(IAppLogger appLogger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore, BAppCompanyToEdit instance, IPAPICompanyService pAPICompanyService) : base(appLogger, uiService, service, accountStore, instance)
        {
            this.pAPICompanyService = pAPICompanyService;
        }

        protected override void RefreshCommandsState()
        {
            // Calls the base first so the shared commands are updated before this form's commands
            // for logo, registry lookup, token insertion and the email, reminder and billing edit
            // cycles.
            base.RefreshCommandsState();
            this.SelectLogoCommand.NotifyCanExecuteChanged();
            this.ClearLogoCommand.NotifyCanExecuteChanged();
            this.TryGetInfosEntrepriseCommand.NotifyCanExecuteChanged();
            this.InsertChampFactureNumCommand.NotifyCanExecuteChanged();
            this.EnterEditEmailCommand.NotifyCanExecuteChanged();
            this.SaveEmailCommand.NotifyCanExecuteChanged();
            this.CancelEmailEditCommand.NotifyCanExecuteChanged();
            this.EnterEditRelanceCommand.NotifyCanExecuteChanged();
            this.SaveRelanceCommand.NotifyCanExecuteChanged();
            this.CancelRelanceEditCommand.NotifyCanExecuteChanged();
            this.EnterEditFacturationParametreCommand.NotifyCanExecuteChanged();
            this.SaveFacturationParametreCommand.NotifyCanExecuteChanged();
            this.CancelFacturationParametreEditCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Each get of these properties builds a new RelayCommand. Each one passes its bracketed
        /// token and the TextBox given as parameter to InsertText.
        /// </summary>
        public RelayCommand<TextBox> InsertChampFactureNumCommand => new RelayCommand<TextBox>((TextBox tbx) =>
        {
            this.InsertText(tbx, "[NUM_DOC]");
        });

        public RelayCommand<TextBox> InsertChampDateDocumentCommand => new RelayCommand<TextBox>((TextBox tbx) =>
        {
            this.InsertText(tbx, "[DATE_DOC]");
        });

        public RelayCommand<TextBox> InsertChampSiteNomCommand => new RelayCommand<TextBox>((TextBox tbx) =>
        {
            this.InsertText(tbx, "[SITE_NOM]");
        });

        public RelayCommand<TextBox> InsertChampSiteCPCommand => new RelayCommand<TextBox>((TextBox tbx) =>
        {
            this.InsertText(tbx, "[SITE_CODEPOSTAL]");
        });

        protected override void OnItemToEditPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnItemToEditPropertyChanged(e);

            // Only changes to Logo_Data or Siret re-evaluate the command states; other property
            // names go to the base handler alone.
            if (e.PropertyName == "Logo_Data" || e.PropertyName == "Siret")
            {
                this.RefreshCommandsState();
            }
        }

        protected override async Task<BAppCompanyToEdit?> LoadEntityCoreAsync()
        {
            // The fetch only happens for a saved company (Id > 0). For example, a new company with
            // Id 0 or null makes no call, so result stays null and the current instance is
            // returned.
            ApiResult<BAppCompanyToEdit?>? result = this.ItemToEdit?.Id > 0 ? await this._service.Company_GetForEditAsync(this.ItemToEdit.Id!.Value) : null;

            // The current instance is also kept when the call fails or returns no data.
            if (result != null && this.HandleApiResult(result) && result.Data != null)
            {
                return result.Data;
            }

            return this.ItemToEdit;
        }

        protected void LoadDocumentTypes()
        {
            this.DocumentTypes = DocumentType_GetAll();

            // Uses the enum value of the first entry, or null when the list is null or empty.
            // Going through the property raises the dependent notifications.
            this.SelectedDocumentType = this.DocumentTypes?.FirstOrDefault()?.Item1;
        }

        protected async Task LoadDepartementsConfigurationAsync()
        {
            if (this.ItemToEdit != null)
            {
                if (this.ItemToEdit.Id != null)
                {
                    ApiResult<List<BDepartementConfigurationToEdit>?>? departementsConfiguration = await this._service.DepartementConfigurations_GetAllToEdit(this.ItemToEdit.Id.Value, default);

                    if (departementsConfiguration != null && this.HandleApiResult(departementsConfiguration) && departementsConfiguration.Data != null)
                    {
                        this.DepartementsConfiguration = departementsConfiguration.Data;

                        // Colours that have just been loaded are marked as unmodified, so only
                        // later edits count as changes.
                        this.DepartementsConfiguration.ForEach(o => o.HexColorModified = false);
                    }
                }
            }
        }

        protected async Task LoadNumberingsAsync()
        {
            // CompanyId is null when there is no entity, and the search is then sent without a
            // company filter.
            ApiResult<NumberingSearchResponse?>? numberingSearchResult = await this._service.Numbering_Search(new NumberingSearchRequest()
            {
                CompanyId = this.ItemToEdit?.Id
            }, default);

            if (numberingSearchResult != null && this.HandleApiResult(numberingSearchResult) && numberingSearchResult.Data != null && numberingSearchResult.Data.Items != null)
            {
                List<BAppNumberingToEdit> numberings = new List<BAppNumberingToEdit>();

                foreach (Fenvanex.Framework.Net.Core.Model.DTO.AppNumberingToList numbering in numberingSearchResult.Data.Items)
                {
                    // The search only returns list items, so each one with a positive Id is loaded
                    // again in its editable form, one call per item. Items whose call fails are
                    // left out without stopping the loop.
                    if (numbering.Id > 0)
                    {
                        ApiResult<BAppNumberingToEdit?>? result = await this._service.Numbering_GetForEdit(numbering.Id.Value);

                        if (result != null && this.HandleApiResult(result) && result.Data != null)
                        {
                            numberings.Add(result.Data);
                        }
                    }
                }

                // The whole list is replaced only when the search succeeded. DisplayedNumbering is
                // notified separately because it reads from this list.
                this.Numberings = numberings;

                this.OnPropertyChanged("DisplayedNumbering");
            }
        }

        protected async Task LoadChorusSettingsAsync()
        {
            if (this.ItemToEdit != null)
            {
                if (this.ItemToEdit.Id != null)
                {
                    ApiResult<CompanyChorusSettingsToEdit?> result = await this._service.CompanyChorusSettings_GetAsync(this.ItemToEdit.Id.Value);

                    // Unlike the other loaders, the result is checked through IsSuccess and not
                    // passed to HandleApiResult.
                    if (result.IsSuccess && result.Data != null)
                    {
                        this.ChorusSettings = new BCompanyChorusSettingsToEdit(result.Data);
                    }
                    else
                    {
                        // On failure or missing data, a blank settings object tied to the company
                        // Id is created, so a saved company always ends up with Chorus settings to
                        // bind to.
                        this.ChorusSettings = new BCompanyChorusSettingsToEdit()
                        {
                            CompanyId = this.ItemToEdit.Id.Value
                        };
                    }
                }
            }
        }

        protected async Task LoadFacturXSettingsAsync()
        {
            if (this.ItemToEdit != null)
            {
                if (this.ItemToEdit.Id != null)
                {
                    ApiResult<CompanyFacturXSettingsToEdit?> result = await this._service.CompanyFacturXSettings_GetAsync(this.ItemToEdit.Id.Value);

                    if (result.IsSuccess && result.Data != null)
                    {
                        this.FactureXSetttings = new BCompanyFacturXSettingsToEdit(result.Data);
                    }
                    else
                    {
                        // This follows the same fallback as the Chorus settings: a failed or empty
                        // result gives blank Factur-X settings for this company.
                        this.FactureXSetttings = new BCompanyFacturXSettingsToEdit()
                        {
                            CompanyId = this.ItemToEdit.Id.Value
                        };
                    }
                }
            }
        }

        /// <summary>
        /// A null Id means the form is creating a company; otherwise the title names the company
        /// being edited.
        /// </summary>
        public override string Title => $"{(this.ItemToEdit?.Id != null ? "Modification de la société " + this.ItemToEdit?.CompanyName : "Nouvelle société")}";

        public override string IconKey => "Pencil";

        /// <summary>
        /// While busy, the current Status message takes the place of the normal subtitle.
        /// </summary>
        public override string Subtitle => $"{(this.IsBusy ? this.Status : this.ItemToEdit?.Id != null ? "Modifiez les informations pour la société " + this.ItemToEdit?.CompanyName : "Renseignez les informations de la nouvelle société")}";

        [ObservableProperty]
        private List<Tuple<DocumentType, string>>? documentTypes = null;

        [ObservableProperty]
        private List<BDepartementConfigurationToEdit>? departementsConfiguration = null;

        private DocumentType? selectedDocumentType = null;

        public DocumentType? SelectedDocumentType
        {
            get => this.selectedDocumentType; set
            {
                // Identical assignments are ignored, so the dependent notifications and the report
                // command refresh only run on a real change.
                if (this.selectedDocumentType != value)
                {
                    this.SetProperty(ref this.selectedDocumentType, value);
                    this.OnPropertyChanged("DisplayedNumbering");
                    this.OnPropertyChanged("DisplayedReport");
                    this.OnPropertyChanged("DisplayedReportExists");
                    this.OnPropertyChanged("DisplayedRelanceParametres");
                    this.OnPropertyChanged("DisplayedDevisFacturationSettings");
                    this.OnPropertyChanged("DisplayedFactureFacturationSettings");
                    this.RefreshReportCommandsState();
                }
            }
        }

        public BAppNumberingToEdit? DisplayedNumbering
        {
            get
            {
                // The getter has side effects. When a type is selected it creates the list if
                // needed and, if no numbering exists for that type, adds a blank one with the type
                // and the company Id.
                if (this.SelectedDocumentType != null)
                {
                    if (this.Numberings == null)
                    {
                        this.Numberings = new List<BAppNumberingToEdit>();
                    }

                    BAppNumberingToEdit? result = this.Numberings.FirstOrDefault(o => o.DocumentType == this.SelectedDocumentType.Value);

                    if (result == null)
                    {
                        result = new BAppNumberingToEdit()
                        {
                            DocumentType = this.SelectedDocumentType.Value,
                            AppCompanyId = this.ItemToEdit?.Id
                        };
                        // For example, selecting a type with no stored numbering adds a new entry
                        // here, and later reads return that same instance, so edits made to it
                        // stay in Numberings.
                        this.Numberings.Add(result);
                    }

                    return result;
                }

                // When no document type is selected there is nothing to show, and the list is left
                // untouched.
                return null;
            }
        }

        [ObservableProperty]
        private List<BAppNumberingToEdit>? numberings = null;

        /// <summary>
        /// Set once in the constructor.
        /// </summary>
        private readonly IPAPICompanyService pAPICompanyService;

        [ObservableProperty]
        private ObservableCollection<BAppCompanyRIBToEdit>? companyRibs = null;

        [ObservableProperty]
        private ObservableCollection<BTypeContratToEdit>? companyTypeContrats = null;

        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        [ObservableProperty]
        List<BAppCompanyReportToEdit>? reports = new List<BAppCompanyReportToEdit>();

        [ObservableProperty]
        private bool isEditingNumbering = false;


        [ObservableProperty]
        private bool isEditingEmail = false;


        [ObservableProperty]
        private bool isEditingRelance = false;

        [ObservableProperty]
        private bool isEditingFacturationParametres = false;
        
        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        [ObservableProperty]
        private List<BRelanceParametresToEdit>? relanceParametres = new List<BRelanceParametresToEdit>();

        [ObservableProperty]
        private ObservableCollection<CompanyAppFileToList>? companyAppFiles = null;

        [ObservableProperty]
        private BCompanyChorusSettingsToEdit? chorusSettings = null;

        [ObservableProperty]
        private BCompanyFacturXSettingsToEdit? factureXSetttings = null;

        private RelayCommand<TextBox>? insertChampNumAutoCommand;

        private RelayCommand<TextBox>? insertChampAnnee2Command;

        private RelayCommand<TextBox>? insertChampAnnee4Command;

        private RelayCommand<TextBox>? insertChampMoisCommand;

        private RelayCommand? _numFormatTextChangedCommand;

        [ObservableProperty]
        private BCompanyFacturationSettingsToEdit? facturationSettings = null;

        [ObservableProperty]
        private BTypeContratToEdit? selectedTypeContrat = null;

        /// <summary>
        /// A change of selected bank account re-evaluates whether the edit and delete commands can
        /// run.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(EditRibCommand), nameof(DeleteRibCommand))]
        private BAppCompanyRIBToEdit? selectedRib = null;

        /// <summary>
        /// Contient le fichier sélectionné dans la liste
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OpenFileCommand))]
        private CompanyAppFileToList? selectedCompanyAppFile = null;

        /// <summary>
        /// Reprend dans la société les informations du registre des entreprises (raison sociale, SIRET, siège).
        /// </summary>
        private static void MapPapiToCompany(PAPICompanyResult papi, BAppCompanyToEdit entity)
        {
            // The legal name is taken first, then the full name, and the existing value is kept
            // when both are null.
            entity.RaisonSociale = papi.NomRaisonSociale ?? papi.NomComplet ?? entity.RaisonSociale;
            // CompanyName is filled in only when it is blank, so a name the user has already
            // entered is kept.
            if (string.IsNullOrWhiteSpace(entity.CompanyName))
                entity.CompanyName = entity.RaisonSociale;
            // Without head-office data only the name fields are updated.
            if (papi.Siege is null)
                return;
            entity.Siret = papi.Siege.Siret ?? entity.Siret;
            entity.Adresse = papi.Siege.Adresse ?? entity.Adresse;
            entity.CodePostal = papi.Siege.CodePostal ?? entity.CodePostal;
            entity.Ville = papi.Siege.LibelleCommune ?? entity.Ville;
            // Unlike the neighbouring fields, the country code is overwritten even when the
            // registry gives null.
            entity.CodePays = papi.Siege.CodePays;
            entity.CodeApe = papi.Siege.ActivitePrincipale ?? entity.CodeApe;
        }
    }
}
