/*
 * Builds a fixed credit note for printing from MockSharedData's emitter, client and service lines.
 * The VAT table and totals are derived from those lines, not typed in, and the date is taken from
 * DateTime.Now on each call.
 */
using DRADETO.ERP.Shared.Model.ToPrint;
using System;
using System.Linq;

namespace DRADETO.ERP.Shared.Providers
{
    public static class AvoirMockProvider
    {
        public static AvoirToPrint GetMockData()
        {
            var lignes = MockSharedData.GetLignesService();
            var tableau = MockSharedData.BuildTableTva(lignes);
            // With the two shared lines this gives 1700.00 before tax and one 20% row of 340.00
            // VAT. Both TotalTTC and NetAPayer come to 2040.00.
            decimal totalHt = lignes.Sum(l => l.MontantHT);
            decimal totalTva = tableau.Sum(t => t.MontantTva);

            return new AvoirToPrint
            {
                NumeroDocument = "AVO-2026-0004",
                Date = DateTime.Now,
                Devise = "EUR",
                Emetteur = MockSharedData.GetEmetteur(),
                Client = MockSharedData.GetClient(),
                Objet = "Annulation partielle facture FAC-2026-0154",
                NumeroFactureOrigine = "FAC-2026-0154",
                Lignes = lignes,
                TableauTva = tableau,
                TotalHT = totalHt,
                TotalTVA = totalTva,
                TotalTTC = totalHt + totalTva,
                NetAPayer = totalHt + totalTva,
                MentionsLegales = "Avoir à déduire de votre prochaine facture."
            };
        }
    }
}
