/*
 * Supplies the pieces shared by the credit note, quote, contract, intervention and reminder
 * providers: an emitter company, a client, two service lines and a VAT-table builder. Each getter
 * builds new objects on every call. A caller that edits what it receives therefore does not change
 * what other providers get.
 */
using DRADETO.ERP.Shared.Model.ToPrint;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRADETO.ERP.Shared.Providers
{
    public static class MockSharedData
    {
        public static CompanyToPrint GetEmetteur()
        {
            return new CompanyToPrint
            {
                RaisonSociale = "DRADETO SOLUTIONS",
                Siret = "12345678900012",
                NumeroTvaIntra = "FR12123456789",
                Adresse = "Zone Industrielle Sud",
                CodePostal = "69000",
                Ville = "LYON",
                CodePays = "FR",
                Telephone = "04 72 00 00 00",
                Email = "contact@dradeto-solutions.example"
            };
        }

        public static ClientInfoToPrint GetClient()
        {
            return new ClientInfoToPrint
            {
                CodeClient = "CLI-007",
                Nom = "CLIENT TEST SARL",
                Siret = "98765432100011",
                Adresse_Txt = "10 Rue des Lilas",
                CodePostal = "69001",
                Ville = "LYON",
                CodePays = "FR"
            };
        }

        /// <summary>
        /// Amounts are typed, not computed, and agree with quantity times price: 5 × 150.00 =
        /// 750.00 and 10 × 95.00 = 950.00, both at 20%.
        /// </summary>
        public static List<DocumentLinePrint> GetLignesService()
        {
            int qte1 = 5;
            int qte2 = 10;
            return new List<DocumentLinePrint>
            {
                new DocumentLinePrint
                {
                    ReferenceProduit = "SERV-CONS",
                    DescriptionComplementaire = "Prestation de conseil architecture logicielle",
                    Quantite = qte1,
                    UniteMesure = "HUR",
                    PrixUnitaireHT = 150.00m,
                    TauxTva = 20.0m,
                    MontantHT = 750.00m
                },
                new DocumentLinePrint
                {
                    ReferenceProduit = "SERV-DEV",
                    DescriptionComplementaire = "Développement spécifique module ERP",
                    Quantite = qte2,
                    UniteMesure = "HUR",
                    PrixUnitaireHT = 95.00m,
                    TauxTva = 20.0m,
                    MontantHT = 950.00m
                }
            };
        }

        /// <summary>
        /// Groups lines by rate in first-seen order. For each group it sums MontantHT as the base
        /// and rounds the summed VAT to two decimals once. For the service lines this gives one
        /// row: rate 20, base 1700.00, VAT 340.00. A null rate becomes 0, and an empty sequence
        /// yields an empty list.
        /// </summary>
        public static List<TvaRecap> BuildTableTva(IEnumerable<DocumentLinePrint> lignes)
        {
            return lignes.GroupBy(l => l.TauxTva)
                .Select(g => new TvaRecap
                {
                    Taux = g.Key ?? 0,
                    BaseHT = g.Sum(l => l.MontantHT),
                    MontantTva = Math.Round(g.Sum(l => l.MontantHT * ((l.TauxTva ?? 0) / 100m)), 2)
                }).ToList();
        }
    }
}
