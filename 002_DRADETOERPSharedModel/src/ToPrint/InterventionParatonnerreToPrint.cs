/*
 * Carries the values of one paratonnerre verification sheet for printing. These are identifiers,
 * client and site data, the verification and protection types, a long series of EtatChoix checks,
 * free-text observations and conclusions, the descente lines and the company RIB. Nothing is
 * loaded or saved here: a caller sets the stored properties, and readers also get read-only
 * properties computed on every access. Those computed members turn nullable values into printable
 * text (ClientDisplay, the *_Print descriptions, PDA_TigeSimple_Title) or split each nullable
 * EtatChoix check into three flags, _C, _NC and _SO. No call order is needed, because each derived
 * value is rebuilt from the current stored values whenever it is read.
 */
using DRADETO.ERP.Shared.Model.Enums;
using static DRADETO.ERP.Shared.Model.Enums.Enums;
using System;
using System.Collections.Generic;

namespace DRADETO.ERP.Shared.Model.ToPrint
{
    /// <summary>
    /// Extends DocumentPrintBase, overriding DocumentTitle and reading Client, which is not
    /// declared in this class and so comes from the base. All other members are plain
    /// auto-properties or getters derived from them, with no constructor logic.
    /// </summary>
    public class InterventionParatonnerreToPrint : DocumentPrintBase
    {
        /// <summary>
        /// Nullable, so a sheet with no intervention date yet keeps null rather than a default
        /// DateOnly.
        /// </summary>
        public DateOnly? DateIntervention { get; set; }
        
        public string? NomUtilisateur { get; set; }
        
        /// <summary>
        /// A constant expression-bodied override, so every instance returns the same heading
        /// whatever its verification or protection type.
        /// </summary>
        public override string DocumentTitle => "FICHE DE VERIFICATION PARATONNERRE";

        /// <summary>
        /// Id and InterventionId are nullable, while CompanyId is a plain int that reads 0 until
        /// assigned.
        /// </summary>
        public int? Id { get; set; }

        public int CompanyId { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns it; code reading Site
        /// members must set it first.
        /// </summary>
        public SiteToPrint Site { get; set; }

        /// <summary>
        /// Builds the client label from the inherited Client on every read, appending " - " and the
        /// postal code when one is present. For example, a display name "ABC" with postal code
        /// "12345" gives "ABC - 12345", and the same name with no postal code gives "ABC".
        /// </summary>
        public string? ClientDisplay
        {
            get
            {
                // With no Client the property returns null rather than an empty string, so a
                // consumer must handle a missing label.
                if (Client != null)
                {
                    var clientDisplay = Client.Nom_Affichage;
                    // The suffix is added only for a non-empty postal code, so an empty string
                    // gives the bare display name with no trailing separator.
                    if (Client.CodePostal != null && !string.IsNullOrEmpty(Client.CodePostal))
                        clientDisplay += " - " + Client.CodePostal;
                    return clientDisplay;
                }

                return null;
            }
        }
        
        /// <summary>
        /// Stored as given; nothing in this class reads it or filters on it.
        /// </summary>
        public bool IsActive { get; set; }

        public int? InterventionId { get; set; }

        public int? ParatonnerreId { get; set; }

        /// <summary>
        /// The order is a nullable int and the number is a nullable string, so a paratonnerre can
        /// carry a position, a label, both or neither.
        /// </summary>
        public int? Paratonnerre_Ordre { get; set; }
        
        public string? Paratonnerre_Numero { get; set; }

        public int? SiteId { get; set; }

        /// <summary>
        /// Kept apart from Site and set independently; nothing here keeps the two in agreement.
        /// </summary>
        public string NomSite { get; set; }

        public TypeVerification? Type_Verification { get; set; }
        /// <summary>
        /// Calls the shared Enums helper with the nullable value on every read, so the text follows
        /// any later change to Type_Verification; what a null maps to is up to that helper.
        /// </summary>
        public string Type_Verification_Print => DRADETO.ERP.Shared.Model.Enums.Enums.TypeVerification_GetDescription(Type_Verification);

        public TypeIEPF? Type_IEPF { get; set; }
        /// <summary>
        /// Same delegation as Type_Verification_Print, reaching the helper through the shorter
        /// Enums.Enums path that the namespace import allows.
        /// </summary>
        public string Type_IEPF_Print => Enums.Enums.TypeIEPF_GetDescription(Type_IEPF);
        /// <summary>
        /// Only the two PDA standards, NFC_17_102 (1995 and 2011), give "PDA". Any other TypeIEPF value
        /// gives "Tige simple", and so does a null Type_IEPF. A report whose protection type was
        /// never filled in therefore still gets a heading. Adding a new PDA variant to TypeIEPF
        /// means adding it to the test below, or its reports will be titled "Tige simple".
        /// </summary>
        public string PDA_TigeSimple_Title
        {
            get
            {
                if(Type_IEPF.HasValue)
                {
                    if (Type_IEPF.Value == TypeIEPF.NFC_17_102
                    || Type_IEPF.Value == TypeIEPF.NFC_17_102_2011)
                        return "PDA";
                    else
                        return "Tige simple";

                }
                return "Tige simple";
            }
        }
        /// <summary>
        /// Has its own nullable type and description helper, independent of Type_IEPF;
        /// PDA_TigeSimple_Title ignores it.
        /// </summary>
        public TypeIIPF? Type_IIPF { get; set; }
        public string Type_IIPF_Print => Enums.Enums.TypeIIPF_GetDescription(Type_IIPF);
        /// <summary>
        /// First tri-state check. The three getters below turn it into flags, so NonConforme gives
        /// _C false, _NC true and _SO false, while null gives all three false. At most one flag is
        /// ever true, so an unset check shows no outcome at all.
        /// </summary>
        public EtatChoix? IEPF_Tige_Etat_Phys { get; set; }
        public bool IEPF_Tige_Etat_Phys_C
        {get
            {
                // Testing HasValue first avoids reading Value on null, which would throw
                // InvalidOperationException; the false result stands for "not filled in".
                if (IEPF_Tige_Etat_Phys.HasValue)
                    return IEPF_Tige_Etat_Phys.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IEPF_Tige_Etat_Phys_NC
        {get
            {
                if (IEPF_Tige_Etat_Phys.HasValue)
                    return IEPF_Tige_Etat_Phys.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IEPF_Tige_Etat_Phys_SO
        {get
            {
                if (IEPF_Tige_Etat_Phys.HasValue)
                    return IEPF_Tige_Etat_Phys.Value == EtatChoix.SansObjet;
                return false;
            }
        }

        /// <summary>
        /// Corrosion of the same tige, with the same three-flag split. It is stored separately from
        /// the physical-state check, so each can differ or be left unset.
        /// </summary>
        public EtatChoix? IEPF_Tige_Corrosion { get; set; }
        public bool IEPF_Tige_Corrosion_C
        {
            get
            {
                if (IEPF_Tige_Corrosion.HasValue)
                    return IEPF_Tige_Corrosion.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IEPF_Tige_Corrosion_NC
        {
            get
            {
                if (IEPF_Tige_Corrosion.HasValue)
                    return IEPF_Tige_Corrosion.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IEPF_Tige_Corrosion_SO
        {
            get
            {
                if (IEPF_Tige_Corrosion.HasValue)
                    return IEPF_Tige_Corrosion.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Starts the Mat checks (physical state, then corrosion), which copy the tige pattern
        /// exactly; any EtatChoix value other than the three tested gives all flags false.
        /// </summary>
        public EtatChoix? IEPF_Mat_Etat_Physique { get; set; }
        public bool IEPF_Mat_Etat_Physique_C
        {
            get
            {
                if (IEPF_Mat_Etat_Physique.HasValue)
                    return IEPF_Mat_Etat_Physique.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IEPF_Mat_Etat_Physique_NC
        {
            get
            {
                if (IEPF_Mat_Etat_Physique.HasValue)
                    return IEPF_Mat_Etat_Physique.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IEPF_Mat_Etat_Physique_SO
        {
            get
            {
                if (IEPF_Mat_Etat_Physique.HasValue)
                    return IEPF_Mat_Etat_Physique.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        
        /// <summary>
        /// Mat corrosion check; its flags depend only on this value and not on
        /// IEPF_Mat_Etat_Physique.
        /// </summary>
        public EtatChoix? IEPF_Mat_Corrosion { get; set; }
        public bool IEPF_Mat_Corrosion_C
        {
            get
            {
                if (IEPF_Mat_Corrosion.HasValue)
                    return IEPF_Mat_Corrosion.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IEPF_Mat_Corrosion_NC
        {
            get
            {
                if (IEPF_Mat_Corrosion.HasValue)
                    return IEPF_Mat_Corrosion.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IEPF_Mat_Corrosion_SO
        {
            get
            {
                if (IEPF_Mat_Corrosion.HasValue)
                    return IEPF_Mat_Corrosion.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Starts three Fixation checks (physical state, anchoring, corrosion), each its own
        /// nullable value with its own _C/_NC/_SO trio.
        /// </summary>
        public EtatChoix? IEPF_Fixation_Etat_Physique { get; set; }
        public bool IEPF_Fixation_Etat_Physique_C
        {
            get
            {
                if (IEPF_Fixation_Etat_Physique.HasValue)
                    return IEPF_Fixation_Etat_Physique.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IEPF_Fixation_Etat_Physique_NC
        {
            get
            {
                if (IEPF_Fixation_Etat_Physique.HasValue)
                    return IEPF_Fixation_Etat_Physique.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IEPF_Fixation_Etat_Physique_SO
        {
            get
            {
                if (IEPF_Fixation_Etat_Physique.HasValue)
                    return IEPF_Fixation_Etat_Physique.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Anchoring state of the fixation, split into flags in the same way as the other checks.
        /// </summary>
        public EtatChoix? IEPF_Fixation_Etat_Ancrage { get; set; }
        public bool IEPF_Fixation_Etat_Ancrage_C
        {
            get
            {
                if (IEPF_Fixation_Etat_Ancrage.HasValue)
                    return IEPF_Fixation_Etat_Ancrage.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IEPF_Fixation_Etat_Ancrage_NC
        {
            get
            {
                if (IEPF_Fixation_Etat_Ancrage.HasValue)
                    return IEPF_Fixation_Etat_Ancrage.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IEPF_Fixation_Etat_Ancrage_SO
        {
            get
            {
                if (IEPF_Fixation_Etat_Ancrage.HasValue)
                    return IEPF_Fixation_Etat_Ancrage.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Last Fixation check. Adding another check means adding the nullable property and all
        /// three flag getters, or the missing flag will not exist for readers.
        /// </summary>
        public EtatChoix? IEPF_Fixation_Corrosion { get; set; }
        public bool IEPF_Fixation_Corrosion_C
        {
            get
            {
                if (IEPF_Fixation_Corrosion.HasValue)
                    return IEPF_Fixation_Corrosion.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IEPF_Fixation_Corrosion_NC
        {
            get
            {
                if (IEPF_Fixation_Corrosion.HasValue)
                    return IEPF_Fixation_Corrosion.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IEPF_Fixation_Corrosion_SO
        {
            get
            {
                if (IEPF_Fixation_Corrosion.HasValue)
                    return IEPF_Fixation_Corrosion.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Structural-change check in the environment, same null-to-all-false rule.
        /// </summary>
        public EtatChoix? IEPF_Environnement_Modif_Struct { get; set; }
        public bool IEPF_Environnement_Modif_Struct_C
        {
            get
            {
                if (IEPF_Environnement_Modif_Struct.HasValue)
                    return IEPF_Environnement_Modif_Struct.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IEPF_Environnement_Modif_Struct_NC
        {
            get
            {
                if (IEPF_Environnement_Modif_Struct.HasValue)
                    return IEPF_Environnement_Modif_Struct.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IEPF_Environnement_Modif_Struct_SO
        {
            get
            {
                if (IEPF_Environnement_Modif_Struct.HasValue)
                    return IEPF_Environnement_Modif_Struct.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Last IEPF tri-state check before the free-text fields; flags follow the same rule.
        /// </summary>
        public EtatChoix? IEPF_Ionisation_Fonctionnement { get; set; }
        public bool IEPF_Ionisation_Fonctionnement_C
        {
            get
            {
                if (IEPF_Ionisation_Fonctionnement.HasValue)
                    return IEPF_Ionisation_Fonctionnement.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IEPF_Ionisation_Fonctionnement_NC
        {
            get
            {
                if (IEPF_Ionisation_Fonctionnement.HasValue)
                    return IEPF_Ionisation_Fonctionnement.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IEPF_Ionisation_Fonctionnement_SO
        {
            get
            {
                if (IEPF_Ionisation_Fonctionnement.HasValue)
                    return IEPF_Ionisation_Fonctionnement.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// A non-nullable string with no initializer, so it is null until set despite its declared
        /// type; IEPF_Observations is openly nullable.
        /// </summary>
        public string IEPF_Appareil { get; set; }
        public string? IEPF_Observations { get; set; }
        /// <summary>
        /// Starts the IIPF checks. Par_1 and Par_2 each have six: Type, Voyant, Organe,
        /// Regles_Cablage, Etat_Raccordement and Environnement_Modif. Par_Faible has five, with
        /// Type_Calibre and no Organe, and its raccordement check is named Etat_Raccord.
        /// </summary>
        public EtatChoix? IIPF_Par_1_Type { get; set; }
        /// <summary>
        /// Written on one line with get, but it behaves exactly like the multi-line flag getters
        /// elsewhere.
        /// </summary>
        public bool IIPF_Par_1_Type_C { get
            {
                if (IIPF_Par_1_Type.HasValue)
                    return IIPF_Par_1_Type.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Type_NC { get
            {
                if (IIPF_Par_1_Type.HasValue)
                    return IIPF_Par_1_Type.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Type_SO { get
            {
                if (IIPF_Par_1_Type.HasValue)
                    return IIPF_Par_1_Type.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Voyant check for Par_1; e.g. SansObjet gives _SO true and the other two false.
        /// </summary>
        public EtatChoix? IIPF_Par_1_Voyant { get; set; }
        public bool IIPF_Par_1_Voyant_C
        {
            get
            {
                if (IIPF_Par_1_Voyant.HasValue)
                    return IIPF_Par_1_Voyant.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Voyant_NC
        {
            get
            {
                if (IIPF_Par_1_Voyant.HasValue)
                    return IIPF_Par_1_Voyant.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Voyant_SO
        {
            get
            {
                if (IIPF_Par_1_Voyant.HasValue)
                    return IIPF_Par_1_Voyant.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Organe check, present for Par_1 and Par_2 only.
        /// </summary>
        public EtatChoix? IIPF_Par_1_Organe { get; set; }
        public bool IIPF_Par_1_Organe_C
        {
            get
            {
                if (IIPF_Par_1_Organe.HasValue)
                    return IIPF_Par_1_Organe.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Organe_NC
        {
            get
            {
                if (IIPF_Par_1_Organe.HasValue)
                    return IIPF_Par_1_Organe.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Organe_SO
        {
            get
            {
                if (IIPF_Par_1_Organe.HasValue)
                    return IIPF_Par_1_Organe.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Cabling-rules check for Par_1, same split.
        /// </summary>
        public EtatChoix? IIPF_Par_1_Regles_Cablage { get; set; }
        public bool IIPF_Par_1_Regles_Cablage_C
        {
            get
            {
                if (IIPF_Par_1_Regles_Cablage.HasValue)
                    return IIPF_Par_1_Regles_Cablage.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Regles_Cablage_NC
        {
            get
            {
                if (IIPF_Par_1_Regles_Cablage.HasValue)
                    return IIPF_Par_1_Regles_Cablage.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Regles_Cablage_SO
        {
            get
            {
                if (IIPF_Par_1_Regles_Cablage.HasValue)
                    return IIPF_Par_1_Regles_Cablage.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Raccordement state for Par_1; unset gives three false flags.
        /// </summary>
        public EtatChoix? IIPF_Par_1_Etat_Raccordement { get; set; }
        public bool IIPF_Par_1_Etat_Raccordement_C
        {
            get
            {
                if (IIPF_Par_1_Etat_Raccordement.HasValue)
                    return IIPF_Par_1_Etat_Raccordement.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Etat_Raccordement_NC
        {
            get
            {
                if (IIPF_Par_1_Etat_Raccordement.HasValue)
                    return IIPF_Par_1_Etat_Raccordement.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Etat_Raccordement_SO
        {
            get
            {
                if (IIPF_Par_1_Etat_Raccordement.HasValue)
                    return IIPF_Par_1_Etat_Raccordement.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Last Par_1 check; everything after it repeats the same shape for Par_2.
        /// </summary>
        public EtatChoix? IIPF_Par_1_Environnement_Modif { get; set; }
        public bool IIPF_Par_1_Environnement_Modif_C
        {
            get
            {
                if (IIPF_Par_1_Environnement_Modif.HasValue)
                    return IIPF_Par_1_Environnement_Modif.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Environnement_Modif_NC
        {
            get
            {
                if (IIPF_Par_1_Environnement_Modif.HasValue)
                    return IIPF_Par_1_Environnement_Modif.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_1_Environnement_Modif_SO
        {
            get
            {
                if (IIPF_Par_1_Environnement_Modif.HasValue)
                    return IIPF_Par_1_Environnement_Modif.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Par_2 checks are separate properties, not a shared list with Par_1, so one unit can be
        /// filled in while the other stays null.
        /// </summary>
        public EtatChoix? IIPF_Par_2_Type { get; set; }
        public bool IIPF_Par_2_Type_C
        {
            get
            {
                if (IIPF_Par_2_Type.HasValue)
                    return IIPF_Par_2_Type.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Type_NC
        {
            get
            {
                if (IIPF_Par_2_Type.HasValue)
                    return IIPF_Par_2_Type.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Type_SO
        {
            get
            {
                if (IIPF_Par_2_Type.HasValue)
                    return IIPF_Par_2_Type.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Voyant check for Par_2.
        /// </summary>
        public EtatChoix? IIPF_Par_2_Voyant { get; set; }
        public bool IIPF_Par_2_Voyant_C
        {
            get
            {
                if (IIPF_Par_2_Voyant.HasValue)
                    return IIPF_Par_2_Voyant.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Voyant_NC
        {
            get
            {
                if (IIPF_Par_2_Voyant.HasValue)
                    return IIPF_Par_2_Voyant.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Voyant_SO
        {
            get
            {
                if (IIPF_Par_2_Voyant.HasValue)
                    return IIPF_Par_2_Voyant.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Organe check for Par_2; Par_Faible has no such check.
        /// </summary>
        public EtatChoix? IIPF_Par_2_Organe { get; set; }
        public bool IIPF_Par_2_Organe_C
        {
            get
            {
                if (IIPF_Par_2_Organe.HasValue)
                    return IIPF_Par_2_Organe.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Organe_NC
        {
            get
            {
                if (IIPF_Par_2_Organe.HasValue)
                    return IIPF_Par_2_Organe.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Organe_SO
        {
            get
            {
                if (IIPF_Par_2_Organe.HasValue)
                    return IIPF_Par_2_Organe.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Cabling-rules check for Par_2.
        /// </summary>
        public EtatChoix? IIPF_Par_2_Regles_Cablage { get; set; }
        public bool IIPF_Par_2_Regles_Cablage_C
        {
            get
            {
                if (IIPF_Par_2_Regles_Cablage.HasValue)
                    return IIPF_Par_2_Regles_Cablage.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Regles_Cablage_NC
        {
            get
            {
                if (IIPF_Par_2_Regles_Cablage.HasValue)
                    return IIPF_Par_2_Regles_Cablage.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Regles_Cablage_SO
        {
            get
            {
                if (IIPF_Par_2_Regles_Cablage.HasValue)
                    return IIPF_Par_2_Regles_Cablage.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Raccordement check for Par_2, named Etat_Raccordement like Par_1 and unlike Par_Faible.
        /// </summary>
        public EtatChoix? IIPF_Par_2_Etat_Raccordement { get; set; }
        public bool IIPF_Par_2_Etat_Raccordement_C
        {
            get
            {
                if (IIPF_Par_2_Etat_Raccordement.HasValue)
                    return IIPF_Par_2_Etat_Raccordement.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Etat_Raccordement_NC
        {
            get
            {
                if (IIPF_Par_2_Etat_Raccordement.HasValue)
                    return IIPF_Par_2_Etat_Raccordement.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Etat_Raccordement_SO
        {
            get
            {
                if (IIPF_Par_2_Etat_Raccordement.HasValue)
                    return IIPF_Par_2_Etat_Raccordement.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Last Par_2 check.
        /// </summary>
        public EtatChoix? IIPF_Par_2_Environnement_Modif { get; set; }
        public bool IIPF_Par_2_Environnement_Modif_C
        {
            get
            {
                if (IIPF_Par_2_Environnement_Modif.HasValue)
                    return IIPF_Par_2_Environnement_Modif.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Environnement_Modif_NC
        {
            get
            {
                if (IIPF_Par_2_Environnement_Modif.HasValue)
                    return IIPF_Par_2_Environnement_Modif.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_2_Environnement_Modif_SO
        {
            get
            {
                if (IIPF_Par_2_Environnement_Modif.HasValue)
                    return IIPF_Par_2_Environnement_Modif.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Par_Faible checks start here; Type_Calibre takes the place of Type used for Par_1 and
        /// Par_2.
        /// </summary>
        public EtatChoix? IIPF_Par_Faible_Type_Calibre { get; set; }
        public bool IIPF_Par_Faible_Type_Calibre_C
        {
            get
            {
                if (IIPF_Par_Faible_Type_Calibre.HasValue)
                    return IIPF_Par_Faible_Type_Calibre.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_Faible_Type_Calibre_NC
        {
            get
            {
                if (IIPF_Par_Faible_Type_Calibre.HasValue)
                    return IIPF_Par_Faible_Type_Calibre.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_Faible_Type_Calibre_SO
        {
            get
            {
                if (IIPF_Par_Faible_Type_Calibre.HasValue)
                    return IIPF_Par_Faible_Type_Calibre.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Voyant check for Par_Faible.
        /// </summary>
        public EtatChoix? IIPF_Par_Faible_Voyant { get; set; }
        public bool IIPF_Par_Faible_Voyant_C
        {
            get
            {
                if (IIPF_Par_Faible_Voyant.HasValue)
                    return IIPF_Par_Faible_Voyant.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_Faible_Voyant_NC
        {
            get
            {
                if (IIPF_Par_Faible_Voyant.HasValue)
                    return IIPF_Par_Faible_Voyant.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_Faible_Voyant_SO
        {
            get
            {
                if (IIPF_Par_Faible_Voyant.HasValue)
                    return IIPF_Par_Faible_Voyant.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Cabling-rules check for Par_Faible.
        /// </summary>
        public EtatChoix? IIPF_Par_Faible_Regles_Cablage { get; set; }
        public bool IIPF_Par_Faible_Regles_Cablage_C
        {
            get
            {
                if (IIPF_Par_Faible_Regles_Cablage.HasValue)
                    return IIPF_Par_Faible_Regles_Cablage.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_Faible_Regles_Cablage_NC
        {
            get
            {
                if (IIPF_Par_Faible_Regles_Cablage.HasValue)
                    return IIPF_Par_Faible_Regles_Cablage.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_Faible_Regles_Cablage_SO
        {
            get
            {
                if (IIPF_Par_Faible_Regles_Cablage.HasValue)
                    return IIPF_Par_Faible_Regles_Cablage.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Raccordement check for Par_Faible under the shorter name Etat_Raccord; a renaming or
        /// lookup that expects Etat_Raccordement will not find it.
        /// </summary>
        public EtatChoix? IIPF_Par_Faible_Etat_Raccord { get; set; }
        public bool IIPF_Par_Faible_Etat_Raccord_C
        {
            get
            {
                if (IIPF_Par_Faible_Etat_Raccord.HasValue)
                    return IIPF_Par_Faible_Etat_Raccord.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_Faible_Etat_Raccord_NC
        {
            get
            {
                if (IIPF_Par_Faible_Etat_Raccord.HasValue)
                    return IIPF_Par_Faible_Etat_Raccord.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_Faible_Etat_Raccord_SO
        {
            get
            {
                if (IIPF_Par_Faible_Etat_Raccord.HasValue)
                    return IIPF_Par_Faible_Etat_Raccord.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Last tri-state check in the class; as with the rest, null yields three false flags.
        /// </summary>
        public EtatChoix? IIPF_Par_Faible_Environnement_Modif { get; set; }
        public bool IIPF_Par_Faible_Environnement_Modif_C
        {
            get
            {
                if (IIPF_Par_Faible_Environnement_Modif.HasValue)
                    return IIPF_Par_Faible_Environnement_Modif.Value == EtatChoix.Conforme;
                return false;
            }
        }
        public bool IIPF_Par_Faible_Environnement_Modif_NC
        {
            get
            {
                if (IIPF_Par_Faible_Environnement_Modif.HasValue)
                    return IIPF_Par_Faible_Environnement_Modif.Value == EtatChoix.NonConforme;
                return false;
            }
        }
        public bool IIPF_Par_Faible_Environnement_Modif_SO
        {
            get
            {
                if (IIPF_Par_Faible_Environnement_Modif.HasValue)
                    return IIPF_Par_Faible_Environnement_Modif.Value == EtatChoix.SansObjet;
                return false;
            }
        }
        /// <summary>
        /// Free text, nullable; stored as given with no trimming or defaulting.
        /// </summary>
        public string? IIPF_Observations { get; set; }
        /// <summary>
        /// Conclusions are plain strings kept apart from the check values; nothing here derives
        /// them from the flags.
        /// </summary>
        public string? Conclusion_IEPF { get; set; }
        public string? Conclusion_IIPF { get; set; }

        /// <summary>
        /// Nullable and, unlike the type enums, has no *_Print description property, so readers get
        /// only the raw enum value.
        /// </summary>
        public EtatDOE? DOE { get; set; }
        /// <summary>
        /// Free text, separate from Type_IEPF and Type_Verification and never computed from them.
        /// </summary>
        public string? Norme_Verif { get; set; }
        /// <summary>
        /// No initializer, so the list is null until assigned; a caller that iterates it without
        /// setting it first will fail.
        /// </summary>
        public List<InterventionParatonnerreDescenteToPrint> InterventionParatonnerreDescentes { get; set; }
        /// <summary>
        /// Set from outside like Site; null until assigned.
        /// </summary>
        public RIBToPrint CompanyRIB { get; set; }

        /// <summary>
        /// Initialised to 6 for every new instance but settable, so a caller can override it.
        /// </summary>
        public short DocumentType { get; set; } = 6;
    }
}
