/*
 * Observable metadata of a stored file, for editing. Changing Size, Name or Extension also raises
 * change notifications for the derived SizeDisplay or FullNameDisplay strings, and each Extension
 * change is forwarded to an overridable hook.
 */
using Fenvanex.Framework.Net.Core.Tools;
using Fenvanex.Framework.Net.Core.Helpers;
using Fenvanex.Framework.Net.UI.Core.Model;
using static DRADETO.ERP.Shared.Model.Enums.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BERPAppFileToEdit : BObjectWithId
    {
        [ObservableProperty]
        private int? storageDirectoryId;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(SizeDisplay))]
        private long? size;

        [ObservableProperty]
        private string? checksum;

        [ObservableProperty]
        private DateTime? createdDate;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FullNameDisplay))]
        private string? extension;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FullNameDisplay))]
        private string? name;

        [ObservableProperty]
        private string? storageName;

        [ObservableProperty]
        private string? comment;

        [ObservableProperty]
        private int? encryptionKeySize;

        [ObservableProperty]
        private FileType? fileType;

        /// <summary>
        /// Leading dots are trimmed, so Name "report" with Extension ".pdf" or "pdf" both give
        /// "report.pdf".
        /// </summary>
        public string FullNameDisplay => $"{Name}.{Extension?.TrimStart('.')}";

        public string SizeDisplay => Size?.BytesStringFormat();

        /// <summary>
        /// Runs from the generated Extension setter once the value has changed; subclasses override
        /// OnMyExtensionChanged to react.
        /// </summary>
        partial void OnExtensionChanged(string? value) => OnMyExtensionChanged(value);

        public virtual void OnMyExtensionChanged(string? value) { }
    }
}
