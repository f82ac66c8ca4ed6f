/*
 * Holds one flat record of nullable EtatChoix check results, plus a few decimal readings,
 * identifiers and ordering fields, and derives three read-only bool flags from each check. Each
 * flag tests whether its check equals Conforme, NonConforme or SansObjet. Data enters either
 * through the public setters or through the constructor that copies every stored value from an
 * InterventionParatonnerreDescenteToEdit. The flags are never stored: each read recomputes them
 * from whatever the backing check holds at that moment. No state is shared between instances, and
 * no call order is required. A flag read before its check is set simply returns false.
 */
namespace DRADETO.ERP.Shared.Model.ToPrint;

/// <summary>
/// Every derived flag here follows one pattern. A null check yields false, and a non-null check is
/// compared with a single EtatChoix member. To add a new check, add the nullable property, three
/// matching getters, and a line in the copying constructor, or the printed copy will always show it
/// as unset.
/// </summary>
public class InterventionParatonnerreDescenteToPrint
{
    //
    // Summary:
    //     Actif
    public bool IsActive { get; set; }

    //
    // Summary:
    //     InterventionParatonnerreID de la descente dans le paratonnerre
    public int? InterventionParatonnerreId { get; set; }

    //
    // Summary:
    //     ParatonnerreDescenteId descente
    public int? ParatonnerreDescenteId { get; set; }

    //
    // Summary:
    //     Etat physique conducteur
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Conducteur_Etat_Physique { get; set; }

    //
    // Summary:
    //     Conducteur_Etat_Physique_C
    public bool Conducteur_Etat_Physique_C
    {
        // Reads Conducteur_Etat_Physique on every call, so the result follows later changes made
        // through the setter. For example, setting Conforme and then NonConforme makes this getter
        // go from true to false without any other update.
        get
        {
            // HasValue guards the Value access below. Without it, a check left null would throw
            // InvalidOperationException instead of printing as unticked.
            if (Conducteur_Etat_Physique.HasValue)
            {
                return Conducteur_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            // Reached only when the check is null. An unrecorded item therefore shows false on the
            // _C, _NC and _SO flags alike, rather than defaulting to any one of them.
            return false;
        }
    }

    //
    // Summary:
    //     Conducteur_Etat_Physique_NC
    public bool Conducteur_Etat_Physique_NC
    {
        // Same null guard as the _C flag, but compared with NonConforme. With
        // Conducteur_Etat_Physique set to NonConforme this returns true, while the _C getter,
        // which tests Conforme, returns false.
        get
        {
            if (Conducteur_Etat_Physique.HasValue)
            {
                return Conducteur_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Conducteur_Etat_Physique_SO
    public bool Conducteur_Etat_Physique_SO
    {
        // Compares with SansObjet. A stored SansObjet therefore makes this flag true, even though
        // the item was recorded.
        get
        {
            if (Conducteur_Etat_Physique.HasValue)
            {
                return Conducteur_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Conducteur_Corrosion
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Conducteur_Corrosion { get; set; }

    //
    // Summary:
    //     Conducteur_Corrosion_C
    public bool Conducteur_Corrosion_C
    {
        // Depends only on Conducteur_Corrosion, not on Conducteur_Etat_Physique. Each check's
        // flags are computed independently, so a NonConforme physical state does not affect the
        // corrosion flags.
        get
        {
            if (Conducteur_Corrosion.HasValue)
            {
                return Conducteur_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Conducteur_Corrosion_NC
    public bool Conducteur_Corrosion_NC
    {
        // Returns true only when Conducteur_Corrosion holds NonConforme. Null, and any other
        // member, give false.
        get
        {
            if (Conducteur_Corrosion.HasValue)
            {
                return Conducteur_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Conducteur_Corrosion_SO
    public bool Conducteur_Corrosion_SO
    {
        // The SansObjet test for the corrosion check. Like every flag here, it has no setter, so
        // assigning it is a compile error. Change Conducteur_Corrosion instead.
        get
        {
            if (Conducteur_Corrosion.HasValue)
            {
                return Conducteur_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Conducteur_Dilatation
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Conducteur_Dilatation { get; set; }

    //
    // Summary:
    //     Conducteur_Dilatation_C
    public bool Conducteur_Dilatation_C
    {
        // Conducteur_Dilatation starts as null, both in the parameterless constructor and whenever
        // the source passes null. This getter then returns false until Conforme is assigned.
        get
        {
            if (Conducteur_Dilatation.HasValue)
            {
                return Conducteur_Dilatation.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Conducteur_Dilatation_NC
    public bool Conducteur_Dilatation_NC
    {
        // Because the flags only compare values, an EtatChoix value outside the three tested
        // members, such as one produced by casting an integer, leaves all three dilatation flags
        // false. The same happens for a null check.
        get
        {
            if (Conducteur_Dilatation.HasValue)
            {
                return Conducteur_Dilatation.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Conducteur_Dilatation_SO
    public bool Conducteur_Dilatation_SO
    {
        // Returns true for SansObjet only.
        get
        {
            if (Conducteur_Dilatation.HasValue)
            {
                return Conducteur_Dilatation.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Nombre
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Attaches_Nombre { get; set; }

    //
    // Summary:
    //     Attaches_Nombre_C
    public bool Attaches_Nombre_C
    {
        // Attaches_Nombre is held as an EtatChoix result, not as a number. This flag reports only
        // whether that result is Conforme and carries no count.
        get
        {
            if (Attaches_Nombre.HasValue)
            {
                return Attaches_Nombre.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Nombre_NC
    public bool Attaches_Nombre_NC
    {
        // The NonConforme test for Attaches_Nombre. It is independent of the Attaches_Mat_Nombre
        // flags further down, even though the names are close.
        get
        {
            if (Attaches_Nombre.HasValue)
            {
                return Attaches_Nombre.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Nombre_SO
    public bool Attaches_Nombre_SO
    {
        // Returns false for null as well as for Conforme or NonConforme, so a false here alone
        // does not show whether the item was recorded.
        get
        {
            if (Attaches_Nombre.HasValue)
            {
                return Attaches_Nombre.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Etat_Physique
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Attaches_Etat_Physique { get; set; }

    //
    // Summary:
    //     Attaches_Etat_Physique_C
    public bool Attaches_Etat_Physique_C
    {
        // Attaches_Etat_Physique is the second of three attaches checks. Its flags read only this
        // property, so editing Attaches_Nombre or Attaches_Corrosion leaves these results
        // unchanged.
        get
        {
            if (Attaches_Etat_Physique.HasValue)
            {
                return Attaches_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Etat_Physique_NC
    public bool Attaches_Etat_Physique_NC
    {
        // Guarded by HasValue like the others, so a null state gives false rather than an
        // exception.
        get
        {
            if (Attaches_Etat_Physique.HasValue)
            {
                return Attaches_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Etat_Physique_SO
    public bool Attaches_Etat_Physique_SO
    {
        // Returns true when Attaches_Etat_Physique holds SansObjet.
        get
        {
            if (Attaches_Etat_Physique.HasValue)
            {
                return Attaches_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Corrosion
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Attaches_Corrosion { get; set; }

    //
    // Summary:
    //     Attaches_Corrosion_C
    public bool Attaches_Corrosion_C
    {
        // The Conforme test for Attaches_Corrosion. The property is read again on each access, so
        // repeated reads during one print reflect any change made between them.
        get
        {
            if (Attaches_Corrosion.HasValue)
            {
                return Attaches_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Corrosion_NC
    public bool Attaches_Corrosion_NC
    {
        // Compared with NonConforme. For example, copying a source whose Attaches_Corrosion is
        // NonConforme makes this true and the _C flag above false.
        get
        {
            if (Attaches_Corrosion.HasValue)
            {
                return Attaches_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Corrosion_SO
    public bool Attaches_Corrosion_SO
    {
        // Ends the attaches group. Null gives false, as it does for every flag.
        get
        {
            if (Attaches_Corrosion.HasValue)
            {
                return Attaches_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Mat_Nombre
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Attaches_Mat_Nombre { get; set; }

    //
    // Summary:
    //     Attaches_Mat_Nombre_C
    public bool Attaches_Mat_Nombre_C
    {
        // Attaches_Mat_Nombre is a separate check from Attaches_Nombre, with its own backing
        // property and its own three flags. This getter returns true only for Conforme.
        get
        {
            if (Attaches_Mat_Nombre.HasValue)
            {
                return Attaches_Mat_Nombre.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Mat_Nombre_NC
    public bool Attaches_Mat_Nombre_NC
    {
        // Returns true only when Attaches_Mat_Nombre is NonConforme.
        get
        {
            if (Attaches_Mat_Nombre.HasValue)
            {
                return Attaches_Mat_Nombre.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Mat_Nombre_SO
    public bool Attaches_Mat_Nombre_SO
    {
        // The SansObjet test. Together with the two getters above, it gives three separate
        // booleans for one three-way result.
        get
        {
            if (Attaches_Mat_Nombre.HasValue)
            {
                return Attaches_Mat_Nombre.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Mat_Etat_Physique
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Attaches_Mat_Etat_Physique { get; set; }

    //
    // Summary:
    //     Attaches_Mat_Etat_Physique_C
    public bool Attaches_Mat_Etat_Physique_C
    {
        // Reads Attaches_Mat_Etat_Physique and returns false when it is null, so the printed
        // record never shows an unrecorded state as Conforme.
        get
        {
            if (Attaches_Mat_Etat_Physique.HasValue)
            {
                return Attaches_Mat_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Mat_Etat_Physique_NC
    public bool Attaches_Mat_Etat_Physique_NC
    {
        // The NonConforme test for Attaches_Mat_Etat_Physique.
        get
        {
            if (Attaches_Mat_Etat_Physique.HasValue)
            {
                return Attaches_Mat_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Mat_Etat_Physique_SO
    public bool Attaches_Mat_Etat_Physique_SO
    {
        // Returns true for SansObjet. Null or other members give false.
        get
        {
            if (Attaches_Mat_Etat_Physique.HasValue)
            {
                return Attaches_Mat_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Mat_Corrosion
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Attaches_Mat_Corrosion { get; set; }

    //
    // Summary:
    //     Attaches_Mat_Corrosion_C
    public bool Attaches_Mat_Corrosion_C
    {
        // Attaches_Mat_Corrosion follows the same null-then-compare rule. Any replacement for this
        // pattern must keep returning false on null so that unset checks stay blank.
        get
        {
            if (Attaches_Mat_Corrosion.HasValue)
            {
                return Attaches_Mat_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Mat_Corrosion_NC
    public bool Attaches_Mat_Corrosion_NC
    {
        // Returns true only when the stored value is NonConforme.
        get
        {
            if (Attaches_Mat_Corrosion.HasValue)
            {
                return Attaches_Mat_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Attaches_Mat_Corrosion_SO
    public bool Attaches_Mat_Corrosion_SO
    {
        // The SansObjet test for Attaches_Mat_Corrosion.
        get
        {
            if (Attaches_Mat_Corrosion.HasValue)
            {
                return Attaches_Mat_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Raccordement_Etat_Physique
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Raccordement_Etat_Physique { get; set; }

    //
    // Summary:
    //     Raccordement_Etat_Physique_C
    public bool Raccordement_Etat_Physique_C
    {
        // Begins the Raccordement flags. Raccordement_Etat_Physique is compared with Conforme
        // here, on each read.
        get
        {
            if (Raccordement_Etat_Physique.HasValue)
            {
                return Raccordement_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Raccordement_Etat_Physique_NC
    public bool Raccordement_Etat_Physique_NC
    {
        // Returns true for NonConforme. If the value is null, HasValue stops the comparison and
        // the method returns false.
        get
        {
            if (Raccordement_Etat_Physique.HasValue)
            {
                return Raccordement_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Raccordement_Etat_Physique_SO
    public bool Raccordement_Etat_Physique_SO
    {
        // Returns true only for SansObjet.
        get
        {
            if (Raccordement_Etat_Physique.HasValue)
            {
                return Raccordement_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Raccordement_Corrosion
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Raccordement_Corrosion { get; set; }

    //
    // Summary:
    //     Raccordement_Corrosion_C
    public bool Raccordement_Corrosion_C
    {
        // Raccordement_Corrosion has its own flags, apart from Raccordement_Etat_Physique. A
        // Conforme state with NonConforme corrosion shows one true flag in each trio.
        get
        {
            if (Raccordement_Corrosion.HasValue)
            {
                return Raccordement_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Raccordement_Corrosion_NC
    public bool Raccordement_Corrosion_NC
    {
        // The NonConforme test for Raccordement_Corrosion.
        get
        {
            if (Raccordement_Corrosion.HasValue)
            {
                return Raccordement_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Raccordement_Corrosion_SO
    public bool Raccordement_Corrosion_SO
    {
        // The SansObjet test for Raccordement_Corrosion. Null gives false.
        get
        {
            if (Raccordement_Corrosion.HasValue)
            {
                return Raccordement_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Fourreau_Etat_Physique
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Fourreau_Etat_Physique { get; set; }

    //
    // Summary:
    //     Fourreau_Etat_Physique_C
    public bool Fourreau_Etat_Physique_C
    {
        // Fourreau_Etat_Physique starts the Fourreau pair. This getter returns true when it holds
        // Conforme.
        get
        {
            if (Fourreau_Etat_Physique.HasValue)
            {
                return Fourreau_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Fourreau_Etat_Physique_NC
    public bool Fourreau_Etat_Physique_NC
    {
        // Returns true for NonConforme. Nothing here checks consistency against
        // Fourreau_Corrosion.
        get
        {
            if (Fourreau_Etat_Physique.HasValue)
            {
                return Fourreau_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Fourreau_Etat_Physique_SO
    public bool Fourreau_Etat_Physique_SO
    {
        // Returns true for SansObjet, and false when Fourreau_Etat_Physique is null.
        get
        {
            if (Fourreau_Etat_Physique.HasValue)
            {
                return Fourreau_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Fourreau_Corrosion
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Fourreau_Corrosion { get; set; }

    //
    // Summary:
    //     Fourreau_Corrosion_C
    public bool Fourreau_Corrosion_C
    {
        // The Conforme test for Fourreau_Corrosion. It reads the property afresh on every call.
        get
        {
            if (Fourreau_Corrosion.HasValue)
            {
                return Fourreau_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Fourreau_Corrosion_NC
    public bool Fourreau_Corrosion_NC
    {
        // Returns true only when Fourreau_Corrosion equals NonConforme.
        get
        {
            if (Fourreau_Corrosion.HasValue)
            {
                return Fourreau_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Fourreau_Corrosion_SO
    public bool Fourreau_Corrosion_SO
    {
        // The SansObjet test for Fourreau_Corrosion.
        get
        {
            if (Fourreau_Corrosion.HasValue)
            {
                return Fourreau_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Borne_Coupure_Etat_Physique
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Borne_Coupure_Etat_Physique { get; set; }

    //
    // Summary:
    //     Borne_Coupure_Etat_Physique_C
    public bool Borne_Coupure_Etat_Physique_C
    {
        // Borne_Coupure_Etat_Physique has a single check with no corrosion counterpart in this
        // class. This getter tests it for Conforme.
        get
        {
            if (Borne_Coupure_Etat_Physique.HasValue)
            {
                return Borne_Coupure_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Borne_Coupure_Etat_Physique_NC
    public bool Borne_Coupure_Etat_Physique_NC
    {
        // The NonConforme test for Borne_Coupure_Etat_Physique.
        get
        {
            if (Borne_Coupure_Etat_Physique.HasValue)
            {
                return Borne_Coupure_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Borne_Coupure_Etat_Physique_SO
    public bool Borne_Coupure_Etat_Physique_SO
    {
        // Returns true for SansObjet, and false otherwise, including null.
        get
        {
            if (Borne_Coupure_Etat_Physique.HasValue)
            {
                return Borne_Coupure_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Compteur_Foudre
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Compteur_Foudre { get; set; }

    //
    // Summary:
    //     Compteur_Foudre_C
    public bool Compteur_Foudre_C
    {
        // Looks only at the Compteur_Foudre result. Compteur_Foudre_Valeur, the decimal stored
        // beside it, plays no part. For example, Valeur 3 with a null Compteur_Foudre still makes
        // every Compteur_Foudre flag false.
        get
        {
            if (Compteur_Foudre.HasValue)
            {
                return Compteur_Foudre.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Compteur_Foudre_NC
    public bool Compteur_Foudre_NC
    {
        // The NonConforme test for Compteur_Foudre. No value of Compteur_Foudre_Valeur, including
        // null or zero, changes this result.
        get
        {
            if (Compteur_Foudre.HasValue)
            {
                return Compteur_Foudre.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Compteur_Foudre_SO
    public bool Compteur_Foudre_SO
    {
        // The SansObjet test. A SansObjet result may sit beside a non-null Compteur_Foudre_Valeur,
        // because this class checks no consistency between the two.
        get
        {
            if (Compteur_Foudre.HasValue)
            {
                return Compteur_Foudre.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Compteur_Foudre_Valeur
    public decimal? Compteur_Foudre_Valeur { get; set; }

    //
    // Summary:
    //     Emprise_Etat_Physique
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Emprise_Etat_Physique { get; set; }

    //
    // Summary:
    //     Emprise_Etat_Physique_C
    public bool Emprise_Etat_Physique_C
    {
        // Emprise_Etat_Physique is compared with Conforme. As with every check, a null value gives
        // false.
        get
        {
            if (Emprise_Etat_Physique.HasValue)
            {
                return Emprise_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Emprise_Etat_Physique_NC
    public bool Emprise_Etat_Physique_NC
    {
        // Returns true when Emprise_Etat_Physique holds NonConforme.
        get
        {
            if (Emprise_Etat_Physique.HasValue)
            {
                return Emprise_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Emprise_Etat_Physique_SO
    public bool Emprise_Etat_Physique_SO
    {
        // The SansObjet test for Emprise_Etat_Physique.
        get
        {
            if (Emprise_Etat_Physique.HasValue)
            {
                return Emprise_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Organe_Deconnexion_Etat_Raccord
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Organe_Deconnexion_Etat_Raccord { get; set; }

    //
    // Summary:
    //     Organe_Deconnexion_Etat_Raccord_C
    public bool Organe_Deconnexion_Etat_Raccord_C
    {
        // Organe_Deconnexion_Etat_Raccord is tested for Conforme here. It is the only check named
        // Etat_Raccord, but its flags follow the same rule as the rest.
        get
        {
            if (Organe_Deconnexion_Etat_Raccord.HasValue)
            {
                return Organe_Deconnexion_Etat_Raccord.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Organe_Deconnexion_Etat_Raccord_NC
    public bool Organe_Deconnexion_Etat_Raccord_NC
    {
        // Returns true for NonConforme.
        get
        {
            if (Organe_Deconnexion_Etat_Raccord.HasValue)
            {
                return Organe_Deconnexion_Etat_Raccord.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Organe_Deconnexion_Etat_Raccord_SO
    public bool Organe_Deconnexion_Etat_Raccord_SO
    {
        // Returns true for SansObjet, and false when the check is null.
        get
        {
            if (Organe_Deconnexion_Etat_Raccord.HasValue)
            {
                return Organe_Deconnexion_Etat_Raccord.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Resistance_Barrette_Ouverte
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Resistance_Barrette_Ouverte { get; set; }

    //
    // Summary:
    //     Resistance_Barrette_Ouverte_C
    public bool Resistance_Barrette_Ouverte_C
    {
        // Tests the Resistance_Barrette_Ouverte result only. The paired
        // Resistance_Barrette_Ouverte_Val decimal is not compared with any threshold, so a large
        // reading with a Conforme result still prints Conforme.
        get
        {
            if (Resistance_Barrette_Ouverte.HasValue)
            {
                return Resistance_Barrette_Ouverte.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Resistance_Barrette_Ouverte_NC
    public bool Resistance_Barrette_Ouverte_NC
    {
        // The NonConforme test. Resistance_Barrette_Ouverte_Val stays null or holds whatever was
        // copied, whatever this flag returns.
        get
        {
            if (Resistance_Barrette_Ouverte.HasValue)
            {
                return Resistance_Barrette_Ouverte.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Resistance_Barrette_Ouverte_SO
    public bool Resistance_Barrette_Ouverte_SO
    {
        // Returns true for SansObjet.
        get
        {
            if (Resistance_Barrette_Ouverte.HasValue)
            {
                return Resistance_Barrette_Ouverte.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Resistance_Barrette_Ouverte_Val
    public decimal? Resistance_Barrette_Ouverte_Val { get; set; }

    //
    // Summary:
    //     Resistance_Barrette_Fermee
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Resistance_Barrette_Fermee { get; set; }

    //
    // Summary:
    //     Resistance_Barrette_Fermee_C
    public bool Resistance_Barrette_Fermee_C
    {
        // Resistance_Barrette_Fermee is a separate check from the Ouverte one, with its own
        // result, decimal and flags. This getter tests its result for Conforme.
        get
        {
            if (Resistance_Barrette_Fermee.HasValue)
            {
                return Resistance_Barrette_Fermee.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Resistance_Barrette_Fermee_NC
    public bool Resistance_Barrette_Fermee_NC
    {
        // Returns true when Resistance_Barrette_Fermee is NonConforme.
        // Resistance_Barrette_Fermee_Val is not read.
        get
        {
            if (Resistance_Barrette_Fermee.HasValue)
            {
                return Resistance_Barrette_Fermee.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Resistance_Barrette_Fermee_SO
    public bool Resistance_Barrette_Fermee_SO
    {
        // The SansObjet test for Resistance_Barrette_Fermee. Null gives false.
        get
        {
            if (Resistance_Barrette_Fermee.HasValue)
            {
                return Resistance_Barrette_Fermee.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Resistance_Barrette_Fermee_Val
    public decimal? Resistance_Barrette_Fermee_Val { get; set; }

    //
    // Summary:
    //     Distance_Separation_Respectee
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Distance_Separation_Respectee { get; set; }

    //
    // Summary:
    //     Distance_Separation_Respectee_C
    public bool Distance_Separation_Respectee_C
    {
        // Distance_Separation_Respectee is stored as an EtatChoix, not as a bool. This getter
        // returns true for Conforme, and the two below cover the other tested outcomes.
        get
        {
            if (Distance_Separation_Respectee.HasValue)
            {
                return Distance_Separation_Respectee.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Distance_Separation_Respectee_NC
    public bool Distance_Separation_Respectee_NC
    {
        // Returns true for NonConforme, and false when no result was recorded.
        get
        {
            if (Distance_Separation_Respectee.HasValue)
            {
                return Distance_Separation_Respectee.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Distance_Separation_Respectee_SO
    public bool Distance_Separation_Respectee_SO
    {
        // The SansObjet test for Distance_Separation_Respectee.
        get
        {
            if (Distance_Separation_Respectee.HasValue)
            {
                return Distance_Separation_Respectee.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equipo_Existantes_Etat_Physique
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Equipo_Existantes_Etat_Physique { get; set; }

    //
    // Summary:
    //     Equipo_Existantes_Etat_Physique_C
    public bool Equipo_Existantes_Etat_Physique_C
    {
        // Starts the Equipo_Existantes flags. The state check is tested for Conforme here.
        get
        {
            if (Equipo_Existantes_Etat_Physique.HasValue)
            {
                return Equipo_Existantes_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equipo_Existantes_Etat_Physique_NC
    public bool Equipo_Existantes_Etat_Physique_NC
    {
        // Returns true only when Equipo_Existantes_Etat_Physique holds NonConforme.
        get
        {
            if (Equipo_Existantes_Etat_Physique.HasValue)
            {
                return Equipo_Existantes_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equipo_Existantes_Etat_Physique_SO
    public bool Equipo_Existantes_Etat_Physique_SO
    {
        // Returns true for SansObjet.
        get
        {
            if (Equipo_Existantes_Etat_Physique.HasValue)
            {
                return Equipo_Existantes_Etat_Physique.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equipo_Existantes_Corrosion
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Equipo_Existantes_Corrosion { get; set; }

    //
    // Summary:
    //     Equipo_Existantes_Corrosion_C
    public bool Equipo_Existantes_Corrosion_C
    {
        // Equipo_Existantes_Corrosion is independent of the state check above. This getter tests
        // it for Conforme.
        get
        {
            if (Equipo_Existantes_Corrosion.HasValue)
            {
                return Equipo_Existantes_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equipo_Existantes_Corrosion_NC
    public bool Equipo_Existantes_Corrosion_NC
    {
        // The NonConforme test for Equipo_Existantes_Corrosion.
        get
        {
            if (Equipo_Existantes_Corrosion.HasValue)
            {
                return Equipo_Existantes_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equipo_Existantes_Corrosion_SO
    public bool Equipo_Existantes_Corrosion_SO
    {
        // Returns true for SansObjet, and false on null.
        get
        {
            if (Equipo_Existantes_Corrosion.HasValue)
            {
                return Equipo_Existantes_Corrosion.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Nouveau_Equip_Distance_Resp
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Nouveau_Equip_Distance_Resp { get; set; }

    //
    // Summary:
    //     Nouveau_Equip_Distance_Resp_C
    public bool Nouveau_Equip_Distance_Resp_C
    {
        // Nouveau_Equip_Distance_Resp is a check of its own, separate from
        // Distance_Separation_Respectee. This flag returns true for Conforme.
        get
        {
            if (Nouveau_Equip_Distance_Resp.HasValue)
            {
                return Nouveau_Equip_Distance_Resp.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Nouveau_Equip_Distance_Resp_NC
    public bool Nouveau_Equip_Distance_Resp_NC
    {
        // Returns true when Nouveau_Equip_Distance_Resp holds NonConforme.
        get
        {
            if (Nouveau_Equip_Distance_Resp.HasValue)
            {
                return Nouveau_Equip_Distance_Resp.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Nouveau_Equip_Distance_Resp_SO
    public bool Nouveau_Equip_Distance_Resp_SO
    {
        // The SansObjet test for Nouveau_Equip_Distance_Resp.
        get
        {
            if (Nouveau_Equip_Distance_Resp.HasValue)
            {
                return Nouveau_Equip_Distance_Resp.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Nouveau_Equip_Lep
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Nouveau_Equip_Lep { get; set; }

    //
    // Summary:
    //     Nouveau_Equip_Lep_C
    public bool Nouveau_Equip_Lep_C
    {
        // Tests Nouveau_Equip_Lep for Conforme. Its flags do not read Equip_Depose_Lep, even
        // though both names end in Lep.
        get
        {
            if (Nouveau_Equip_Lep.HasValue)
            {
                return Nouveau_Equip_Lep.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Nouveau_Equip_Lep_NC
    public bool Nouveau_Equip_Lep_NC
    {
        // Returns true for NonConforme.
        get
        {
            if (Nouveau_Equip_Lep.HasValue)
            {
                return Nouveau_Equip_Lep.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Nouveau_Equip_Lep_SO
    public bool Nouveau_Equip_Lep_SO
    {
        // Returns true for SansObjet, and false if Nouveau_Equip_Lep is null.
        get
        {
            if (Nouveau_Equip_Lep.HasValue)
            {
                return Nouveau_Equip_Lep.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equip_Depose_Lep
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Equip_Depose_Lep { get; set; }

    //
    // Summary:
    //     Equip_Depose_Lep_C
    public bool Equip_Depose_Lep_C
    {
        // Equip_Depose_Lep is compared with Conforme on each read.
        get
        {
            if (Equip_Depose_Lep.HasValue)
            {
                return Equip_Depose_Lep.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equip_Depose_Lep_NC
    public bool Equip_Depose_Lep_NC
    {
        // The NonConforme test for Equip_Depose_Lep.
        get
        {
            if (Equip_Depose_Lep.HasValue)
            {
                return Equip_Depose_Lep.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equip_Depose_Lep_SO
    public bool Equip_Depose_Lep_SO
    {
        // Returns true for SansObjet.
        get
        {
            if (Equip_Depose_Lep.HasValue)
            {
                return Equip_Depose_Lep.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equip_Depose_Continuit_SPF
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Equip_Depose_Continuit_SPF { get; set; }

    //
    // Summary:
    //     Equip_Depose_Continuit_SPF_C
    public bool Equip_Depose_Continuit_SPF_C
    {
        // Equip_Depose_Continuit_SPF is tested for Conforme. The name is used exactly as declared,
        // so references elsewhere must match that spelling.
        get
        {
            if (Equip_Depose_Continuit_SPF.HasValue)
            {
                return Equip_Depose_Continuit_SPF.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equip_Depose_Continuit_SPF_NC
    public bool Equip_Depose_Continuit_SPF_NC
    {
        // Returns true when Equip_Depose_Continuit_SPF holds NonConforme.
        get
        {
            if (Equip_Depose_Continuit_SPF.HasValue)
            {
                return Equip_Depose_Continuit_SPF.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equip_Depose_Continuit_SPF_SO
    public bool Equip_Depose_Continuit_SPF_SO
    {
        // The SansObjet test, false on null.
        get
        {
            if (Equip_Depose_Continuit_SPF.HasValue)
            {
                return Equip_Depose_Continuit_SPF.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equipotentialite_Mesure
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Equipotentialite_Mesure { get; set; }

    //
    // Summary:
    //     Equipotentialite_Mesure_C
    public bool Equipotentialite_Mesure_C
    {
        // Tests the Equipotentialite_Mesure result for Conforme. Equipotentialite_Mesure_Val, the
        // decimal beside it, is neither read nor validated here.
        get
        {
            if (Equipotentialite_Mesure.HasValue)
            {
                return Equipotentialite_Mesure.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equipotentialite_Mesure_NC
    public bool Equipotentialite_Mesure_NC
    {
        // Returns true for NonConforme, whatever Equipotentialite_Mesure_Val holds.
        get
        {
            if (Equipotentialite_Mesure.HasValue)
            {
                return Equipotentialite_Mesure.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equipotentialite_Mesure_SO
    public bool Equipotentialite_Mesure_SO
    {
        // Returns true for SansObjet.
        get
        {
            if (Equipotentialite_Mesure.HasValue)
            {
                return Equipotentialite_Mesure.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Equipotentialite_Mesure_Val
    public decimal? Equipotentialite_Mesure_Val { get; set; }

    //
    // Summary:
    //     Tension_Pas_Securite_Etat_Sol
    public DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix? Tension_Pas_Securite_Etat_Sol { get; set; }

    //
    // Summary:
    //     Tension_Pas_Securite_Etat_Sol_C
    public bool Tension_Pas_Securite_Etat_Sol_C
    {
        // Tension_Pas_Securite_Etat_Sol is the last check with derived flags. This getter returns
        // true for Conforme.
        get
        {
            if (Tension_Pas_Securite_Etat_Sol.HasValue)
            {
                return Tension_Pas_Securite_Etat_Sol.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.Conforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Tension_Pas_Securite_Etat_Sol_NC
    public bool Tension_Pas_Securite_Etat_Sol_NC
    {
        // The NonConforme test for Tension_Pas_Securite_Etat_Sol.
        get
        {
            if (Tension_Pas_Securite_Etat_Sol.HasValue)
            {
                return Tension_Pas_Securite_Etat_Sol.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.NonConforme;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Tension_Pas_Securite_Etat_Sol_SO
    public bool Tension_Pas_Securite_Etat_Sol_SO
    {
        // Returns true for SansObjet, and false when the check is null. Descente_Ordre and
        // Descente_Numero, which follow, are plain stored values with no flags.
        get
        {
            if (Tension_Pas_Securite_Etat_Sol.HasValue)
            {
                return Tension_Pas_Securite_Etat_Sol.Value == DRADETO.ERP.Shared.Model.Enums.Enums.EtatChoix.SansObjet;
            }

            return false;
        }
    }

    //
    // Summary:
    //     Descente_Ordre
    public int? Descente_Ordre { get; set; }

    //
    // Summary:
    //     Descente_Numero
    public string? Descente_Numero { get; set; }

    //
    // Summary:
    //     Empty constructor
    public InterventionParatonnerreDescenteToPrint()
    {
    }

    //
    // Summary:
    //     Constructor
    public InterventionParatonnerreDescenteToPrint(InterventionParatonnerreDescenteToEdit src)
    {
        // Reads src.IsActive first, so passing a null src throws NullReferenceException on this
        // line, before any property is set. The assignments that follow copy only stored values.
        // The _C, _NC and _SO flags have no setters and are computed from these copies on demand.
        IsActive = src.IsActive;
        // Both identifiers are nullable ints and are copied as they are. A null in the source
        // stays null here.
        InterventionParatonnerreId = src.InterventionParatonnerreId;
        ParatonnerreDescenteId = src.ParatonnerreDescenteId;
        // The three conductor checks are copied one to one. Each nullable enum is a value type, so
        // later changes to src do not reach this instance.
        Conducteur_Etat_Physique = src.Conducteur_Etat_Physique;
        Conducteur_Corrosion = src.Conducteur_Corrosion;
        Conducteur_Dilatation = src.Conducteur_Dilatation;
        // Copies the three attaches checks, in the same order the properties are declared.
        Attaches_Nombre = src.Attaches_Nombre;
        Attaches_Etat_Physique = src.Attaches_Etat_Physique;
        Attaches_Corrosion = src.Attaches_Corrosion;
        // Copies the Attaches_Mat checks. They are separate from the Attaches properties above and
        // must each be assigned.
        Attaches_Mat_Nombre = src.Attaches_Mat_Nombre;
        Attaches_Mat_Etat_Physique = src.Attaches_Mat_Etat_Physique;
        Attaches_Mat_Corrosion = src.Attaches_Mat_Corrosion;
        // Copies the Raccordement and then the Fourreau checks, one line each.
        Raccordement_Etat_Physique = src.Raccordement_Etat_Physique;
        Raccordement_Corrosion = src.Raccordement_Corrosion;
        Fourreau_Etat_Physique = src.Fourreau_Etat_Physique;
        Fourreau_Corrosion = src.Fourreau_Corrosion;
        // Copies the Borne_Coupure state. It has no corrosion partner to copy.
        Borne_Coupure_Etat_Physique = src.Borne_Coupure_Etat_Physique;
        // The Compteur_Foudre result and its decimal Valeur are copied separately. No value is
        // derived from the other, and both can be null on their own.
        Compteur_Foudre = src.Compteur_Foudre;
        Compteur_Foudre_Valeur = src.Compteur_Foudre_Valeur;
        // Copies the Emprise and Organe_Deconnexion checks without conversion.
        Emprise_Etat_Physique = src.Emprise_Etat_Physique;
        Organe_Deconnexion_Etat_Raccord = src.Organe_Deconnexion_Etat_Raccord;
        // Each barrette check is copied together with its decimal reading. The decimals keep their
        // exact value, including null and zero, and are neither rounded nor range-checked.
        Resistance_Barrette_Ouverte = src.Resistance_Barrette_Ouverte;
        Resistance_Barrette_Ouverte_Val = src.Resistance_Barrette_Ouverte_Val;
        Resistance_Barrette_Fermee = src.Resistance_Barrette_Fermee;
        Resistance_Barrette_Fermee_Val = src.Resistance_Barrette_Fermee_Val;
        // Copies Distance_Separation_Respectee and the two Equipo_Existantes checks.
        Distance_Separation_Respectee = src.Distance_Separation_Respectee;
        Equipo_Existantes_Etat_Physique = src.Equipo_Existantes_Etat_Physique;
        Equipo_Existantes_Corrosion = src.Equipo_Existantes_Corrosion;
        // Copies the Nouveau_Equip and Equip_Depose checks, one assignment per property.
        Nouveau_Equip_Distance_Resp = src.Nouveau_Equip_Distance_Resp;
        Nouveau_Equip_Lep = src.Nouveau_Equip_Lep;
        Equip_Depose_Lep = src.Equip_Depose_Lep;
        Equip_Depose_Continuit_SPF = src.Equip_Depose_Continuit_SPF;
        // Copies the Equipotentialite result and its decimal reading as separate values.
        Equipotentialite_Mesure = src.Equipotentialite_Mesure;
        Equipotentialite_Mesure_Val = src.Equipotentialite_Mesure_Val;
        // The last stored check. After this line, every flag on the new instance reflects the
        // source's values.
        Tension_Pas_Securite_Etat_Sol = src.Tension_Pas_Securite_Etat_Sol;
        // Descente_Ordre is copied as a nullable int, and Descente_Numero as a string reference on
        // the next line. Strings are immutable, so sharing the reference cannot let either object
        // change the other's text.
        Descente_Ordre = src.Descente_Ordre;
        Descente_Numero = src.Descente_Numero;
    }
}
