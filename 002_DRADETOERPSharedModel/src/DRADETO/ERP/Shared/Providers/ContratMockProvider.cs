/*
 * Builds a fixed maintenance contract for printing from MockSharedData's emitter and client, a
 * subject, three numbered clauses and two signature captions. Unlike the credit note, quote and
 * invoice providers, it sets no lines, VAT table or totals.
 */
using DRADETO.ERP.Shared.Model.ToPrint;
using System;
using System.Collections.Generic;

namespace DRADETO.ERP.Shared.Providers
{
    public static class ContratMockProvider
    {
        public static ContratToPrint GetMockData()
        {
            // Date takes DateTime.Now at call time, so two calls differ only in that timestamp.
            return new ContratToPrint
            {
                NumeroDocument = "CON-2026-0087",
                Date = DateTime.Now,
                Devise = "EUR",
                Emetteur = MockSharedData.GetEmetteur(),
                Client = MockSharedData.GetClient(),
                Objet = "Contrat de maintenance annuelle des équipements paratonnerres et cloches",

                Clauses = new List<ContratClausePrint>
                {
                    new ContratClausePrint
                    {
                        // Article numbers are strings typed in order, and nothing derives them
                        // from the clause position. Adding or removing a clause means renumbering
                        // by hand.
                        NumeroArticle = "1",
                        TitreArticle = "Objet du contrat",
                        ContenuArticle = "Le présent contrat a pour objet la maintenance préventive annuelle des paratonnerres installés sur les édifices désignés en annexe."
                    },
                    new ContratClausePrint
                    {
                        NumeroArticle = "2",
                        TitreArticle = "Fréquence et visites",
                        ContenuArticle = "DRADETO SOLUTIONS s'engage à réaliser une visite de contrôle par an, incluant la vérification ohmmique des prises de terre."
                    },
                    new ContratClausePrint
                    {
                        NumeroArticle = "3",
                        TitreArticle = "Conditions financières",
                        ContenuArticle = "La redevance annuelle de maintenance est fixée à 450,00 EUR HT, révisable annuellement selon l'indice SYNTEC."
                    }
                },

                MentionSignatureEmetteur = "Pour le prestataire, Bon pour accord",
                MentionSignatureClient = "Pour le client, Lu et approuvé",
                MentionsLegales = "Contrat conclu pour une durée d'un an renouvelable par tacite reconduction."
            };
        }
    }
}
