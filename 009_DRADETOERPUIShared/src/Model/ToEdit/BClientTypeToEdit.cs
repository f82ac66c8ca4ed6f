/*
 * Editable record whose annotated fields each get a generated, change-notifying public property
 * from the MVVM toolkit, which needs the partial class.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BClientTypeToEdit : BObjectWithId
{
    [ObservableProperty]
    private string typeNom;
    [ObservableProperty]
    private bool isActive;
    [ObservableProperty]
    private string typeImpression;
    [ObservableProperty]
    private int nbUsage;
}
