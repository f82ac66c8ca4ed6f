/*
 * Holds the editable state of a dial record as observable fields. The CommunityToolkit source
 * generator turns each field marked ObservableProperty into a public property that raises change
 * notifications, so bound UI sees edits. One derived flag, Type_Encastrement_Visible, has no
 * backing field and is recomputed on every read. It is notified whenever Type_Montage changes.
 */
using Fenvanex.Framework.Net.UI.Core.Model;

using DRADETO.ERP.Shared.Model.Enums;

using CommunityToolkit.Mvvm.ComponentModel;

using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BCadranToEdit : BObjectWithId
{
    [ObservableProperty]
    private bool isActive;

    [ObservableProperty]
    private int? site_Id;

    [ObservableProperty]
    private int ordre;

    [ObservableProperty]
    private string numero;

    [ObservableProperty]
    private decimal? diametre;

    [ObservableProperty]
    private bool points_Minutes = false;

    [ObservableProperty]
    private bool chiffres_Romains = false;

    [ObservableProperty]
    private bool chiffres_Arabes = false;

    [ObservableProperty]
    private bool squelette = false;

    [ObservableProperty]
    private Aiguille? aiguilles;

    [ObservableProperty]
    private string aiguilles_Txt;

    [ObservableProperty]
    private Matiere? matiere;

    [ObservableProperty]
    private string matiere_Txt;

    [ObservableProperty]
    private string observations;

    [ObservableProperty]
    private string pilote;

    [ObservableProperty]
    private Pilote_Type? pilote_Type;

    [ObservableProperty]
    private bool pilote_Satellitaire = false;

    [ObservableProperty]
    private Eclairage? eclairage;

    [ObservableProperty]
    private string eclairage_Txt;

    /// <summary>
    /// Without this attribute, bindings on Type_Encastrement_Visible would keep the old value after
    /// the mounting type changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Type_Encastrement_Visible))]
    private Type_Montage? type_Montage;

    [ObservableProperty]
    private decimal? diametre_Cadran;

    [ObservableProperty]
    private decimal? diametre_Trou;

    [ObservableProperty]
    private decimal? epaisseur_Mur;

    [ObservableProperty]
    private Type_Encastrement? type_Encastrement;

    [ObservableProperty]
    private string montage_Commentaire;

    /// <summary>
    /// Read-only and computed on each access, so it relies on the notification raised by the
    /// Type_Montage setter rather than its own.
    /// </summary>
    public bool Type_Encastrement_Visible
    {
        get
        {
            // A null mounting type gives false, encastre gives true, and any other value gives
            // false.
            if (this.Type_Montage != null)
            {
                if (this.Type_Montage == Enums.Type_Montage.encastre)
                {
                    return true;
                }
            }

            return false;
        }
    }

}
