/*
 * Builds a fixed quote for printing from MockSharedData's emitter, client and service lines. Its
 * VAT table and totals are derived from the lines as the credit-note provider does, and it adds a
 * validity date.
 */
using DRADETO.ERP.Shared.Model.ToPrint;
using System;
using System.Linq;

namespace DRADETO.ERP.Shared.Providers
{
    public static class DevisMockProvider
    {
        public static DevisToPrint GetMockData()
        {
            var lignes = MockSharedData.GetLignesService();
            var tableau = MockSharedData.BuildTableTva(lignes);
            // Worked totals: 750 + 950 = 1700.00 before tax and 340.00 VAT at 20%, so TotalTTC and
            // NetAPayer are both 2040.00.
            decimal totalHt = lignes.Sum(l => l.MontantHT);
            decimal totalTva = tableau.Sum(t => t.MontantTva);

            return new DevisToPrint
            {
                NumeroDocument = "DEV-2026-0018",
                Date = DateTime.Now,
                DateValidite = DateTime.Now.AddDays(30), // Devis valable 1 mois ajouté à la date du devis
                Devise = "EUR",
                Emetteur = MockSharedData.GetEmetteur(),
                Client = MockSharedData.GetClient(),
                Objet = "Prestation de conseil et formation .NET",
                Lignes = lignes,
                TableauTva = tableau,
                TotalHT = totalHt,
                TotalTVA = totalTva,
                TotalTTC = totalHt + totalTva,
                NetAPayer = totalHt + totalTva,
                MentionsLegales = "Devis valable 30 jours. Toute commande implique l'acceptation de nos CGV."
            };
        }
    }
}
