/*
 * Holds one editable intervention record of type Paratonnerre, with nullable EtatChoix results for
 * the IEPF and IIPF check groups, free-text observations and conclusions, and a list of descente
 * entries. Each [ObservableProperty] field becomes a generated public property that raises change
 * notifications, which is why the class must be partial. Two read-only properties derive display
 * state from Type_Verification and Type_IEPF. NotifyPropertyChangedFor on those two fields makes
 * bindings re-read the derived properties whenever an input changes.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
	public partial class BInterventionParatonnerreToEdit : BObjectWithId
	{
		[ObservableProperty]
		private bool isActive;

		// Reference intervention
		[ObservableProperty]
		private int? interventionId;

		[ObservableProperty]
		private int? paratonnerreId;

		[ObservableProperty]
		private int? paratonnerre_Ordre;

		[ObservableProperty]
		private string paratonnerre_Numero;

		[ObservableProperty]
		private int? siteId;

		[ObservableProperty]
		private string nomSite;

		/// <summary>
		/// Only the visibility flag reads this value, so it notifies that property and not
		/// PDA_TigeSimple_Title.
		/// </summary>
		[ObservableProperty]
		[NotifyPropertyChangedFor(nameof(IEPF_Ionisation_Fonctionnement_Visible))]
		private TypeVerification? type_Verification;

		/// <summary>
		/// Both derived properties read this value, so both are notified.
		/// </summary>
		[ObservableProperty]
		[NotifyPropertyChangedFor(nameof(IEPF_Ionisation_Fonctionnement_Visible))]
		[NotifyPropertyChangedFor(nameof(PDA_TigeSimple_Title))]
		private TypeIEPF? type_IEPF;

		[ObservableProperty]
		private TypeIIPF? type_IIPF;

		[ObservableProperty]
		private EtatChoix? iEPF_Tige_Etat_Phys;

		[ObservableProperty]
		private EtatChoix? iEPF_Tige_Corrosion;

		[ObservableProperty]
		private EtatChoix? iEPF_Mat_Etat_Physique;

		[ObservableProperty]
		private EtatChoix? iEPF_Mat_Corrosion;

		[ObservableProperty]
		private EtatChoix? iEPF_Fixation_Etat_Physique;

		[ObservableProperty]
		private EtatChoix? iEPF_Fixation_Etat_Ancrage;

		[ObservableProperty]
		private EtatChoix? iEPF_Fixation_Corrosion;

		[ObservableProperty]
		private EtatChoix? iEPF_Environnement_Modif_Struct;

		[ObservableProperty]
		private EtatChoix? iEPF_Ionisation_Fonctionnement;

		[ObservableProperty]
		private string iEPF_Appareil;

		[ObservableProperty]
		private string iEPF_Observations;

		/// <summary>
		/// The Par_1 and Par_2 groups share the same six checks, while the Par_Faible group has
		/// five and no Organe entry.
		/// </summary>
		[ObservableProperty]
		private EtatChoix? iIPF_Par_1_Type;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_1_Voyant;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_1_Organe;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_1_Regles_Cablage;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_1_Etat_Raccordement;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_1_Environnement_Modif;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_2_Type;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_2_Voyant;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_2_Organe;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_2_Regles_Cablage;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_2_Etat_Raccordement;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_2_Environnement_Modif;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_Faible_Type_Calibre;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_Faible_Voyant;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_Faible_Regles_Cablage;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_Faible_Etat_Raccord;

		[ObservableProperty]
		private EtatChoix? iIPF_Par_Faible_Environnement_Modif;

		[ObservableProperty]
		private string iIPF_Observations;

		[ObservableProperty]
		private string conclusion_IEPF;

		[ObservableProperty]
		private string conclusion_IIPF;

		[ObservableProperty]
		private EtatDOE? dOE;

		[ObservableProperty]
		private string norme_Verif;

		/// <summary>
		/// Only assigning a new list raises a notification, because List&lt;T&gt; does not report
		/// items being added or removed.
		/// </summary>
		[ObservableProperty]
		private List<BInterventionParatonnerreDescenteToEdit> interventionParatonnerreDescentes;

		public bool IEPF_Ionisation_Fonctionnement_Visible
		{
			get
			{
				// Both conditions must hold, and a null value in either field fails its
				// comparison, so the result is then false. For example, Complete with
				// NFC_17_102_2011 gives true.
				return Type_Verification == TypeVerification.Complete && (Type_IEPF == TypeIEPF.NFC_17_102 || Type_IEPF == TypeIEPF.NFC_17_102_2011);
			}
		}

		public string PDA_TigeSimple_Title
		{
			get
			{
				// Any other Type_IEPF value, including null, yields "Tige simple".
				return Type_IEPF == TypeIEPF.NFC_17_102 || Type_IEPF == TypeIEPF.NFC_17_102_2011 ? "PDA" : "Tige simple";
			}
		}
	}
}
