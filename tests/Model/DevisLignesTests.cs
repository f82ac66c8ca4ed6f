/*
 * Tests the quote line model and the quote-to-invoice conversion. A discount entered as a rate is
 * recomputed from the line amount whenever the quantity changes. A discount entered as an amount
 * clears the rate and no longer moves with the quantity. Converting a quote keeps its ordinary
 * lines and only the options that were selected, each at full progress.
 */
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Xunit;

namespace Tests.Model;

public class DevisLignesTests
{
    // Une remise en % suit la quantité ; une remise saisie en montant abandonne le % et reste fixe.
    [Fact]
    public void RemiseEnPourcentSuitLaQuantite_RemiseEnMontantResteFixe()
    {
        var ligne = new BDevisLigneToEdit { PrixUnitaireHT = 100m, Quantite = 2m, TauxTva = 20m };
        ligne.TauxRemise = 10m;
        // Traced: 2 × 100 = 200, 10 % gives a discount of 20, HT 180, VAT 20 % = 36, TTC 216.
        Assert.Equal((20m, 180m, 36m, 216m), (ligne.RemiseMontant, ligne.MontantHT, ligne.MontantTVA, ligne.MontantTTC));

        ligne.Quantite = 3m;
        // The rate survives the quantity change and the amount follows it: 3 × 100 = 300, 10 % =
        // 30, HT 270.
        Assert.Equal((10m, 30m, 270m), (ligne.TauxRemise, ligne.RemiseMontant, ligne.MontantHT));

        ligne.RemiseMontant = 25m;
        // Once an amount is typed, 4 × 100 = 400 minus the fixed 25 gives 375, and the rate
        // becomes null.
        ligne.Quantite = 4m;
        Assert.Null(ligne.TauxRemise);
        Assert.Equal((25m, 375m), (ligne.RemiseMontant, ligne.MontantHT));
    }

    // Devis facturé : les options non retenues ne passent pas sur la facture, chaque ligne y est à 100 %.
    [Fact]
    public void DevisEnFacture_SansLesOptionsNonRetenues()
    {
        static BDevisLigneToEdit Ligne(string code, decimal pu, bool option = false, bool retenue = false)
            => new() { Code = code, Quantite = 1m, PrixUnitaireHT = pu, IsOptional = option, IsOptionalSelected = retenue };
        var devis = new BDevisToEdit { Id = 7, ClientId_Contractant = 3, ClientEntete_Contractant = "Mairie" };
        devis.Lignes = [Ligne("A", 100m), Ligne("OPT-NON", 50m, option: true), Ligne("OPT-OUI", 30m, option: true, retenue: true)];

        // The argument is the number of days from today to the due date.
        var facture = devis.ToFacture(30);

        Assert.Equal((7, 3, "Mairie", DateTime.Today.AddDays(30)), (facture.SourceDevisId, facture.ClientId, facture.ClientEntete, facture.DateEcheance));
        // The unselected option is dropped, and the order of the remaining lines is kept.
        Assert.Equal(["A", "OPT-OUI"], facture.Lignes.Select(l => l.Code));
        Assert.All(facture.Lignes, l => Assert.Equal(100m, l.AvancementPrct));
        // Only A and OPT-OUI count, so 130 HT gives 156 TTC.
        Assert.Equal(156m, facture.Lignes.Sum(l => l.MontantTTC));
    }
}
