/*
 * Describes one descent row of a Paratonnerre by order and number, with check flags and an earth
 * value with its date. Display texts are built by helpers from the stored codes.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using DRADETO.ERP.Shared.Model.Enums;

namespace DRADETO.ERP.Shared.Model;

public class ParatonnerreDescenteToList : ObjectWithId
{
    public bool IsActive { get; set; }
    public int? Paratonnerre_Id { get; set; }
    public int? Ordre { get; set; }
    public string Numero { get; set; }
    public Enums.Enums.Index_Descente? Index_Descente { get; set; }
    public long? Conducteur_Nature { get; set; }
    public string? Conducteurs_Natures_ToDisplay { get { return Enums.Enums.Liste_Conducteur_Natures_ToDisplay(Conducteur_Nature); } }
    /// <summary>
    /// True only when Conducteur_Nature has a value above zero; null, zero or a negative value give
    /// false.
    /// </summary>
    public bool HasConducteurs_Natures { get { return (Conducteur_Nature.HasValue) ? Conducteur_Nature > 0 : false; } }
    public bool Joint_Controle { get; set; }
    public bool Gaine_Protection { get; set; }
    public bool Prise_Terre { get; set; }
    public DateOnly? Date_Valeur { get; set; }
    public decimal? Prise_Terre_Valeur { get; set; }
    public bool Regard_Visite { get; set; }
    public bool Descente_Presente { get; set; }
    public bool Descente_A_Prevoir { get; set; }
    public Enums.Enums.Nature_Sol? Nature_Sol { get; set; }
    public string? Nature_Sol_Txt { get { return Enums.Enums.Nature_Sol_GetDescription(Nature_Sol); } }
}
