/*
 * Editable numbering rule for one company and one ERP document type, with the same members as the
 * shared DTO so Mapster copies it by name. DocumentType comes from the ERP enums, while
 * CounterInitialisationMode comes from the framework enums.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Fenvanex.Framework.Net.UI.Core.Model;
using static DRADETO.ERP.Shared.Enums;
using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    /// <summary>
    /// Forme éditable de AppNumberingToEdit (011), le type de document étant le DocumentType de l'ERP.
    /// </summary>
    public partial class BAppNumberingToEdit : BObjectWithId
    {
        [ObservableProperty] private int? appCompanyId;
        [ObservableProperty] private string? title;
        /// <summary>
        /// Enum field, so a new instance holds the enum's zero value until it is mapped or edited.
        /// </summary>
        [ObservableProperty] private DocumentType documentType;
        [ObservableProperty] private CounterInitialisationMode counterInitialisationMode;
        [ObservableProperty] private string? numberFormat;
        [ObservableProperty] private int? fiscalYearStartMonth;
        /// <summary>
        /// Starts false, unlike the company and RIB models, which start active.
        /// </summary>
        [ObservableProperty] private bool isActive;
    }
}
