using CommunityToolkit.Mvvm.ComponentModel;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    /// <summary>
    /// Modèle d'état (report) d'une société pour un type de document, avec l'objet et le corps du mail.
    /// Mappé depuis/vers AppCompanyReportToEdit (011) par ERPMappingProfile.
    /// </summary>
    public partial class BAppCompanyReportToEdit : ObservableObject
    {
        [ObservableProperty] private int appCompanyId;
        [ObservableProperty] private DocumentType reportType;
        [ObservableProperty] private bool isActive;
        [ObservableProperty] private string? emailSubject;
        [ObservableProperty] private string? emailBody;
        [ObservableProperty] private byte[]? report_Data;
    }
}
