/*
 * Flat list-row shape for a numbering definition: it inherits its identifier from ObjectWithId and
 * exposes only settable properties, with no logic.
 */
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Base;

namespace Fenvanex.Framework.Net.Core.Model.DTO
{
	public class AppNumberingToList : ObjectWithId
	{
		public int? AppCompanyId { get; set; }
		public string? Title { get; set; }
		/// <summary>
		/// Kept as a raw short, unlike the enum-typed counter mode below it.
		/// </summary>
		public short DocumentType { get; set; }
		public CounterInitialisationMode CounterInitialisationMode { get; set; }
		public string? NumberFormat  { get; set; }
		public int? FiscalYearStartMonth { get; set; }
		public bool IsActive { get; set; }

		public AppNumberingToList() { }
	}
}
