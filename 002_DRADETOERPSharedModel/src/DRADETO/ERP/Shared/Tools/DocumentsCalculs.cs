namespace DRADETO.ERP.Shared.Tools;

public class DocumentLineCalculsResult
{
	public decimal TauxTVA { get; set; }

	public decimal TotalHTAvantRemise { get; set; }
	public decimal? RemiseHTMontant { get; set; }
	public decimal? RemiseHTPrct { get; set; }
	public decimal TotalHT { get; set; }
	public decimal TotalTVA { get; set; }
	public decimal TotalTTC { get; set; }
	
	public decimal? AvancementPrct { get; set; }
}

public class DocumentTVARecap
{
	public decimal Taux { get; set; }
	public decimal BaseHT { get; set; }
	public decimal MontantTVA { get; set; }
}

public class DocumentCalculsResult
{
	public List<DocumentTVARecap> TableauTva { get; set; } = [];

	public decimal TotalHTAvantRemise { get; set; }
	public decimal? RemiseGlobaleMontant { get; set; }
	public decimal? RemiseGlobalePrct { get; set; }
	public decimal TotalHT { get; set; }
	public decimal TotalTVA { get; set; }
	public decimal TotalTTC { get; set; }
	public decimal NetAPayer { get; set; }
}

public static class DocumentsCalculs
{
	/// <summary>
	/// Calcule le montant de remise (précis au centième) à partir du pourcentage
	/// </summary>
	public static decimal? ComputeRemiseMontantFromPrct(
		decimal? prixUnitaire, decimal? quantite, decimal? tauxRemisePrct)
	{
		if (!prixUnitaire.HasValue || !quantite.HasValue || !tauxRemisePrct.HasValue || tauxRemisePrct.Value <= 0)
			return null;

		// Rounded the same way as the line gross total so the percentage maps onto the same base:
		// 2 × 12.345 = 24.69, 10% gives 2.47.
		decimal totalHT = Math.Round(quantite.Value * prixUnitaire.Value, 2, MidpointRounding.AwayFromZero);

		return Math.Round(totalHT * (tauxRemisePrct.Value / 100m), 2, MidpointRounding.AwayFromZero);
	}

	/// <summary>
	/// Calcule les montants d'une ligne de document (précis au centième, avec surcharge PU possible)
	/// </summary>
	public static DocumentLineCalculsResult? GetDocumentLineCalculs(
		decimal? prixUnitaire, decimal? prixUnitaireForce,
		decimal? quantite, decimal? montantRemise, decimal? tauxTva, decimal? avancementPrct = null)
	{
		if (!quantite.HasValue || (!prixUnitaire.HasValue && !prixUnitaireForce.HasValue))
			return null;

		var result = new DocumentLineCalculsResult();

		decimal qty = quantite.Value;

		// Utilise le PU forcé s'il est renseigné, sinon le PU de l'article
		decimal pu = prixUnitaireForce ?? prixUnitaire!.Value;

		decimal txTva = tauxTva ?? 0m;
		// Rates above 1 are read as percentages: 20 gives 0.20, while 0.2 stays 0.2. A 1% rate
		// must therefore be passed as 0.01, because 1 is taken as a fraction of 100%.
		decimal rate = txTva > 1m ? txTva / 100m : txTva;

		result.TauxTVA = txTva;
		result.AvancementPrct = avancementPrct;
		// Progress defaults to 100%, so a missing value bills the full line.
		decimal ratio = (avancementPrct ?? 100m) / 100m;

		// Gross total is rounded before discount: 3 × 10.005 = 30.015 becomes 30.02.
		decimal totalHTBrut = Math.Round(qty * pu, 2, MidpointRounding.AwayFromZero);

		// Zero or negative discounts are ignored and leave both discount fields null.
		if (montantRemise.HasValue && montantRemise.Value > 0)
		{
			result.RemiseHTMontant = Math.Round(montantRemise.Value, 2, MidpointRounding.AwayFromZero);
			// Skips the percentage when the gross total is zero to avoid dividing by zero.
			if (totalHTBrut != 0)
				result.RemiseHTPrct = Math.Round(result.RemiseHTMontant.Value / totalHTBrut * 100m, 2, MidpointRounding.AwayFromZero);
		}

		// Progress applies to both totals, so a partial line still reports its discount
		// proportionally.
		result.TotalHTAvantRemise = Math.Round(totalHTBrut * ratio, 2, MidpointRounding.AwayFromZero);

		// HT NET de la ligne (Après remise, avant TVA)
		result.TotalHT = Math.Round((totalHTBrut - (result.RemiseHTMontant ?? 0)) * ratio, 2, MidpointRounding.AwayFromZero);

		// TVA de la ligne (Calculée sur le HT de la ligne)
		result.TotalTVA = Math.Round(result.TotalHT * rate, 2, MidpointRounding.AwayFromZero);

		// TTC de la ligne (HT + TVA)
		result.TotalTTC = result.TotalHT + result.TotalTVA;

		return result;
	}

	/// <summary>
	/// Sums already-rounded line totals, so document totals match the sum of the printed lines.
	/// </summary>
	public static DocumentCalculsResult GetDocumentCalculs(
		IEnumerable<DocumentLineCalculsResult> lines,
		decimal montantDejaPaye)
	{
		var result = new DocumentCalculsResult();

		// A null list yields all-zero totals with nothing deducted for amounts already paid.
		if (lines == null)
		{
			return result;
		}

		var lineResults = lines.Where(l => l != null).Select(l => l!).ToList();

		// Somme des totaux des lignes
		foreach (var d in lineResults)
		{
			result.TotalHTAvantRemise += d.TotalHTAvantRemise;
			// On somme les HT de ligne, qui intègrent la remise de ligne
			result.TotalHT += d.TotalHT;
			// On somme les TVA de ligne
			result.TotalTVA += d.TotalTVA;
		}

		// Rates are grouped by the raw value given to each line, so 20 and 0.2 form separate rows;
		// rows with zero or negative base are dropped after ordering.
		result.TableauTva = lineResults
			.GroupBy(l => l.TauxTVA)
			.Select(g => new DocumentTVARecap
			{
				Taux = g.Key,
				BaseHT = g.Sum(l => l.TotalHT),
				MontantTVA = g.Sum(l => l.TotalTVA)
			})
			.OrderBy(t => t.Taux)
			.Where(o => o.BaseHT > 0)
			.ToList();

		// Calcul de la remise globale apparente (différence entre le total de base sans remise et le total NET)
		decimal diffRemise = result.TotalHTAvantRemise - result.TotalHT;
		// Differences of a cent or less are treated as rounding and report no global discount.
		if (diffRemise > 0.01m) // Tolérance arrondi
		{
			result.RemiseGlobaleMontant = Math.Round(diffRemise, 2, MidpointRounding.AwayFromZero);
			if (result.TotalHTAvantRemise != 0)
				result.RemiseGlobalePrct = Math.Round(result.RemiseGlobaleMontant.Value / result.TotalHTAvantRemise * 100m, 2, MidpointRounding.AwayFromZero);
		}

		result.TotalTTC = result.TotalHT + result.TotalTVA;

		// Can be negative when more has been paid than the total.
		result.NetAPayer = result.TotalTTC - montantDejaPaye;

		return result;
	}
}
