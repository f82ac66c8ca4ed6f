/*
 * Builds one fixed intervention report for printing, combining MockSharedData's emitter and client
 * with a full set of visit data. That data covers planned and actual dates, time and mileage,
 * intervention categories, each check flag with its remark, the earth resistance reading,
 * follow-up notes and billing state.
 */
using DRADETO.ERP.Shared.Model.ToPrint;
using System;

namespace DRADETO.ERP.Shared.Providers
{
    public static class InterventionMockProvider
    {
        /// <summary>
        /// Returns a new instance on each call, built alongside fresh emitter and client objects
        /// from MockSharedData.
        /// </summary>
        public static InterventionToPrint GetMockData()
        {
            // Keep these values consistent when editing. Temps_Passe of 180 minutes matches
            // Heure_Debut 9:00 to Heure_Fin 12:00, and the three dates all take today's date from
            // DateTime.Now. Remark texts are set independently of their flags, so Verif_Battant is
            // false while its text still describes the work to plan. With Intervention_Facturee
            // false, DevisId and FactureId stay null. Kilometrage takes a decimal literal and
            // Valeur_Ohmique a double one.
            return new InterventionToPrint
            {
                Id = 124,
                NumeroDocument = "INT-124",
                Date = DateTime.Now,
                Devise = "EUR",
                Emetteur = MockSharedData.GetEmetteur(),
                Client = MockSharedData.GetClient(),
                Objet = "Vérification et maintenance annuelle des installations techniques",

                IsActive = true,
                Date_Planifiee_Debut = DateOnly.FromDateTime(DateTime.Now),
                Date_Planifiee_Fin = DateOnly.FromDateTime(DateTime.Now),
                Date_Intervention = DateOnly.FromDateTime(DateTime.Now),
                Temps_Passe = 180, // 3 heures
                Kilometrage = 45.5m,

                CE_Cloche = true,
                CE_Paratonnerre = false,
                Depannage_CE = false,

                Cloches = true,
                Horloge = true,
                Travaux = false,
                Paratonnerre = false,

                Verif_Cloche = true,
                Verif_Cloches_Text = "L'ensemble des cloches fonctionne normalement.",
                Verif_Suspensions = true,
                Verif_Suspensions_Text = "Suspensions métalliques en bon état.",
                Verif_Battant = false,
                Verif_Battant_Text = "Prévoir remplacement de la baudruche sur la cloche n°2.",
                Verif_Beffroi = true,
                Verif_Beffroi_Text = "Structure bois saine, pas de jeu constaté.",

                Verif_Moteurs_Volee = true,
                Verif_Moteurs_Volee_Text = "Graissage effectué.",
                Verif_Moteurs_Tintement = true,
                Verif_Coffret_Beffroi = true,
                Verif_Tableau = true,
                Verif_Cadran = true,
                Verif_Cadran_Text = "Rétroéclairage opérationnel.",
                Verif_Minuterie = true,

                Controle_Visuel = true,
                Controle_Visuel_Text = "RAS",
                Controle_Descente = false,
                Controle_Prises = false,
                Valeur_Ohmique = 12.4, // Valeur fictive conforme
                Controle_Parafoudre = false,

                Observations = "Cloche n°2 : la baudruche montre des signes de fatigue avancés, remplacement recommandé à la prochaine visite de contrôle.",
                A_Faire = "Remplacement de baudruche cloche n°2 à planifier.",

                Verif_Essai_Cloche = true,
                Verif_Essai_Cloche_Text = "Essais de sonnerie concluants.",
                Verif_Horloge_Mecanique = false,
                Verif_Acces = true,
                Verif_Acces_Text = "Accès sécurisé et propre.",
                Verif_Plancher_Trappes = true,
                Verif_Grillage = true,
                Verif_Grillage_Text = "Grillage anti-pigeons en place et fonctionnel.",
                Verif_Abats_Sons = true,
                Verif_Presence_Antenne = false,

                Intervention_Facturee = false,
                A_Finir = false,

                Heure_Debut = new TimeOnly(9, 0),
                Heure_Fin = new TimeOnly(12, 0),
                DevisId = null,
                FactureId = null,
                Facture_Attente = false
            };
        }
    }
}
