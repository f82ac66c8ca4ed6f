/*
 * Editable records for the UI: a settings record pairs a DocumentType and a day count with a
 * description derived on read. A second record refers to such settings both by id and as a nested
 * object. The toolkit makes each field a change-notifying property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Fenvanex.Framework.Net.UI.Core.Model;
using static DRADETO.ERP.Shared.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BRelanceParametresToEdit : Fenvanex.Framework.Net.UI.Core.Model.BObjectWithId
    {
        [ObservableProperty]
        private int? companyId;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ReportTypeDescription))]
        private DocumentType? reportType;
        /// <summary>
        /// Computed from ReportType, and a change to ReportType raises a notification for this
        /// property, so a bound label shows the current description.
        /// </summary>
        public string? ReportTypeDescription
        {
            // Recomputed on every read, not cached; a null ReportType is handed to the helper
            // unchanged.
            get { return DocumentType_GetDescription(ReportType); }
        }

        [ObservableProperty]
        private int? delaiJours;
    }

    public partial class BRelanceToEdit : Fenvanex.Framework.Net.UI.Core.Model.BObjectWithId
    {
        [ObservableProperty]
        private int? factureId;

        /// <summary>
        /// Setting this id does not update RelanceParametres, nor the reverse.
        /// </summary>
        [ObservableProperty]
        private int? relanceParametresId;
        [ObservableProperty]
        private BRelanceParametresToEdit? relanceParametres;

        [ObservableProperty]
        private int? appFileId;

        [ObservableProperty]
        private DateTime? dateEnvoi;
    }
}
