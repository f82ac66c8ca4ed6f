/*
 * Returns the hex color of the first department setting whose number starts the postal code; an
 * empty code, a null list, no match or an empty color all fall back to the gray default.
 */
using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.Shared
{
    public static class CodePostalHelper
    {
        private const string defaultHexColor = "#FFCCCCCC";

        public static string GetCodePostalColor(string codePostal, List<DepartementConfigurationToList> departementsConfiguration)
        {
            if (!string.IsNullOrEmpty(codePostal) && departementsConfiguration != null)
            {
                // The first matching entry wins, so list order decides between overlapping
                // numbers: with "7" before "75", code "75001" gets the color of "7".
                var matchingDepartement = departementsConfiguration.FirstOrDefault(o => o.NumDepartement != null && codePostal.StartsWith(o.NumDepartement));
                if (matchingDepartement != null && !string.IsNullOrEmpty(matchingDepartement.HexColor))
                {
                    return matchingDepartement.HexColor;
                }
            }
            return defaultHexColor; // Par défaut gris
        }
    }
}
