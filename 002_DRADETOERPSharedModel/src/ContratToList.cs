/*
 * Carries one contract row for a site's list: its type, signature and validity dates, duration and
 * frequency in months, and flags that are all nullable, so any of them can stay unset.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
namespace DRADETO.ERP.Shared.Model;

public class ContratToList : ObjectWithId
{
    public int? SiteId { get; set; }
    public string Caption { get; set; }
    public TypeContratToList TypeContrat { get; set; }
    public DateOnly? DateSignature { get; set; }
    public DateOnly? DateDebut { get; set; }
    public DateOnly? DateFin { get; set; }
    public int? DureeMois { get; set; }
    public bool? GarantieTotale { get; set; }
    public int? FrequenceMois { get; set; }
    public bool? IsActive { get; set; }
    public bool? NonRenouvele { get; set; }
}
