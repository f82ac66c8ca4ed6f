using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Model.Base;

namespace Fenvanex.Framework.Net.Core.Model.DTO
{
	public class AppCompanyToList : ObjectWithId
	{
		/// <summary>
		/// The null! initializers only silence nullable warnings, so these strings are still null
		/// until assigned.
		/// </summary>
		public string CompanyName { get; set; } = null!;
		public string RaisonSociale { get; set; } = null!;
		public string Adresse { get; set; } = null!;
		public string? CodePostal { get; set; }
		public string Ville { get; set; } = null!;
		/// <summary>
		/// New instances default to "FR" unless the caller assigns another country code.
		/// </summary>
		public string CodePays { get; set; } = "FR";
		public string? Siret { get; set; }
		public string? NumeroTvaIntra { get; set; }
		public string? Telephone { get; set; }
		public string? Email { get; set; }
		public byte[]? Logo_Data { get; set; }
		public string? PrimaryHexColor { get; set; }
		/// <summary>
		/// Returns the web color (ex: #rrggbb) of the primary color.
		/// </summary>

		public string? PrimaryWebColor => PrimaryHexColor.ToWebColor();
		/// <summary>
		/// RTF default font family for this company
		/// </summary>
		public string? RtfDefaultFontFamily { get; set; }
		/// <summary>
		/// RTF default font size (pt) for this company
		/// </summary>
		public int? RtfDefaultFontSize { get; set; }

		/// <summary>
		/// Allowed RTF font families for this company.
		/// </summary>
		public string? RtfAvailableFontFamilies { get; set; }
		/// <summary>
		/// If true, limit the RTF editor font families to the RtfAvailableFontFamilies list.
		/// </summary>
		public bool RtfLimitFontFamilies { get; set; } = false;
		/// <summary>
		/// Allowed RTF font sizes for this company.
		/// </summary>
		public string? RtfAvailableFontSizes { get; set; }
		/// <summary>
		/// If true, limit the RTF editor font sizes to the RtfAvailableFontSizes list.
		/// </summary>
		public bool RtfLimitFontSizes { get; set; } = false;
		/// <summary>
		/// New companies start active, unlike AppNumberingToList, whose IsActive defaults to false.
		/// </summary>
		public bool IsActive { get; set; } = true;
		public AppCompanyToList() { }
	}
}
