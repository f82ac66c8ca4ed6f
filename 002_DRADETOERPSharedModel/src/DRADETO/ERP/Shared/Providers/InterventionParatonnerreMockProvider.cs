/*
 * Builds a minimal fixed InterventionParatonnerreToPrint from identifiers, the current date,
 * currency, MockSharedData's emitter and client, a subject and the active flag, with no check data
 * set. It reuses Id 124 and number INT-124 from the intervention provider.
 */
using DRADETO.ERP.Shared.Model.ToPrint;
using System;

namespace DRADETO.ERP.Shared.Providers
{
    public static class InterventionParatonnerreMockProvider
    {
        public static InterventionParatonnerreToPrint GetMockData()
        {
            return new InterventionParatonnerreToPrint
            {
                Id = 124,
                NumeroDocument = "INT-124",
                Date = DateTime.Now,
                Devise = "EUR",
                Emetteur = MockSharedData.GetEmetteur(),
                Client = MockSharedData.GetClient(),
                Objet = "Vérification Paratonnerre",
                IsActive = true
            };
        }
    }
}
