/*
 * Maps two-letter country codes to French country names and back, using two dictionaries that
 * ignore case. The reverse map is built once from the forward table when the class is first used,
 * so a new pair only has to be added to the table. Both lookups return null for null or unknown
 * input instead of throwing.
 */
namespace DRADETO.ERP.Shared;

public static class CountryConverter
{
	/// <summary>
	/// Keys compare with OrdinalIgnoreCase, so "fr", "Fr" and "FR" all find "France". Each code may
	/// appear only once: a repeated key makes the collection initializer throw when the class is
	/// first used. Codes missing from the table, such as "PL", simply have no entry.
	/// </summary>
	public static readonly Dictionary<string, string> CodeToCountry = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
	{
		{ "AF", "Afghanistan" },
		{ "ZA", "Afrique du Sud" },
		{ "AX", "Åland, Îles" },
		{ "AL", "Albanie" },
		{ "DZ", "Algérie" },
		{ "DE", "Allemagne" },
		{ "DD", "Allemagne de l'EST" },
		{ "AD", "Andorre" },
		{ "AO", "Angola" },
		{ "AI", "Anguilla" },
		{ "AQ", "Antarctique" },
		{ "AG", "Antigua et Barbuda" },
		{ "AN", "Antilles néerlandaises" },
		{ "SA", "Arabie Saoudite" },
		{ "AR", "Argentine" },
		{ "AM", "Arménie" },
		{ "AW", "Aruba" },
		{ "AU", "Australie" },
		{ "AT", "Autriche" },
		{ "AZ", "Azerbaïdjan" },
		{ "BS", "Bahamas" },
		{ "BH", "Bahrein" },
		{ "BD", "Bangladesh" },
		{ "BB", "Barbade" },
		{ "BY", "Bélarus" },
		{ "BE", "Belgique" },
		{ "BZ", "Bélize" },
		{ "BJ", "Bénin" },
		{ "BM", "Bermudes" },
		{ "BT", "Bhoutan" },
		{ "BO", "Bolivie (État plurinational de)" },
		{ "BQ", "Bonaire, Saint-Eustache et Saba" },
		{ "BA", "Bosnie-Herzégovine" },
		{ "BW", "Botswana" },
		{ "BV", "Bouvet, Ile" },
		{ "BR", "Brésil" },
		{ "BN", "Brunéi Darussalam" },
		{ "BG", "Bulgarie" },
		{ "BF", "Burkina Faso" },
		{ "BI", "Burundi" },
		{ "CV", "Cabo Verde" },
		{ "KY", "Caïmans, Iles" },
		{ "KH", "Cambodge" },
		{ "CM", "Cameroun" },
		{ "CA", "Canada" },
		{ "CL", "Chili" },
		{ "CN", "Chine" },
		{ "CX", "Christmas, île" },
		{ "CY", "Chypre" },
		{ "CC", "Cocos/Keeling (Îles)" },
		{ "CO", "Colombie" },
		{ "KM", "Comores" },
		{ "CG", "Congo" },
		{ "CD", "Congo, République démocratique du" },
		{ "CK", "Cook, Iles" },
		{ "KR", "Corée, République de" },
		{ "KP", "Corée, République populaire démocratique de" },
		{ "CR", "Costa Rica" },
		{ "CI", "Côte d'Ivoire" },
		{ "HR", "Croatie" },
		{ "CU", "Cuba" },
		{ "CW", "Curaçao" },
		{ "DK", "Danemark" },
		{ "DJ", "Djibouti" },
		{ "DO", "Dominicaine, République" },
		{ "DM", "Dominique" },
		{ "EG", "Egypte" },
		{ "SV", "El Salvador" },
		{ "AE", "Emirats arabes unis" },
		{ "EC", "Equateur" },
		{ "ER", "Erythrée" },
		{ "ES", "Espagne" },
		{ "EE", "Estonie" },
		{ "US", "Etats-Unis d'Amérique" },
		{ "ET", "Ethiopie" },
		{ "FK", "Falkland/Malouines (Îles)" },
		{ "FO", "Féroé, îles" },
		{ "FJ", "Fidji" },
		{ "FI", "Finlande" },
		{ "FR", "France" },
		{ "GA", "Gabon" },
		{ "GM", "Gambie" },
		{ "GE", "Géorgie" },
		{ "GS", "Géorgie du sud et les îles Sandwich du sud" },
		{ "GH", "Ghana" },
		{ "GI", "Gibraltar" },
		{ "GR", "Grèce" },
		{ "GD", "Grenade" },
		{ "GL", "Groenland" },
		{ "GP", "Guadeloupe" },
		{ "GU", "Guam" },
		{ "GT", "Guatemala" },
		{ "GG", "Guernesey" },
		{ "GN", "Guinée" },
		{ "GW", "Guinée-Bissau" },
		{ "GQ", "Guinée équatoriale" },
		{ "GY", "Guyana" },
		{ "GF", "Guyane française" },
		{ "HT", "Haïti" },
		{ "HM", "Heard, Ile et MacDonald, îles" },
		{ "HN", "Honduras" },
		{ "HK", "Hong Kong" },
		{ "HU", "Hongrie" },
		{ "IM", "Île de Man" },
		{ "UM", "Îles mineures éloignées des Etats-Unis" },
		{ "VG", "Îles vierges britanniques" },
		{ "VI", "Îles vierges des Etats-Unis" },
		{ "IN", "Inde" },
		{ "IO", "Indien (Territoire britannique de l'océan)" },
		{ "ID", "Indonésie" },
		{ "IR", "Iran, République islamique d'" },
		{ "IQ", "Iraq" },
		{ "IE", "Irlande" },
		{ "IS", "Islande" },
		{ "IL", "Israël" },
		{ "IT", "Italie" },
		{ "JM", "Jamaïque" },
		{ "JP", "Japon" },
		{ "JE", "Jersey" },
		{ "JO", "Jordanie" },
		{ "KZ", "Kazakhstan" },
		{ "KE", "Kenya" },
		{ "KG", "Kirghizistan" },
		{ "KI", "Kiribati" },
		{ "KW", "Koweït" },
		{ "LA", "Lao, République démocratique populaire" },
		{ "LS", "Lesotho" },
		{ "LV", "Lettonie" },
		{ "LB", "Liban" },
		{ "LR", "Libéria" },
		{ "LY", "Libye" },
		{ "LI", "Liechtenstein" },
		{ "LT", "Lituanie" },
		{ "LU", "Luxembourg" },
		{ "XX", "Pays inconnu" },
		{ "ZZ", "Pays multiples" },
		{ "GB", "Royaume-Uni de Grande-Bretagne et d'Irlande du Nord" },
		{ "RU", "Russie, Fédération de" },
		{ "CH", "Suisse" },
		{ "SE", "Suède" },
		{ "TN", "Tunisie" },
		{ "TR", "Turquie" },
		{ "UA", "Ukraine" },
		{ "SU", "URSS" },
		{ "UY", "Uruguay" },
		{ "VE", "Venezuela (République bolivarienne du)" },
		{ "VN", "Viet Nam" },
		{ "VD", "Viet Nam (Sud)" },
		{ "WF", "Wallis et Futuna" },
		{ "YE", "Yémen" },
		{ "YU", "Yougoslavie" },
		{ "ZR", "Zaïre" },
		{ "ZM", "Zambie" },
		{ "ZW", "Zimbabwe" }
	};

	/// <summary>
	/// This field must stay declared after CodeToCountry, because static field initializers run in
	/// textual order; placed above it, it would read a null field and throw. ToDictionary swaps key
	/// and value and throws on a repeated name, so country names must also be unique, ignoring
	/// case. It is a snapshot taken at initialization, so later changes to CodeToCountry do not
	/// reach it.
	/// </summary>
	private static readonly Dictionary<string, string> CountryToCode = CodeToCountry.ToDictionary(
		x => x.Value,
		x => x.Key,
		StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// Retourne le nom du pays correspondant au code ISO.
	/// Ex: "FR" => "France"
	/// </summary>
	public static string? GetCountryByCode(string? code)
	{
		// The null check comes first because TryGetValue throws on a null key. For example, "be"
		// yields "Belgique" and "PL" yields null.
		return code != null && CodeToCountry.TryGetValue(code, out string? country) ? country : null;
	}

	/// <summary>
	/// Retourne le code ISO correspondant au nom du pays.
	/// Ex: "France" => "FR"
	/// </summary>
	public static string? GetCodeByCountry(string? country)
	{
		// Matching ignores case but not accents or spelling: "belgique" yields "BE", while
		// "Algerie" without its accent yields null. Names must be given in the table's French
		// form, e.g. "Etats-Unis d'Amérique" for "US".
		return country != null && CountryToCode.TryGetValue(country, out string? code) ? code : null;
	}
}
