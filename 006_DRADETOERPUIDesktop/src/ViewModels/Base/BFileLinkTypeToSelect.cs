using CommunityToolkit.Mvvm.ComponentModel;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
  /// <summary>
  /// Type de lien de fichier proposé comme filtre à cocher dans la liste des fichiers.
  /// </summary>
  public partial class BFileLinkTypeToSelect : ObservableObject
  {
    public FileLinkType FileLinkType { get; set; }

    public string? FileLinkTypeToDisplay { get; set; }

    [ObservableProperty]
    private bool isSelected;
  }
}
