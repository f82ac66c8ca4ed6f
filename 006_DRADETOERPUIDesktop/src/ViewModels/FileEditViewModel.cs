/*
 * Edits the metadata of a file linked to an ERP element. On load, a record that has an id is
 * fetched again from the server. On save, it is sent back with the link type and id given at
 * construction.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Enums = DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
  /// <summary>
  /// Modification des informations d'un fichier lié à un élément de l'ERP ; pendant de
  /// <see cref="CompanyFileEditViewModel"/> (le contenu du fichier n'est pas remplacé).
  /// </summary>
  internal partial class FileEditViewModel : ERPFormViewModelBase<BERPAppFileToEdit>
  {
    private readonly Enums.FileLinkType _fileLinkType;
    private readonly int? _fileLinkId;

    public override string Title => "Modification d'un fichier";
    public override string IconKey => "Pencil";
    public override string Subtitle => "Modifiez les informations du fichier";
    public List<Tuple<Enums.FileType, string>> Liste_FileTypes => Enums.FileType_GetAll();

    public FileEditViewModel(IAppLogger appLogger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore,
        Enums.FileLinkType fileLinkType, int? fileLinkId, BERPAppFileToEdit instance)
        : base(appLogger, uiService, service, accountStore, instance)
    {
      _fileLinkType = fileLinkType;
      _fileLinkId = fileLinkId;
    }

    protected override async Task InitializeAsync()
    {
      await base.InitializeAsync();
      await LoadEntityAsync();
    }

    protected override async Task<BERPAppFileToEdit> LoadEntityCoreAsync()
    {
      // Without an id, the given instance is kept as is, or a new empty record is used when there
      // is none.
      if (ItemToEdit?.Id is not int id)
        return ItemToEdit ?? new BERPAppFileToEdit();
      var result = await _service.ERPAppFile_GetForEdit(id);
      // If the fetch fails, the record passed in stays in the form instead of being replaced.
      return HandleApiResult(result) ? result.Data : ItemToEdit;
    }

    protected override async Task<object?> SaveCoreAsync()
    {
      // Returns the update's data on success and null otherwise, so the caller can tell a failure
      // apart.
      var result = await _service.ERPAppFile_UpdateAsync(ItemToEdit!, _fileLinkType, _fileLinkId);
      return HandleApiResult(result) ? result.Data : null;
    }
  }
}
