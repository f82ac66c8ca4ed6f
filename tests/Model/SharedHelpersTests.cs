/*
 * Tests three shared helpers. One picks a display colour for a postcode from its department,
 * another converts between country names and codes in both directions, and the last converts
 * nullable DateTime and DateOnly values, with null in giving null out.
 */
using DRADETO.ERP.Shared;
using DRADETO.ERP.Shared.Model;
using Xunit;

namespace Tests.Model;

public class SharedHelpersTests
{
    private static readonly List<DepartementConfigurationToList> Departements =
    [
        new() { NumDepartement = "29", HexColor = "#FF1E90FF" },
        new() { NumDepartement = "56", HexColor = "" },
    ];

    /// <summary>
    /// The two leading digits of the postcode are matched against NumDepartement. A listed
    /// department with an empty colour, an unlisted department and a null postcode all fall back to
    /// #FFCCCCCC.
    /// </summary>
    [Theory]
    [InlineData("29200", "#FF1E90FF")]
    [InlineData("56100", "#FFCCCCCC")] // département sans couleur : gris par défaut
    [InlineData("75001", "#FFCCCCCC")]
    [InlineData(null, "#FFCCCCCC")]
    public void CodePostal_CouleurDuDepartement(string codePostal, string attendu)
    {
        Assert.Equal(attendu, CodePostalHelper.GetCodePostalColor(codePostal, Departements));
    }

    [Fact]
    public void CountryConverter_DansLesDeuxSens()
    {
        // Lookups ignore case ("fr", "FRANCE"), and the country names are in French.
        Assert.Equal("France", CountryConverter.GetCountryByCode("fr"));
        Assert.Equal("Allemagne", CountryConverter.GetCountryByCode("DE"));
        Assert.Equal("FR", CountryConverter.GetCodeByCountry("FRANCE"));
        Assert.Equal("DE", CountryConverter.GetCodeByCountry("Allemagne"));
        // An unknown code, an unknown name or a null input gives null instead of throwing.
        Assert.Null(CountryConverter.GetCountryByCode("QQ"));
        Assert.Null(CountryConverter.GetCodeByCountry("Atlantide"));
        Assert.Null(CountryConverter.GetCountryByCode(null));
    }

    [Fact]
    public void DateOnly_AllerRetour()
    {
        DateTime? dt = new DateTime(2026, 3, 15, 14, 30, 0);

        // The time of day is dropped, and converting back gives midnight of the same day.
        DateOnly? d = dt.ToDateOnly();
        Assert.Equal(new DateOnly(2026, 3, 15), d);
        Assert.Equal(new DateTime(2026, 3, 15), d.ToDateTime());
        Assert.Null(((DateTime?)null).ToDateOnly());
        Assert.Null(((DateOnly?)null).ToDateTime());
    }
}
