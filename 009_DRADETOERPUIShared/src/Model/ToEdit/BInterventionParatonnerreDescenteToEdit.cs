/*
 * Holds the editable state of one descente within an intervention: nullable ids linking it to an
 * intervention and a descente, an active flag, and a long list of nullable EtatChoix judgements,
 * some paired with a nullable decimal reading. Each private field is marked [ObservableProperty],
 * so the CommunityToolkit.Mvvm source generator adds to this partial class a public property that
 * raises change notifications when set, letting bound UI update. No logic runs here; values are
 * only stored and reported.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BInterventionParatonnerreDescenteToEdit : BObjectWithId
    {
        [ObservableProperty]
        private bool isActive;

        /// <summary>
        /// Nullable, so a record can exist with no id at all.
        /// </summary>
        [ObservableProperty]
        private int? id;

        [ObservableProperty]
        private int? interventionParatonnerreId;

        [ObservableProperty]
        private int? paratonnerreDescenteId;


        /// <summary>
        /// Every EtatChoix field is nullable, so an unanswered item stays null rather than taking
        /// the enum's default value.
        /// </summary>
        [ObservableProperty]
        private EtatChoix? conducteur_Etat_Physique;
        [ObservableProperty]
        private EtatChoix? conducteur_Corrosion;
        [ObservableProperty]
        private EtatChoix? conducteur_Dilatation;


        [ObservableProperty]
        private EtatChoix? attaches_Nombre;
        [ObservableProperty]
        private EtatChoix? attaches_Etat_Physique;
        [ObservableProperty]
        private EtatChoix? attaches_Corrosion;
        [ObservableProperty]
        private EtatChoix? attaches_Mat_Nombre;
        [ObservableProperty]
        private EtatChoix? attaches_Mat_Etat_Physique;
        [ObservableProperty]
        private EtatChoix? attaches_Mat_Corrosion;


        [ObservableProperty]
        private EtatChoix? raccordement_Etat_Physique;
        [ObservableProperty]
        private EtatChoix? raccordement_Corrosion;


        [ObservableProperty]
        private EtatChoix? fourreau_Etat_Physique;
        [ObservableProperty]
        private EtatChoix? fourreau_Corrosion;


        [ObservableProperty]
        private EtatChoix? borne_Coupure_Etat_Physique;


        /// <summary>
        /// The judgement and its decimal reading are separate fields; nothing here keeps them
        /// consistent, so a reading can be set with no judgement or the reverse.
        /// </summary>
        [ObservableProperty]
        private EtatChoix? compteur_Foudre;
        [ObservableProperty]
        private decimal? compteur_Foudre_Valeur;

        [ObservableProperty]
        private EtatChoix? emprise_Etat_Physique;


        [ObservableProperty]
        private EtatChoix? organe_Deconnexion_Etat_Raccord;


        /// <summary>
        /// Each resistance judgement has its own reading, giving open and closed states two
        /// independent pairs.
        /// </summary>
        [ObservableProperty]
        private EtatChoix? resistance_Barrette_Ouverte;
        [ObservableProperty]
        private decimal? resistance_Barrette_Ouverte_Val;
        [ObservableProperty]
        private EtatChoix? resistance_Barrette_Fermee;
        [ObservableProperty]
        private decimal? resistance_Barrette_Fermee_Val;
        [ObservableProperty]
        private EtatChoix? distance_Separation_Respectee;


        [ObservableProperty]
        private EtatChoix? equipo_Existantes_Etat_Physique;
        [ObservableProperty]
        private EtatChoix? equipo_Existantes_Corrosion;

        [ObservableProperty]
        private EtatChoix? nouveau_Equip_Distance_Resp;
        [ObservableProperty]
        private EtatChoix? nouveau_Equip_Lep;

        [ObservableProperty]
        private EtatChoix? equip_Depose_Lep;
        [ObservableProperty]
        private EtatChoix? equip_Depose_Continuit_SPF;

        [ObservableProperty]
        private EtatChoix? equipotentialite_Mesure;
        [ObservableProperty]
        private decimal? equipotentialite_Mesure_Val;


        /// <summary>
        /// The generated names keep the underscores and capitalise the first letter, so
        /// descente_Ordre becomes Descente_Ordre.
        /// </summary>
        [ObservableProperty]
        private int? descente_Ordre;
        [ObservableProperty]
        private string descente_Numero;

        [ObservableProperty]
        private EtatChoix? tension_Pas_Securite_Etat_Sol;
    }
}
