/*
 * Flattens a site into one list row with its address, owning client, coordinates, display colour
 * and alert summary. Derived members fall back from site data to client data. The mapping address,
 * postal code, latitude and longitude each prefer the site's value. The colour is chosen by
 * whether the site has a postal code.
 */
using System.Collections.Frozen;
using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.Shared.Model;

public class SiteToList : ObjectWithId
{
    public bool IsActive { get; set; }
    public string? Nom_Site { get; set; }
    public string? Tel_Mairie { get; set; }
    public string? Ouverte { get; set; }
    public string? Clefs { get; set; }

    //  site adresse
    public int?    Site_AdresseId { get; set; } 
    public string? Site_Adresse_Txt { get; set; }
    public string? Site_CodePostal { get; set; }
    public string? Site_Ville { get; set; }
    public string? Site_CodePays { get; set; }
    
    /// <summary>
    /// Built only when a postal code or city is present, and the street part is added only when
    /// non-empty. Example: street A, code 75001 and an empty city give "A, 75001 " with a trailing
    /// space.
    /// </summary>
    public string? SiteAdresseForCarto => (!string.IsNullOrEmpty(Site_CodePostal) || !string.IsNullOrEmpty(Site_Ville))
        ? ((!string.IsNullOrEmpty(Site_Adresse_Txt) ? Site_Adresse_Txt + ", " : string.Empty) + Site_CodePostal + " " + Site_Ville) : null;
    
    //  client
    public int? Client_Id { get; set; }
    public string? NomClient { get; set; }
    public string? CodePostalClient { get; set; }
    public string? AdresseClient { get; set; }
    public string? VilleClient { get; set; }
    public string? CodePaysClient { get; set; }
    public string? PaysClient => CountryConverter.GetCountryByCode(CodePaysClient);

    public string? ClientAdresseForCarto
    {
        get
        {
            if (!string.IsNullOrEmpty(CodePostalClient) || !string.IsNullOrEmpty(VilleClient))
                return (!string.IsNullOrEmpty(AdresseClient) ? AdresseClient + ", " : string.Empty)
                       + CodePostalClient + " " + VilleClient;
            else
                return null;
        }
    }

    /// <summary>
    /// The fallback tests for emptiness, so an empty site address string also falls back to the
    /// client's.
    /// </summary>
    public string? AdresseForCarto => !string.IsNullOrEmpty(SiteAdresseForCarto) ? SiteAdresseForCarto : ClientAdresseForCarto;
    /// <summary>
    /// Unlike AdresseForCarto, this fallback tests only for null, so an empty site postal code is
    /// returned instead of the client's.
    /// </summary>
    public string? CodePostalSiteOrClient => Site_CodePostal ?? CodePostalClient;

    public int? Client_Type_Id { get; set; }
    public string? Client_Type_Nom { get; set; }

    public double? Site_Latitude { get; set; }
    public double? Site_Longitude { get; set; }
    
    public double? Client_Latitude { get; set; }
    public double? Client_Longitude { get; set; }
    
    /// <summary>
    /// Latitude and longitude fall back independently of each other. If only one site coordinate is
    /// set, the pair mixes site and client values.
    /// </summary>
    public double? Latitude => Site_Latitude ?? Client_Latitude;
    public double? Longitude => Site_Longitude ?? Client_Longitude;

    public SiteAlerteToList? SiteAlerte { get; set; }
    
    public string? HexColorSite { get; set; }
    public string? HexColorClient { get; set; }
    /// <summary>
    /// A site without a postal code shows the client's colour even when HexColorSite is set.
    /// </summary>
    public string? HexColor_Display => !string.IsNullOrEmpty(Site_CodePostal) ? HexColorSite : HexColorClient;

    /// <summary>
    /// Both sort members return the same values as their sources.
    /// </summary>
    public string? CodePostalSiteOrClientForSort => CodePostalSiteOrClient;
    public string? NomClientForSort => NomClient;
}
