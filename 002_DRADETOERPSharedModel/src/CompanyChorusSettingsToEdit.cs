/*
 * Per-company Chorus Pro connection settings, with sandbox mode on by default, API client
 * credentials and a technical account login.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class CompanyChorusSettingsToEdit
    {
        public int CompanyId { get; set; }
        public bool IsSandbox { get; set; } = true;
        public string? ClientId { get; set; }
        public string? ClientSecret { get; set; }
        public string? TechAccountLogin { get; set; }
        public string? TechAccountPassword { get; set; }
    }
}
