/*
 * Defines the shared enumerations of the ERP model, with static helpers that turn them into
 * numbers, French labels, descriptions and colors. Access rights are a long-backed bit set.
 * AccessRightsFromLong and RightCategoriesFromLong unpack a stored long (null meaning no rights)
 * into checkable categories for editing, and RightCategoriesToLong ORs the checked entries back
 * into a long. Each status enum has a _GetAll list of (value, label) tuples that its _GetLabel
 * method searches, falling back to the enum name or number text. GetEtatIntervention derives a
 * planning state from dates, which the description and color helpers then render; no state is
 * kept, and every list is rebuilt on each call.
 */
using DRADETO.ERP.Shared.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace DRADETO.ERP.Shared
{
    /// <summary>
    /// Declared static and non-nested so that the methods whose first parameter uses `this` work as
    /// extension methods on the nested enums, for example statut.StatutDevis_GetLabel().
    /// </summary>
    public static class Enums
    { 
        /// <summary>
        /// The enum's underlying type is long, so the cast keeps every bit unchanged, including
        /// bits that have no named member.
        /// </summary>
        public static long AccessRightsToLong(AccessRights accessRights)
        {
            return (long)accessRights;
        }

        /// <summary>
        /// A null stored value means no rights and yields None. Any other long is cast as is, so
        /// bits with no named member are carried through rather than rejected.
        /// </summary>
        public static AccessRights AccessRightsFromLong(long? accessRights)
        {
            if (accessRights != null)
                return (AccessRights)accessRights;
            else
                return AccessRights.None;
        }

        /// <summary>
        /// ORs the arguments into one bit set; with no arguments the result is None. Example:
        /// Combine(Articles_Read, Sites_Read) gives 16 | 256 = 272.
        /// </summary>
        public static AccessRights AccessRightsCombine(params AccessRights[] rights)
        {
            AccessRights ret = AccessRights.None;
            foreach (AccessRights right in rights)
            {
                ret = ret | right;
            }

            return ret;
        }

        /// <summary>
        /// Inverse of RightCategoriesFromLong. A null list returns null, which AccessRightsFromLong
        /// reads back as None, while an empty list returns 0. Only rights present in the categories
        /// can come out, so a long read through RightCategoriesFromLong and written back here keeps
        /// only the flags those categories show; for example, 8192
        /// (Deprecated_Interventions_CompteRendu) does not survive the round trip.
        /// </summary>
        public static long? RightCategoriesToLong(List<RightCategoryToEdit> RightCategories)
        {
            if (RightCategories != null)
            {
                AccessRights rights = AccessRights.None;
                foreach (RightCategoryToEdit crc in RightCategories)
                {
                    foreach (RightToEdit re in crc.Rights)
                    {
                        // Comparing with true keeps only entries that are explicitly checked;
                        // unchecked entries add nothing, so their bits end up cleared.
                        if (re.IsChecked == true)
                        {
                            rights |= re.RightValue;
                        }
                    }
                }
                return AccessRightsToLong(rights);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the editable view of a rights value: six categories, each holding RightToEdit
        /// entries made from a label, the flag it controls and whether that flag is set in the
        /// input. A null input produces the same lists with nothing checked. Example: 80 (16 | 64)
        /// checks Consultation and Modification under Articles and nothing else. Adding a new right
        /// here also makes it editable and storable through RightCategoriesToLong.
        /// </summary>
        public static List<RightCategoryToEdit> RightCategoriesFromLong(long? accessRights)
        {
            AccessRights rights = AccessRightsFromLong(accessRights);

            // HasFlag on a single-bit member is true exactly when that bit is set in rights, so
            // each entry's checked state reflects one bit.
            return new List<RightCategoryToEdit>()
            {
                new RightCategoryToEdit("Création et modification", 
                    new List<RightToEdit>()
                    {
                        new RightToEdit("Utillisateurs", AccessRights.Users_Management, rights.HasFlag(AccessRights.Users_Management)),
                        new RightToEdit("Groupes", AccessRights.UserGroups_Management, rights.HasFlag(AccessRights.UserGroups_Management)),
                        new RightToEdit("Sociétés", AccessRights.Companies_Management, rights.HasFlag(AccessRights.Companies_Management))
                    }
                ),
                new RightCategoryToEdit("Articles",
                    new List<RightToEdit>()
                    {
                        new RightToEdit("Consultation", AccessRights.Articles_Read, rights.HasFlag(AccessRights.Articles_Read)),
                        new RightToEdit("Création/Suppression", AccessRights.Articles_CreateDelete, rights.HasFlag(AccessRights.Articles_CreateDelete)),
                        new RightToEdit("Modification", AccessRights.Articles_Edit, rights.HasFlag(AccessRights.Articles_Edit))
                    }
                ),
                new RightCategoryToEdit("Sites",
                    new List<RightToEdit>()
                    {
                        new RightToEdit("Consultation", AccessRights.Sites_Read, rights.HasFlag(AccessRights.Sites_Read)),
                        new RightToEdit("Création/Suppression", AccessRights.Sites_CreateDelete, rights.HasFlag(AccessRights.Sites_CreateDelete)),
                        new RightToEdit("Modification", AccessRights.Sites_Edit, rights.HasFlag(AccessRights.Sites_Edit))
                    }
                ),
                new RightCategoryToEdit("Clients",
                    new List<RightToEdit>()
                    {
                        new RightToEdit("Consultation", AccessRights.Clients_Read, rights.HasFlag(AccessRights.Clients_Read)),
                        new RightToEdit("Création/Suppression", AccessRights.Clients_CreateDelete, rights.HasFlag(AccessRights.Clients_CreateDelete)),
                        new RightToEdit("Modification", AccessRights.Clients_Edit, rights.HasFlag(AccessRights.Clients_Edit))
                    }
                ),
                new RightCategoryToEdit("Interventions",
                    new List<RightToEdit>()
                    {
                        new RightToEdit("Planing (Personnel)", AccessRights.Interventions_Read_Personnal, rights.HasFlag(AccessRights.Interventions_Read_Personnal)),
                        new RightToEdit("Planing (Général)", AccessRights.Interventions_Read_All, rights.HasFlag(AccessRights.Interventions_Read_All)),
                        new RightToEdit("Planification/Création", AccessRights.Interventions_PlanificationCreation, rights.HasFlag(AccessRights.Interventions_PlanificationCreation)),
                        new RightToEdit("Modification interventions terminées", AccessRights.Interventions_Terminees_Modification, rights.HasFlag(AccessRights.Interventions_Terminees_Modification))
                    }
                ),
                new RightCategoryToEdit("Facturation",
                    new List<RightToEdit>()
                    {
                        new RightToEdit("Consultation des factures", AccessRights.Facture_Read, rights.HasFlag(AccessRights.Facture_Read)),
                        new RightToEdit("Création/modification des factures", AccessRights.Facture_Write, rights.HasFlag(AccessRights.Facture_Write)),
                        new RightToEdit("Consultation des devis", AccessRights.Devis_Read, rights.HasFlag(AccessRights.Devis_Read)),
                        new RightToEdit("Consultation des devis (sans prix)", AccessRights.Devis_ReadSansPrix, rights.HasFlag(AccessRights.Devis_ReadSansPrix)),
                        new RightToEdit("Création/modification des devis", AccessRights.Devis_Write, rights.HasFlag(AccessRights.Devis_Write)),
                    }
                )
            };
        }

        /// <summary>
        /// Each member other than None is a single power of two, so rights combine with | and are
        /// tested with HasFlag. The long base leaves room for bits beyond 32. Values are persisted
        /// as numbers, so existing members must keep their values.
        /// </summary>
        [Flags]
        public enum AccessRights : long
        {
            /// <summary>
            /// Zero has no bits, so rights.HasFlag(None) is true for every value; it is meant as
            /// the empty set, not as a right to test for.
            /// </summary>
            [Description("Aucun")]
            None = 0,

            /// <summary>
            /// The bit worth 1 is not assigned to any member.
            /// </summary>
            [Description("Création et modification d'utilisateurs")]
            Users_Management = 2,

            [Description("Création et modification de groupes")]
            UserGroups_Management = 4,

            [Description("Création et modification de sociétés")]
            Companies_Management = 8,

            [Description("Consultation des articles")]
            Articles_Read = 16,

            [Description("Création/Suppression d'articles")]
            Articles_CreateDelete = 32,

            [Description("Modification d'articles")]
            Articles_Edit = 64,

            /// <summary>
            /// The bit worth 128 is not assigned; numbering resumes at 256.
            /// </summary>
            [Description("Consultation des sites")]
            Sites_Read = 256,

            [Description("Création/Suppression de site")]
            Sites_CreateDelete = 512,

            [Description("Modification des sites")]
            Sites_Edit = 1024,

            [Description("Consultation des interventions (personnelles)")]
            Interventions_Read_Personnal = 2048,

            [Description("Consultation des interventions (toutes)")]
            Interventions_Read_All = 4096,

            /// <summary>
            /// The Deprecated_ members keep their bits reserved but appear in neither
            /// RightCategoriesFromLong nor GetAllAccessRights.
            /// </summary>
            [Description("Compte rendu d'intervention")]
            Deprecated_Interventions_CompteRendu = 8192,

            [Description("Planification des interventions")]
            Interventions_PlanificationCreation = 16384,

            [Description("Facturation des interventions")]
            Deprecated_Interventions_Facturation = 32768,

            [Description("Factures (Lecture)")]
            Facture_Read = 65536,

            [Description("Factures (Ecriture)")]
            Facture_Write = 131072,

            [Description("Devis (Lecture)")]
            Devis_Read = 262144,

            [Description("Devis (Lecture, sans prix)")]
            Devis_ReadSansPrix = 524288,

            [Description("Devis (Ecriture)")]
            Devis_Write = 1048576,

            [Description("Consultation des clients")]
            Clients_Read = 2097152,

            [Description("Création/Suppression de client")]
            Clients_CreateDelete = 4194304,

            [Description("Modification des clients")]
            Clients_Edit = 8388608,

            [Description("Modification des interventions terminées")]
            Interventions_Terminees_Modification = 16777216
        }

        /// <summary>
        /// Returns seventeen individual flags in a fixed order. None and the two Deprecated_
        /// members are not among them.
        /// </summary>
        public static List<AccessRights> GetAllAccessRights() 
        {
            return new List<AccessRights>()
            {
                AccessRights.Users_Management,
                AccessRights.UserGroups_Management,
                AccessRights.Companies_Management,
                AccessRights.Articles_Read,
                AccessRights.Articles_CreateDelete,
                AccessRights.Articles_Edit,
                AccessRights.Sites_Read,
                AccessRights.Sites_CreateDelete,
                AccessRights.Sites_Edit,
                AccessRights.Interventions_Read_Personnal,
                AccessRights.Interventions_Read_All,
                AccessRights.Interventions_PlanificationCreation,
                AccessRights.Facture_Read,
                AccessRights.Facture_Write,
                AccessRights.Devis_Read,
                AccessRights.Devis_ReadSansPrix,
                AccessRights.Devis_Write
            };
        }

        #region ClientActiveState

        /// <summary>
        /// Not a flags enum: a client has exactly one of these states. The Description texts match
        /// the labels in ClientActiveState_GetAll.
        /// </summary>
        public enum ClientActiveState
        {
            [Description("Actif")]
            Active = 0,
            [Description("Sommeil")]
            InSleeping = 1,
            [Description("Bloqué")]
            Blocked = 2,
            [Description("Partiellement bloqué")]
            PartiallyBlocked = 3,
            [Description("Défaut de paiement")]
            NonPayment = 4
        }

        public static List<Tuple<ClientActiveState, string>> ClientActiveState_GetAll()
        {
            return
            [
                Tuple.Create(ClientActiveState.Active, "Actif"),
                Tuple.Create(ClientActiveState.InSleeping, "Sommeil"),
                Tuple.Create(ClientActiveState.Blocked, "Bloqué"),
                Tuple.Create(ClientActiveState.PartiallyBlocked, "Partiellement bloqué"),
                Tuple.Create(ClientActiveState.NonPayment, "Défaut de paiement")
            ];
        }

        /// <summary>
        /// Takes a raw int rather than the enum, comparing it through a cast. An unknown number
        /// falls back to its own digits, so 7 yields "7".
        /// </summary>
        public static string ClientActiveState_GetLabel(int statut)
        {
            return ClientActiveState_GetAll().FirstOrDefault(t => (int)t.Item1 == statut)?.Item2 ?? statut.ToString();
        }
        #endregion

        #region SiteExportType
        /// <summary>
        /// Plain values, not flags, even though 3 equals 1 | 2 numerically.
        /// </summary>
        public enum SiteExportType : short
        {
            Tous = 0,
            CE_Cloche = 1,
            CE_Paratonnerre = 2,
            CE_ClocheEtParatonnerre = 3
        }
        #endregion

        #region StatutDevis
        /// <summary>
        /// The EnumMember values take effect only in serializers that honor that attribute; the
        /// on-screen labels come from StatutDevis_GetAll instead.
        /// </summary>
        public enum StatutDevis : short
        {
            /// <summary>
            /// Aucun has no EnumMember and no entry in StatutDevis_GetAll, so its label falls back
            /// to the text "Aucun".
            /// </summary>
            Aucun = -1,
            [EnumMember(Value = "0 = Brouillon")]
            Brouillon = 0,
            [EnumMember(Value = "1 = Envoyé")]
            Envoye = 1,
            [EnumMember(Value = "2 = Accepté")]
            Accepte = 2,
            /// <summary>
            /// The member is named Perdu, but both its EnumMember value and its label read as
            /// refused.
            /// </summary>
            [EnumMember(Value = "3 = Refusé")]
            Perdu = 3,
            [EnumMember(Value = "4 = Annulé")]
            Annule = 4,
            [EnumMember(Value = "5 = Facturé")]
            Facture = 5,
            [EnumMember(Value = "6 = Termine")]
            Termine = 6
        }

        public static List<Tuple<StatutDevis, string>> StatutDevis_GetAll()
        {
            return
            [
                Tuple.Create(StatutDevis.Brouillon, "Brouillon"),
                Tuple.Create(StatutDevis.Envoye, "Envoyé"),
                Tuple.Create(StatutDevis.Accepte, "Accepté"),
                Tuple.Create(StatutDevis.Perdu, "Refusé"),
                Tuple.Create(StatutDevis.Annule, "Annulé"),
                Tuple.Create(StatutDevis.Facture, "Facturé"),
                Tuple.Create(StatutDevis.Termine, "Terminé")
            ];
        }

        /// <summary>
        /// Searches the label list for the value; values not in the list, such as Aucun or an
        /// undefined number, return the enum's ToString text.
        /// </summary>
        public static string StatutDevis_GetLabel(this StatutDevis statut)
        {
            return StatutDevis_GetAll().FirstOrDefault(t => t.Item1 == statut)?.Item2 ?? statut.ToString();
        }
        #endregion

        #region StatutFacture
        /// <summary>
        /// Starts at 0, so default(StatutFacture) is EnAttente.
        /// </summary>
        public enum StatutFacture : short
        {
            [EnumMember(Value = "0 = EnAttente")]
            EnAttente = 0,
            [EnumMember(Value = "1 = Envoyé/Déposé")]
            Envoye = 1,
            [EnumMember(Value = "2 = PartiellemendPayee")]
            PartiellemendPayee = 2,
            [EnumMember(Value = "3 = Payee")]
            Payee = 3,
            [EnumMember(Value = "4 = EnRetard")]
            EnRetard = 4,
            [EnumMember(Value = "5 = Annulee")]
            Annulee = 5
        }

        /// <summary>
        /// Labels differ from the member names: EnAttente shows as a draft and Payee as
        /// paid/settled. Every member appears exactly once.
        /// </summary>
        public static List<Tuple<StatutFacture, string>> StatutFacture_GetAll()
        {
            return
            [
                Tuple.Create(StatutFacture.EnAttente, "Brouillon"),
                Tuple.Create(StatutFacture.Envoye, "Envoyée/Déposée"),
                Tuple.Create(StatutFacture.PartiellemendPayee, "Partiel"),
                Tuple.Create(StatutFacture.Payee, "Payé/Soldé"),
                Tuple.Create(StatutFacture.EnRetard, "En retard"),
                Tuple.Create(StatutFacture.Annulee, "Annulée")
            ];
        }

        /// <summary>
        /// Unlisted values fall back to ToString, which for an undefined number gives its digits.
        /// </summary>
        public static string StatutFacture_GetLabel(this StatutFacture statut)
        {
            return StatutFacture_GetAll().FirstOrDefault(t => t.Item1 == statut)?.Item2 ?? statut.ToString();
        }
        #endregion

        #region InterventionEtatPlanificationEnum
        /// <summary>
        /// The states are produced by GetEtatIntervention and explained by
        /// InterventionEtatPlanification_GetDescription, so a new member needs a case in both, as
        /// well as in the color switch.
        /// </summary>
        public enum InterventionEtatPlanification : short
        {
            [EnumMember(Value = "0 = Non planifiée")]
            NonPlannifiee = 0,
            [EnumMember(Value = "1 = Planifiée")]
            Plannifiee = 1,
            [EnumMember(Value = "2 = A faire")]
            AFaire = 2,
            [EnumMember(Value = "3 = En retard")]
            EnRetard = 3,
            [EnumMember(Value = "4 = Terminée")]
            Terminee = 4,
            [EnumMember(Value = "5 = A finir")]
            AFinir = 5
        }

        /// <summary>
        /// Lists all six members in numeric order, each with its French label.
        /// </summary>
        public static List<Tuple<InterventionEtatPlanification, string>> InterventionEtatPlanification_GetAll()
        {
            return
            [
                Tuple.Create(InterventionEtatPlanification.NonPlannifiee, "Non planifiée"),
                Tuple.Create(InterventionEtatPlanification.Plannifiee, "Planifiée"),
                Tuple.Create(InterventionEtatPlanification.AFaire, "A faire"), Tuple.Create(InterventionEtatPlanification.EnRetard, "En retard"),
                Tuple.Create(InterventionEtatPlanification.Terminee, "Terminée"),
                Tuple.Create(InterventionEtatPlanification.AFinir, "A finir")
            ];
        }

        public static string InterventionEtatPlanification_GetLabel(this InterventionEtatPlanification statut)
        {
            return InterventionEtatPlanification_GetAll().FirstOrDefault(t => t.Item1 == statut)?.Item2 ?? statut.ToString();
        }

        /// <summary>
        /// Returns a two-line text: the state, then the date rule that produces it in
        /// GetEtatIntervention. The line break comes from Environment.NewLine, so it depends on the
        /// platform.
        /// </summary>
        public static string InterventionEtatPlanification_GetDescription(this InterventionEtatPlanification statut)
        {
            switch (statut)
            {
                case InterventionEtatPlanification.NonPlannifiee:
                    return "Intervention non planifiée" + Environment.NewLine + @"-> Pas de date de début ni de fin";
                case InterventionEtatPlanification.Plannifiee:
                    return "Intervention planifiée pour plus tard" + Environment.NewLine + @"-> La date de début n'est pas encore atteinte";
                case InterventionEtatPlanification.AFaire:
                    return "Intervention planifiée à faire" + Environment.NewLine + @"-> La date de début est dépassée, mais pas la date de fin";
                case InterventionEtatPlanification.EnRetard:
                    return "Intervention planifiée en retard" + Environment.NewLine + @"-> La date de fin est dépassée";
                case InterventionEtatPlanification.Terminee:
                    return "Intervention terminée" + Environment.NewLine + @"-> Une date de réalisation est saisie, et l'intervention n'est pas marquée comme à finir";
                case InterventionEtatPlanification.AFinir:
                    return "Intervention à finir" + Environment.NewLine + @"-> Une date de réalisation est saisie, et l'intervention est marquée comme à finir";
            }

            // Values outside the switch, such as an undefined number, get the same text as
            // NonPlannifiee.
            return "Intervention non planifiée" + Environment.NewLine + @"-> Pas de date de début ni de fin";
        }

        /// <summary>
        /// Derives the state from the dates and the to-finish flag, checking in a fixed order where
        /// the first match wins. Example, with today being day 10: start on day 5 and end on day 8
        /// gives EnRetard, because the end check runs before the start check; start on day 12 with
        /// no end gives NonPlannifiee, because Plannifiee needs both dates.
        /// </summary>
        public static InterventionEtatPlanification GetEtatIntervention(DateOnly? datePlanifieeDebut, DateOnly? datePlanifieeFin, DateOnly? dateIntervention, bool aFinir)
        {
            // A realisation date overrides every planned date, so a finished intervention is never
            // reported late.
            if (dateIntervention != null)  // Terminée
            {
                if (aFinir == true)
                    return InterventionEtatPlanification.AFinir;
                else
                    return InterventionEtatPlanification.Terminee;
            }

            // Only an end strictly before today counts as late; an end date of today is still on
            // time.
            if (datePlanifieeFin != null)
            {
                // Today is the local date from DateTime.Now, converted to DateOnly, so the result
                // changes over time for the same inputs.
                if (datePlanifieeFin < DateTime.Now.Date.ToDateOnly())    // En retard
                    return InterventionEtatPlanification.EnRetard;
            }

            // Reached only when the end is not past or missing, so a past start with no end date
            // gives AFaire.
            if (datePlanifieeDebut != null)
            {
                // The start date being today already counts as to do.
                if (datePlanifieeDebut <= DateTime.Now.Date.ToDateOnly())    // A faire
                    return InterventionEtatPlanification.AFaire;
            }

            // At this point any start date lies in the future; a future start still needs an end
            // date to count as planned.
            if (datePlanifieeDebut != null && datePlanifieeFin != null)
            {
                return InterventionEtatPlanification.Plannifiee;
            }

            // Covers no dates at all, only an end date that is not yet past, or only a future
            // start date.
            return InterventionEtatPlanification.NonPlannifiee;
        }

        /// <summary>
        /// Returns a fixed color string for each state, written as eight hex digits beginning with
        /// FF.
        /// </summary>
        public static string GetEtatIntervention_HexColor(this InterventionEtatPlanification etat)
        {
            switch (etat)
            {
                case InterventionEtatPlanification.NonPlannifiee:
                    return "#FF64748b";
                case InterventionEtatPlanification.Plannifiee:
                    return "#FF0ea5e9";
                case InterventionEtatPlanification.AFaire:
                    return "#FFf59e0b";
                case InterventionEtatPlanification.EnRetard:
                    return "#FFef4444";
                case InterventionEtatPlanification.Terminee:
                    return "#FF2db84d";
                case InterventionEtatPlanification.AFinir:
                    return "#FFeab308";
            }

            // Undefined values get the same color as NonPlannifiee.
            return "#FF64748b";
        }
        #endregion

        #region DocumentType
        /// <summary>
        /// Numbering starts at 1, so default(DocumentType), which is 0, has no named member.
        /// </summary>
        public enum DocumentType : short
        {
            [EnumMember(Value = "1 = Devis")]
            Devis = 1,
            [EnumMember(Value = "2 = Facture")]
            Facture = 2,
            [EnumMember(Value = "3 = Avoir")]
            Avoir = 3,
            [EnumMember(Value = "4 = Relance 1")]
            Relance1 = 4,
            [EnumMember(Value = "5 = Intervention")]
            Intervention = 5,
            [EnumMember(Value = "6 = Contrat")]
            Contrat = 6,
            [EnumMember(Value = "7 = InterventionParatonnerre")]
            InterventionParatonnerre = 7,
            [EnumMember(Value = "8 = FactureAcompte")]
            FactureAcompte = 8,
            [EnumMember(Value = "9 = Relance 2")]
            Relance2 = 9,
            [EnumMember(Value = "10 = Relance 3")]
            Relance3 = 10,
            [EnumMember(Value = "11 = Devis sans prix")]
            DevisSansPrix = 11
        }

        /// <summary>
        /// The order is for display rather than numeric order, with DevisSansPrix placed next to
        /// Devis. FactureAcompte has no entry in this list.
        /// </summary>
        public static List<Tuple<DocumentType, string>> DocumentType_GetAll()
        {
            return
            [
                Tuple.Create(DocumentType.Devis, "Devis"),
                Tuple.Create(DocumentType.DevisSansPrix, "Devis sans prix"),
                Tuple.Create(DocumentType.Facture, "Facture"),
                Tuple.Create(DocumentType.Avoir, "Avoir"),
                Tuple.Create(DocumentType.Relance1, "Relance 1"),
                Tuple.Create(DocumentType.Relance2, "Relance 2"),
                Tuple.Create(DocumentType.Relance3, "Relance 3"),
                Tuple.Create(DocumentType.Intervention, "Intervention"),
                Tuple.Create(DocumentType.InterventionParatonnerre, "Intervention Paratonnerre"),
                Tuple.Create(DocumentType.Contrat, "Contrat")
            ];
        }

        /// <summary>
        /// Returns null for a null input and also for any value missing from DocumentType_GetAll,
        /// such as FactureAcompte or an undefined number. Unlike the _GetLabel methods, there is no
        /// ToString fallback.
        /// </summary>
        public static string? DocumentType_GetDescription(DocumentType? enumValue)
        {
            if (enumValue != null)
            {
                // The comparison is between a DocumentType and a DocumentType?, which is already
                // known to be non-null at this point.
                return DocumentType_GetAll().FirstOrDefault(o => o.Item1 == enumValue)?.Item2;
            }

            return null;
        }
        #endregion

        #region PaymentMethod

        /// <summary>
        /// Aucun (0) is the default and shows as unspecified in PaymentMethod_GetAll.
        /// </summary>
        public enum PaymentMethod : short
        {
            Aucun = 0,

            [EnumMember(Value = "1 = Chèque")]
            Cheque = 1,

            [EnumMember(Value = "2 = Virement")]
            Virement = 2,

            [EnumMember(Value = "3 = Traite / LCR")]
            Traite = 3,

            [EnumMember(Value = "4 = Prélèvement")]
            Prelevement = 4,

            [EnumMember(Value = "5 = Carte Bancaire")]
            CarteBancaire = 5,

            [EnumMember(Value = "6 = Espèces")]
            Especes = 6,

            [EnumMember(Value = "7 = Autre")]
            Autre = 7
        }

        public static List<Tuple<PaymentMethod, string>> PaymentMethod_GetAll()
        {
            return
            [
                Tuple.Create(PaymentMethod.Aucun, "Non spécifié"),
                Tuple.Create(PaymentMethod.Cheque, "Chèque"),
                Tuple.Create(PaymentMethod.Virement, "Virement"),
                Tuple.Create(PaymentMethod.Traite, "Traite / LCR"),
                Tuple.Create(PaymentMethod.Prelevement, "Prélèvement"),
                Tuple.Create(PaymentMethod.CarteBancaire, "Carte Bancaire"),
                Tuple.Create(PaymentMethod.Especes, "Espèces"),
                Tuple.Create(PaymentMethod.Autre, "Autre")
            ];
        }

        /// <summary>
        /// Unlisted values fall back to ToString.
        /// </summary>
        public static string PaymentMethod_GetLabel(this PaymentMethod method)
        {
            return PaymentMethod_GetAll().FirstOrDefault(t => t.Item1 == method)?.Item2 ?? method.ToString();
        }

        #endregion

        #region FileErrors
        /// <summary>
        /// There are no explicit values, so members are numbered 0 to 8 in declaration order.
        /// Inserting or reordering members changes the numbers of the ones after it.
        /// </summary>
        public enum FileErrors
        {
            UnknownFileForUploadChunk,
            CannotDeleteStorageDirectoryWithDocuments,
            CannotDeleteDefaultStorageDirectory,
            StorageDirectoryDoesNotExist,
            StorageDirectoryMustHaveATitle,
            StorageDirectoryMustBeTheDefaultOne,
            UnknownFileForDownloadChunk,
            FileDoesNotExist,
            FileIsNotReadyForDownloadChunk,
        }
        #endregion

        #region StockMovementType
        /// <summary>
        /// The Description texts are the only French labels for this enum, which has no _GetAll
        /// list.
        /// </summary>
        public enum StockMovementType : short
        {
            [Description("Entrée")] Entry = 0,

            [Description("Sortie")] Exit = 1,

            [Description("Ajustement")] Adjustment = 2,

            [Description("Transfert")] Transfer = 3
        }
        #endregion

        #region StockMovementStatus

        /// <summary>
        /// The Description texts match the labels in StockMovementStatus_GetAll.
        /// </summary>
        public enum StockMovementStatus : short
        {
            [Description("En attente")] Awaited = 0,

            [Description("Réceptionné")] Validated = 1,

            [Description("Annulé")] Cancelled = 2,

            [Description("Réception partielle")] PartiallyReceived = 3
        }

        public static List<Tuple<StockMovementStatus, string>> StockMovementStatus_GetAll()
        {
            return
            [
                Tuple.Create(StockMovementStatus.Awaited, "En attente"),
                Tuple.Create(StockMovementStatus.Validated, "Réceptionné"),
                Tuple.Create(StockMovementStatus.Cancelled, "Annulé"),
                Tuple.Create(StockMovementStatus.PartiallyReceived, "Réception partielle")
            ];
        }

        /// <summary>
        /// Unlisted values fall back to ToString.
        /// </summary>
        public static string StockMovementStatus_GetLabel(this StockMovementStatus statut)
        {
            return StockMovementStatus_GetAll().FirstOrDefault(t => t.Item1 == statut)?.Item2 ?? statut.ToString();
        }

        #endregion

        #region MoveDirection
        /// <summary>
        /// Uses a long base, unlike the short-based enums around it.
        /// </summary>
        public enum MoveDirection : long
        {
            Up = 0,
            Down = 1
        }

        /// <summary>
        /// Values rise from 0 to 3 in the order the names are declared.
        /// </summary>
        public enum WeekSummaryLevel : short
        {
            AucuneIntervention = 0,
            AucuneInterventionRealisee = 1,
            CertainesInterventionsNonRealisees = 2,
            ToutesInterventionsRealisees = 3
        }
        #endregion

        #region NiveauAlerte

        /// <summary>
        /// NiveauAlerte_Max relies on the numeric order: a higher value means a stronger alert, and
        /// NoCE is the highest.
        /// </summary>
        public enum NiveauAlerte : short
        {
            [EnumMember(Value = "0 = Aucune")]
            Aucune = 0,
            [EnumMember(Value = "1 = Warning")]
            Warning = 1,
            [EnumMember(Value = "2 = Error")]
            Error = 2,
            [EnumMember(Value = "3 = NoCE")]
            NoCE = 3
        }

        /// <summary>
        /// Returns the stronger of two alerts by comparing their numbers. Example: Warning (1) and
        /// Error (2) give Error.
        /// </summary>
        public static NiveauAlerte NiveauAlerte_Max(NiveauAlerte val1, NiveauAlerte val2)
        {
            return (NiveauAlerte)Math.Max((short)val1, (short)val2);
        }

        /// <summary>
        /// Same comparison on raw short values, for alert levels kept as numbers rather than as the
        /// enum.
        /// </summary>
        public static short NiveauAlerte_Max(short val1, short val2)
        {
            return Math.Max(val1, val2);
        }

        #endregion
    }
}
