/*
 * Builds a complete fixed invoice for printing with its own emitter, client and three lines at two
 * VAT rates, instead of using MockSharedData. A loop sums the before-tax amounts, then lines are
 * grouped by rate to fill the VAT recap, and the recap's amounts give the VAT total. The same
 * client object is assigned as both billed and delivered party, so changing one changes the other.
 * The due date is 30 days after the call time.
 */
using DRADETO.ERP.Shared.Model.ToPrint;
using System;
using System.Linq;

namespace DRADETO.ERP.Shared.Providers
{
    public static class FactureMockProvider
    {
        public static FactureToPrint GetMockData()
        {
            // Quantities reused by the lines below; changing one does not recompute MontantHT,
            // which is typed separately.
            int qte1 = 1;
            int qte2 = 2;

            // 1. Émetteur (DEV ARCHITECT SOLUTIONS)
            var emetteur = new CompanyToPrint
            {
                RaisonSociale = "DEV ARCHITECT SOLUTIONS",
                Siret = "12345678901234",
                NumeroTvaIntra = "FR12345678901",
                Adresse = "12 Rue de l'Innovation",
                CodePostal = "75001",
                Ville = "PARIS",
                CodePays = "FR",
                Telephone = "01 23 45 67 89",
                Email = "contact@emetteur-demo.example"
            };

            // 2. Client
            var clientInfo = new ClientInfoToPrint
            {
                CodeClient = "CLI-2026-001",
                Nom = "CLIENT LOGISTIQUE SAS",
                Siret = "98765432100015",
                Adresse_Txt = "45 Avenue des Entrepreneurs" + Environment.NewLine + "Bâtiment B - ZI Nord",
                CodePostal = "33000",
                Ville = "BORDEAUX",
                CodePays = "FR"
            };

            // 3. Lignes de facturation
            var lignes = new System.Collections.Generic.List<DocumentLinePrint>
            {
                new DocumentLinePrint
                {
                    // Each MontantHT is entered by hand and matches quantity times unit price (1 ×
                    // 2500.00, 2 × 120.00, 1 × 15.50). The totals read MontantHT only.
                    ReferenceProduit = "DEV-FULLSTACK",
                    DescriptionComplementaire = "Développement module Report Designer (Forfait)",
                    Quantite = qte1,
                    UniteMesure = "C62",
                    PrixUnitaireHT = 2500.00m,
                    TauxTva = 20.0m,
                    MontantHT = 2500.00m
                },
                new DocumentLinePrint
                {
                    ReferenceProduit = "CONS-ARCH",
                    DescriptionComplementaire = "Audit architecture WebApi .NET",
                    Quantite = qte2,
                    UniteMesure = "HUR",
                    PrixUnitaireHT = 120.00m,
                    TauxTva = 20.0m,
                    MontantHT = 240.00m
                },
                new DocumentLinePrint
                {
                    ReferenceProduit = "LIV-DOC",
                    DescriptionComplementaire = "Frais d'expédition documentation technique",
                    Quantite = qte1,
                    UniteMesure = "C62",
                    PrixUnitaireHT = 15.50m,
                    TauxTva = 5.5m,
                    MontantHT = 15.50m
                }
            };

            // 4. Calcul des totaux et Récapitulatif TVA
            decimal totalHt = 0;
            var recapTva = new System.Collections.Generic.List<TvaRecap>();

            foreach (var ligne in lignes)
            {
                totalHt += ligne.MontantHT;
            }

            // GroupBy keeps the order in which rates first appear. The recap therefore lists 20%
            // (base 2740.00, VAT 548.00) before 5.5% (base 15.50).
            var groupesTva = lignes.GroupBy(l => l.TauxTva);
            foreach (var groupe in groupesTva)
            {
                decimal baseHt = groupe.Sum(l => l.MontantHT);
                // VAT is rounded once per rate group, not per line: 15.50 × 0.055 = 0.8525 becomes
                // 0.85. A null rate is treated as 0, giving a recap row at rate 0 with no VAT.
                decimal montantBloc = Math.Round(groupe.Sum(l => l.MontantHT * ((l.TauxTva ?? 0) / 100m)), 2);

                recapTva.Add(new TvaRecap
                {
                    Taux = groupe.Key ?? 0,
                    BaseHT = baseHt,
                    MontantTva = montantBloc
                });
            }

            // 548.00 + 0.85 = 548.85 VAT. With 2755.50 before tax, TotalTTC and NetAPayer become
            // 3304.35.
            decimal totalTva = recapTva.Sum(t => t.MontantTva);

            // 5. Assemblage de l'entité racine FactureToPrint
            return new FactureToPrint
            {
                NumeroDocument = "FAC-2026-0042",
                DateDocument = DateTime.Now,
                DateEcheance = DateTime.Now.AddDays(30),
                Devise = "EUR",
                Emetteur = emetteur,
                Client = clientInfo,
                ClientLivre = clientInfo, // Livraison = client dans ce cas
                Lignes = lignes,
                TableauTva = recapTva,
                TotalHT = totalHt,
                TotalTVA = totalTva,
                TotalTTC = totalHt + totalTva,
                NetAPayer = totalHt + totalTva,
                Iban = "FR76 3000 6000 0102 3456 7890 123",
                Bic = "BARCFR2PXXXX",
                ModePaiement = "Virement"
            };
        }
    }
}
