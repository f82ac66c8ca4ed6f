/*
 * Builds a fixed payment reminder for printing from MockSharedData's emitter and client, an
 * opening text, a closing text asking for payment within 8 days, and a legal notice. It sets no
 * list of unpaid invoices or amounts, so only the surrounding texts are filled.
 */
using DRADETO.ERP.Shared.Model.ToPrint;
using System;

namespace DRADETO.ERP.Shared.Providers
{
    public static class RelanceMockProvider
    {
        public static RelanceToPrint GetMockData()
        {
            return new RelanceToPrint
            {
                NumeroDocument = "REL-2026-0002",
                Date = DateTime.Now,
                Devise = "EUR",
                Emetteur = MockSharedData.GetEmetteur(),
                Client = MockSharedData.GetClient(),
                TexteIntroductif = "Sauf erreur de notre part, les factures ci-dessous restent impayées à ce jour dans nos livres malgré nos précédentes relances.",
                TexteConclusion = "Nous vous prions de bien vouloir procéder au règlement de la somme globale sous 8 jours afin d'éviter toute procédure de recouvrement contentieux.",
                MentionsLegales = "Pénalités de retard exigibles au taux légal après mise en demeure."
            };
        }
    }
}
