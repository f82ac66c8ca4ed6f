/*
 * Editable, bindable model of one record, built on CommunityToolkit.Mvvm. Each private field
 * marked [ObservableProperty] becomes a generated public property that raises PropertyChanged when
 * its value changes, so a bound UI stays current. Two computed visibility flags read enum fields
 * and are re-notified whenever those fields change. Two collections hold child
 * BParatonnerreDescenteToEdit items, and outside code can force a refresh through
 * RaisePropertyChanged.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Enums;
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Text.Json;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BParatonnerreToEdit : BObjectWithId
{
    #region Notify
    /// <summary>
    /// Inside this class the name Couverture_Clocher means the generated property, so the enum is
    /// reached by its full global:: path. A null value gives false; only Autre gives true.
    /// </summary>
    public bool Couverture_Clocher_Autre_Visible => this.Couverture_Clocher.HasValue && this.Couverture_Clocher.Value == global::DRADETO.ERP.Shared.Model.Enums.Enums.Couverture_Clocher.Autre;
    /// <summary>
    /// Same pattern as above for Nef: false on null, true only for Autre.
    /// </summary>
    public bool Nef_Autre_Visible => this.Nef.HasValue && this.Nef.Value == global::DRADETO.ERP.Shared.Model.Enums.Enums.Nef.Autre;

    /// <summary>
    /// OnPropertyChanged is protected, so this lets code outside the class raise a notification for
    /// any name, including the computed flags. The name is passed through unchecked.
    /// </summary>
    public void RaisePropertyChanged(string propertyName)
    {
        OnPropertyChanged(propertyName);
    }
    #endregion

    #region Propriétés
    /// <summary>
    /// The class must stay partial because the generator adds the properties in another part. Each
    /// property name is the field name with its first letter raised, e.g. site_Id becomes Site_Id.
    /// </summary>
    [ObservableProperty]
    private bool isActive;

    [ObservableProperty]
    private int? site_Id;

    [ObservableProperty]
    private string? commentaire;

    [ObservableProperty]
    private int? ordre;

    [ObservableProperty]
    private string? numero;

    [ObservableProperty]
    private bool has_Paratonnerre;

    [ObservableProperty]
    private bool has_Croix;

    [ObservableProperty]
    private bool has_Coq;

    [ObservableProperty]
    private bool has_Prise_Terre;

    [ObservableProperty]
    private decimal? prise_Terre_Valeur;

    [ObservableProperty]
    private Pointe_PDA_Type? pointe_PDA_Type;

    [ObservableProperty]
    private Pointe_Marque? pointe_Marque;

    [ObservableProperty]
    private string? pointe_Marque_Txt;

    [ObservableProperty]
    private bool pointe_PDA_Testable_Dist;

    [ObservableProperty]
    private Alimentation? alimentation;

    /// <summary>
    /// Setting Couverture_Clocher also raises a change for Couverture_Clocher_Autre_Visible.
    /// Without this attribute the bound visibility of the free-text field would go stale.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Couverture_Clocher_Autre_Visible))]
    private Couverture_Clocher? couverture_Clocher;

    /// <summary>
    /// Nothing in this class clears this text when the selection moves away from Autre, so a hidden
    /// value is kept.
    /// </summary>
    [ObservableProperty]
    private string? couverture_Clocher_Autre;

    /// <summary>
    /// Changing Nef re-notifies Nef_Autre_Visible, mirroring the pairing above.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Nef_Autre_Visible))]
    private Nef? nef;

    [ObservableProperty]
    private string? nef_Autre;

    [ObservableProperty]
    private bool equipotentialite_Prises_Terre;

    [ObservableProperty]
    private bool parafoudre;

    [ObservableProperty]
    private bool a_Prevoir_Croix;

    [ObservableProperty]
    private bool a_Prevoir_Coq;

    [ObservableProperty]
    private bool a_Prevoir_Fourreau_Coq;

    [ObservableProperty]
    private bool a_Prevoir_Pointe_Inerte;

    [ObservableProperty]
    private bool a_Prevoir_Pointe_Ion;

    [ObservableProperty]
    private bool a_Prevoir_Descente;

    [ObservableProperty]
    private bool a_Prevoir_Rond;

    [ObservableProperty]
    private bool a_Prevoir_Joint_Controle;

    [ObservableProperty]
    private bool a_Prevoir_Gaine_Protection;

    [ObservableProperty]
    private bool a_Prevoir_Prise_Terre;

    [ObservableProperty]
    private bool a_Prevoir_Tranchees;

    [ObservableProperty]
    private bool a_Prevoir_Terre_Elec;

    [ObservableProperty]
    private bool a_Prevoir_Equi_Terre_Elec;

    [ObservableProperty]
    private bool a_Prevoir_Equi_Prises_Terre;

    [ObservableProperty]
    private bool a_Prevoir_Parafoudre;

    [ObservableProperty]
    private decimal? a_Prevoir_Grue_Hauteur_m;

    [ObservableProperty]
    private decimal? a_Prevoir_Grue_Deport_m;

    [ObservableProperty]
    private bool a_Prevoir_Corde;

    [ObservableProperty]
    private bool a_Prevoir_Echafaudage;

    [ObservableProperty]
    private decimal? batiment_Longueur;

    [ObservableProperty]
    private decimal? batiment_Hauteur_Nef;

    [ObservableProperty]
    private Pointe_Ionisante_Type? a_Prevoir_Pointe_Ionisante_Type;

    [ObservableProperty]
    private short? a_Prevoir_Parafoudre_Type;

    /// <summary>
    /// Each of the two numbered entries is a flag paired with its own Alimentation value and
    /// comment.
    /// </summary>
    [ObservableProperty]
    private bool parafoudre_1;

    [ObservableProperty]
    private Alimentation? parafoudre_1_Tension;

    [ObservableProperty]
    private string? parafoudre_1_Commentaire;

    [ObservableProperty]
    private bool parafoudre_2;

    [ObservableProperty]
    private Alimentation? parafoudre_2_Tension;

    [ObservableProperty]
    private string? parafoudre_2_Commentaire;

    /// <summary>
    /// These six fields repeat the numbered pair above under the a_Prevoir_ prefix, and are kept
    /// apart from it.
    /// </summary>
    [ObservableProperty]
    private bool a_Prevoir_Parafoudre_1;

    [ObservableProperty]
    private Alimentation? a_Prevoir_Parafoudre_1_Tension;

    [ObservableProperty]
    private string? a_Prevoir_Parafoudre_1_Commentaire;

    [ObservableProperty]
    private bool a_Prevoir_Parafoudre_2;

    [ObservableProperty]
    private Alimentation? a_Prevoir_Parafoudre_2_Tension;

    [ObservableProperty]
    private string? a_Prevoir_Parafoudre_2_Commentaire;

    [ObservableProperty]
    private int? paratonnerre_Annee;

    [ObservableProperty]
    private decimal? batiment_Hauteur;

    [ObservableProperty]
    private decimal? batiment_Hauteur_Toit;

    [ObservableProperty]
    private decimal? batiment_Hauteur_Choeur;

    [ObservableProperty]
    private decimal? batiment_Largeur;

    [ObservableProperty]
    private decimal? batiment_E;

    [ObservableProperty]
    private decimal? batiment_F;

    [ObservableProperty]
    private string? observations;

    /// <summary>
    /// Both collections may be null. Assigning a new collection raises PropertyChanged here. Adding
    /// or removing items raises CollectionChanged on the collection itself, not on this object.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BParatonnerreDescenteToEdit>? paratonnerreDescentes;

    /// <summary>
    /// Uses the same item type as the list above but is stored separately, so items in one list are
    /// not in the other unless added to both.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BParatonnerreDescenteToEdit>? paratonnerreDescentes_APrevoir;
    #endregion
}
