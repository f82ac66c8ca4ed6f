/*
 * Extends BaseSearchRequest with optional company, client, facture and DateTime range filters. It
 * adds automatic and manual toggles, and both default to true.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ReglementSearchRequest : BaseSearchRequest
{
	public int? CompanyId { get; set; }
	public int? ClientId { get; set; }
	public int? FactureId { get; set; }
	public DateTime? DateFrom { get; set; }
	public DateTime? DateTo { get; set; }
	public bool ShowAutomatic { get; set; } = true;
	public bool ShowManual { get; set; } = true;
}
