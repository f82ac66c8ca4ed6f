/*
 * Describes one Cadran record tied to a site through Site_Id, with an Ordre, size values, marking
 * flags and several enum-valued characteristics, each of which can also carry free text in a _Txt
 * field. Each enum property has a companion _ToDisplay string that passes the nullable value to
 * the matching _GetDescription helper imported statically from Enums, so how an unset value is
 * shown depends on that helper. The display strings are computed on every read and are not stored.
 */
using System;
using Fenvanex.Framework.Net.Core.Model.Base;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.Shared.Model;

public class CadranToList : ObjectWithId
{
    public bool IsActive { get; set; }
    public int? Site_Id { get; set; }
    public int Ordre { get; set; }
    public string? Numero { get; set; }
    public decimal? Diametre { get; set; }
    public bool Points_Minutes { get; set; }
    public bool Chiffres_Romains { get; set; }
    public bool Chiffres_Arabes { get; set; }
    public bool Squelette { get; set; }
    public Aiguille? Aiguilles { get; set; }
    public string Aiguilles_ToDisplay => Aiguille_GetDescription(Aiguilles);
    public string? Aiguilles_Txt { get; set; }
    public Matiere? Matiere { get; set; }
    public string Matiere_ToDisplay => Matiere_GetDescription(Matiere);
    public string? Matiere_Txt { get; set; }
    public string? Observations { get; set; }
    /// <summary>
    /// True only when Observations has at least one character: null and "" give false, while text
    /// made only of spaces gives true.
    /// </summary>
    public bool IsObservationsVisible
    {
        get
        {
            if (String.IsNullOrEmpty(Observations))
            {
                return false;
            }
            return true;
        }
    }

    public string? Pilote { get; set; }
    /// <summary>
    /// The property has the same name as its enum type Pilote_Type; the getter below passes the
    /// property's value to Pilote_Type_GetDescription.
    /// </summary>
    public Pilote_Type? Pilote_Type { get; set; }
    public string Pilote_Type_ToDisplay => Pilote_Type_GetDescription(Pilote_Type);
    public bool Pilote_Satellitaire { get; set; }
    public Eclairage? Eclairage { get; set; }
    public string Eclairage_ToDisplay => Eclairage_GetDescription(Eclairage);
    public string? Eclairage_Txt { get; set; }
    public Type_Montage? Type_Montage { get; set; }
    public string Type_Montage_ToDisplay => Type_Montage_GetDescription(Type_Montage);
    public decimal? Diametre_Cadran { get; set; }
    public decimal? Diametre_Trou { get; set; }
    public decimal? Epaisseur_Mur { get; set; }
    public Type_Encastrement? Type_Encastrement { get; set; }
    public string Type_Encastrement_ToDisplay => Type_Encastrement_GetDescription(Type_Encastrement);
    public string? Montage_Commentaire { get; set; }
}
