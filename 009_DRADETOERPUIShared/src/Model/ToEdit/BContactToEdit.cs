/*
 * Editable contact record whose fields are source-generated observable properties that raise
 * change notifications for bindings. IsAutre is not stored: it is derived from the two mayor flags
 * and is re-announced whenever either flag changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Fenvanex.Framework.Net.UI.Core.Model;
using System.Text.Json;
using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;
public partial class BContactToEdit : BObjectWithId
{

    [ObservableProperty]
    AdresseToEdit adresse;
    [ObservableProperty]
    String nom;
    [ObservableProperty]
    String prenom;
    [ObservableProperty]
    int? contact_Type_Id;
    [ObservableProperty]
    String fonction;
    [ObservableProperty]
    String telephone;
    [ObservableProperty]
    String mobile;
    [ObservableProperty]
    String email;
    [ObservableProperty]
    String commentaire;
    [ObservableProperty]
    String civilite;
    [ObservableProperty]
    bool isActive;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAutre))]
    bool isMaire;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAutre))]
    bool isAncienMaire;

    public bool IsAutre
    {
        // True only when both flags are false; for example, IsMaire true with IsAncienMaire false
        // gives false.
        get => !IsMaire && !IsAncienMaire;
        set
        {
            // Setting false, or setting true when it is already true, does nothing; only a
            // false-to-true change clears both flags, and their setters then notify IsAutre.
            if (value != IsAutre && value)
            {
                IsMaire = false;
                IsAncienMaire = false;
            }
        }
    }
}
