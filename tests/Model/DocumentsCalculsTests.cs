using DRADETO.ERP.Shared.Providers;
using DRADETO.ERP.Shared.Tools;
using Xunit;

namespace Tests.Model;

public class DocumentsCalculsTests
{
    // Un devis de trois lignes, calculé comme l'écran d'édition le fait (PU, quantité, remise, TVA, avancement).
    [Fact]
    public void Devis_LignesTotauxEtTableauTva()
    {
        // Ligne 1 : 2 × 12.345 = 24.69, remise 10 % => 2.47 ; HT 22.22 ; TVA 20 % = 4.44
        decimal? remise1 = DocumentsCalculs.ComputeRemiseMontantFromPrct(12.345m, 2m, 10m);
        Assert.Equal(2.47m, remise1);
        var l1 = DocumentsCalculs.GetDocumentLineCalculs(12.345m, null, 2m, remise1, 20m);
        // Ligne 2 : 3 × 150 = 450, remise 45, avancement 50 % => avant remise 225, HT 202.50 ; TVA 10 % = 20.25
        var l2 = DocumentsCalculs.GetDocumentLineCalculs(150m, null, 3m, 45m, 10m, 50m);
        // Ligne 3 : PU forcé 40 (au lieu de 42) × 2.5 = 100, remise 5 => HT 95 ; TVA 20 % = 19
        var l3 = DocumentsCalculs.GetDocumentLineCalculs(42m, 40m, 2.5m, 5m, 20m);

        Assert.Equal((24.69m, 2.47m, 10.00m, 22.22m, 4.44m, 26.66m),
            (l1.TotalHTAvantRemise, l1.RemiseHTMontant, l1.RemiseHTPrct, l1.TotalHT, l1.TotalTVA, l1.TotalTTC));
        Assert.Equal((225.00m, 45m, 10.00m, 202.50m, 20.25m, 222.75m),
            (l2.TotalHTAvantRemise, l2.RemiseHTMontant, l2.RemiseHTPrct, l2.TotalHT, l2.TotalTVA, l2.TotalTTC));
        Assert.Equal((100.00m, 5m, 5.00m, 95.00m, 19.00m, 114.00m),
            (l3.TotalHTAvantRemise, l3.RemiseHTMontant, l3.RemiseHTPrct, l3.TotalHT, l3.TotalTVA, l3.TotalTTC));

        // Ligne sans quantité (commentaire) : pas de calcul, ignorée dans les totaux
        var commentaire = DocumentsCalculs.GetDocumentLineCalculs(10m, null, null, null, 20m);
        Assert.Null(commentaire);

        var doc = DocumentsCalculs.GetDocumentCalculs([l1, commentaire, l2, l3], 100m);

        Assert.Equal(349.69m, doc.TotalHTAvantRemise);
        Assert.Equal(319.72m, doc.TotalHT);
        Assert.Equal(43.69m, doc.TotalTVA);
        Assert.Equal(363.41m, doc.TotalTTC);
        // Remise globale apparente : 349.69 - 319.72 = 29.97, soit 8.57 %
        Assert.Equal(29.97m, doc.RemiseGlobaleMontant);
        Assert.Equal(8.57m, doc.RemiseGlobalePrct);
        Assert.Equal(263.41m, doc.NetAPayer);

        Assert.Collection(doc.TableauTva,
            t => Assert.Equal((10m, 202.50m, 20.25m), (t.Taux, t.BaseHT, t.MontantTVA)),
            t => Assert.Equal((20m, 117.22m, 23.44m), (t.Taux, t.BaseHT, t.MontantTVA)));
    }

    [Fact]
    public void DocumentSansRemise_PasDeRemiseGlobale_EtTropPayeNegatif()
    {
        var l = DocumentsCalculs.GetDocumentLineCalculs(10m, null, 1m, 0m, 5.5m);
        var doc = DocumentsCalculs.GetDocumentCalculs([l], 20m);

        Assert.Null(l.RemiseHTMontant);
        Assert.Null(doc.RemiseGlobaleMontant);
        Assert.Equal(10.55m, doc.TotalTTC);
        Assert.Equal(-9.45m, doc.NetAPayer);
    }

    // Aperçu du concepteur d'états : le devis d'exemple porte des totaux cohérents avec ses lignes.
    [Fact]
    public void DevisMock_TotauxDesLignes()
    {
        var devis = DevisMockProvider.GetMockData();

        Assert.Equal((1700m, 340m, 2040m), (devis.TotalHT, devis.TotalTVA, devis.TotalTTC));
        var tva = Assert.Single(devis.TableauTva);
        Assert.Equal((20m, 1700m, 340m), (tva.Taux, tva.BaseHT, tva.MontantTva));
    }
}
