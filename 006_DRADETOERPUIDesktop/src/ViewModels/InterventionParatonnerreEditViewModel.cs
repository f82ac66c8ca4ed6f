/*
 * Drives the edit form for one paratonnerre intervention. InitializeAsync runs the base setup and
 * then LoadEntityAsync, whose overridden core either fetches the record from the server or reuses
 * the given instance. SaveCoreAsync sends ItemToEdit back and yields the saved id. The IEPF and
 * IIPF command groups overwrite whole blocks of check fields on ItemToEdit with one EtatChoix
 * value, and the IEPF group also reaches into every descent line. All of these members read or
 * write the shared ItemToEdit, and they do nothing while it is null.
 */
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// ViewModel de l'édition d'une intervention paratonnerre.
    /// </summary>
    internal partial class InterventionParatonnerreEditViewModel
        : ERPFormViewModelBase<BInterventionParatonnerreToEdit>
    {
        // =====================================================================
        #region Constructeur
        // =====================================================================

        /// <summary>
        /// Initialise une nouvelle instance de <see cref="InterventionParatonnerreEditViewModel"/>.
        /// </summary>
        public InterventionParatonnerreEditViewModel(
            IAppLogger appLogger,
            IDesktopUIService uiService,
            IERPService service,
            ERPAccountStore accountStore,
            BInterventionParatonnerreToEdit instance)
            : base(appLogger, uiService, service, accountStore, instance)
        {
        }
        #endregion

        // =====================================================================
        #region Bindings
        // =====================================================================

        [ObservableProperty]
        private bool? isReadOnly = false;

        /// <summary>
        /// Fixed header texts, returned through the overrides of the base form view model.
        /// </summary>
        public override string Title => "Intervention paratonnerre";
        public override string IconKey => "Pencil";
        public override string Subtitle => "Informations de l'intervention";

        /// <summary>
        /// Each read calls the matching Enums GetAll method again and yields pairs of an enum value
        /// and a string; the four lists cover the verification, IEPF and IIPF types and the DOE
        /// state.
        /// </summary>
        public System.Collections.Generic.List<System.Tuple<Enums.TypeVerification, string>> Liste_Type_Verification => Enums.TypeVerification_GetAll();
        public System.Collections.Generic.List<System.Tuple<Enums.TypeIEPF, string>> Liste_Type_IEPF => Enums.TypeIEPF_GetAll();
        public System.Collections.Generic.List<System.Tuple<Enums.TypeIIPF, string>> Liste_Type_IIPF => Enums.TypeIIPF_GetAll();
        public System.Collections.Generic.List<System.Tuple<Enums.EtatDOE, string>> Liste_Etat_DOE => Enums.EtatDOE_GetAll();
        #endregion

        // =====================================================================
        #region Initialisation asynchrone
        // =====================================================================

        protected override async System.Threading.Tasks.Task InitializeAsync()
        {
            // The base setup is awaited to completion before LoadEntityAsync starts, so the entity
            // is never loaded while base initialisation is still running.
            await base.InitializeAsync();

            await LoadEntityAsync();
        }
        #endregion


        // =====================================================================
        #region Chargement surchargé
        // =====================================================================

        protected override async System.Threading.Tasks.Task<BInterventionParatonnerreToEdit?> LoadEntityCoreAsync()
        {
            // ------------------------------------------------------------------
            // Modification → chargement depuis le serveur
            // ------------------------------------------------------------------
            if (ItemToEdit != null && ItemToEdit.ParatonnerreId.HasValue)
            {
                // Both keys come from the instance handed to the constructor; the server is asked
                // only when ParatonnerreId is set.
                var result = await _service.InterventionParatonnerre_GetForEditAsync(ItemToEdit.InterventionId, ItemToEdit.ParatonnerreId.Value);
                // Any failure yields null: no response, HandleApiResult returning false, or a
                // response without Data; the null check comes first, so HandleApiResult never sees
                // a null result. Example: a successful call whose Data is null still returns null
                // rather than the passed instance.
                if (result != null && HandleApiResult(result) && result.Data != null)
                    return result.Data;
                return null;
            }
            // Without a ParatonnerreId the instance given to the constructor is kept unchanged,
            // and when there is none a fresh empty BInterventionParatonnerreToEdit is created, so
            // this path never returns null.
            return ItemToEdit ?? new BInterventionParatonnerreToEdit();
        }
        #endregion

        // =====================================================================
        #region Sauvegarde surchargée
        // =====================================================================

        protected override async System.Threading.Tasks.Task<object?> SaveCoreAsync()
        {
            // Stays null unless a save fully succeeds.
            int? resultId = null;

            if (ItemToEdit != null)
            {
                // Nothing is sent while ItemToEdit is null, and then the method returns null.
                var result = await _service.InterventionParatonnerre_EditAsync(ItemToEdit);

                // The id is kept only when the response exists, HandleApiResult accepts it and
                // Data has a value; the int? is boxed into object, so a failed save returns a null
                // object.
                if (result != null && HandleApiResult(result))
                    if (result.Data.HasValue) resultId = result.Data;
            }
            return resultId;
        }
        #endregion

        /// <summary>
        /// RelayCommand generates IEPFCheckConformeCommand and its two siblings, each passing one
        /// fixed EtatChoix to IEPF_Check.
        /// </summary>
        [RelayCommand]
        private void IEPFCheckConforme() => IEPF_Check(Enums.EtatChoix.Conforme);

        [RelayCommand]
        private void IEPFCheckNonConforme() => IEPF_Check(Enums.EtatChoix.NonConforme);

        [RelayCommand]
        private void IEPFChecksSansObjet() => IEPF_Check(Enums.EtatChoix.SansObjet);

        /// <summary>
        /// Sets nine top-level IEPF fields, and all 28 listed fields of each descent in
        /// InterventionParatonnerreDescentes, to the same value, overwriting any earlier per-field
        /// choice. Example: IEPFCheckNonConforme with two descents writes 9 + 2 × 28 = 65 fields to
        /// NonConforme.
        /// </summary>
        private void IEPF_Check(Enums.EtatChoix etatChoix)
        {
            if (ItemToEdit != null)
            {
                ItemToEdit.IEPF_Tige_Etat_Phys = etatChoix;
                ItemToEdit.IEPF_Tige_Corrosion = etatChoix;
                ItemToEdit.IEPF_Mat_Etat_Physique = etatChoix;
                ItemToEdit.IEPF_Mat_Corrosion = etatChoix;
                ItemToEdit.IEPF_Fixation_Etat_Physique = etatChoix;
                ItemToEdit.IEPF_Fixation_Etat_Ancrage = etatChoix;
                ItemToEdit.IEPF_Fixation_Corrosion = etatChoix;
                ItemToEdit.IEPF_Environnement_Modif_Struct = etatChoix;
                ItemToEdit.IEPF_Ionisation_Fonctionnement = etatChoix;

                // A null descent collection is skipped and an empty one adds nothing, so in both
                // cases only the nine top-level fields change.
                if (ItemToEdit.InterventionParatonnerreDescentes != null)
                    foreach (var descente in ItemToEdit.InterventionParatonnerreDescentes)
                    {
                        descente.Conducteur_Etat_Physique = etatChoix;
                        descente.Conducteur_Corrosion = etatChoix;
                        descente.Conducteur_Dilatation = etatChoix;
                        descente.Attaches_Nombre = etatChoix;
                        descente.Attaches_Etat_Physique = etatChoix;
                        descente.Attaches_Corrosion = etatChoix;
                        descente.Attaches_Mat_Nombre = etatChoix;
                        descente.Attaches_Mat_Etat_Physique = etatChoix;
                        descente.Attaches_Mat_Corrosion = etatChoix;
                        descente.Raccordement_Etat_Physique = etatChoix;
                        descente.Raccordement_Corrosion = etatChoix;
                        descente.Fourreau_Etat_Physique = etatChoix;
                        descente.Fourreau_Corrosion = etatChoix;
                        descente.Borne_Coupure_Etat_Physique = etatChoix;
                        descente.Compteur_Foudre = etatChoix;
                        descente.Emprise_Etat_Physique = etatChoix;
                        descente.Organe_Deconnexion_Etat_Raccord = etatChoix;
                        descente.Resistance_Barrette_Ouverte = etatChoix;
                        descente.Resistance_Barrette_Fermee = etatChoix;
                        descente.Distance_Separation_Respectee = etatChoix;
                        descente.Equipo_Existantes_Etat_Physique = etatChoix;
                        descente.Equipo_Existantes_Corrosion = etatChoix;
                        descente.Nouveau_Equip_Distance_Resp = etatChoix;
                        descente.Nouveau_Equip_Lep = etatChoix;
                        descente.Equip_Depose_Lep = etatChoix;
                        descente.Equip_Depose_Continuit_SPF = etatChoix;
                        descente.Equipotentialite_Mesure = etatChoix;
                        descente.Tension_Pas_Securite_Etat_Sol = etatChoix;
                    }
            }
        }


        /// <summary>
        /// Same command pattern as the IEPF group, but for the IIPF block, which has no per-descent
        /// fields.
        /// </summary>
        [RelayCommand]
        private void IIPFCheckConforme() => IIPF_Check(Enums.EtatChoix.Conforme);

        [RelayCommand]
        private void IIPFCheckNonConforme() => IIPF_Check(Enums.EtatChoix.NonConforme);

        [RelayCommand]
        private void IIPFChecksSansObjet() => IIPF_Check(Enums.EtatChoix.SansObjet);


        /// <summary>
        /// Writes 17 fields in all: six each for the Par_1 and Par_2 groups and five for the
        /// Par_Faible group, which has no Organe field. Does nothing while ItemToEdit is null.
        /// </summary>
        private void IIPF_Check(Enums.EtatChoix etatChoix)
        {
            if (ItemToEdit != null)
            {
                ItemToEdit.IIPF_Par_1_Type = etatChoix;
                ItemToEdit.IIPF_Par_1_Voyant = etatChoix;
                ItemToEdit.IIPF_Par_1_Organe = etatChoix;
                ItemToEdit.IIPF_Par_1_Regles_Cablage = etatChoix;
                ItemToEdit.IIPF_Par_1_Etat_Raccordement = etatChoix;
                ItemToEdit.IIPF_Par_1_Environnement_Modif = etatChoix;

                ItemToEdit.IIPF_Par_2_Type = etatChoix;
                ItemToEdit.IIPF_Par_2_Voyant = etatChoix;
                ItemToEdit.IIPF_Par_2_Organe = etatChoix;
                ItemToEdit.IIPF_Par_2_Regles_Cablage = etatChoix;
                ItemToEdit.IIPF_Par_2_Etat_Raccordement = etatChoix;
                ItemToEdit.IIPF_Par_2_Environnement_Modif = etatChoix;

                ItemToEdit.IIPF_Par_Faible_Type_Calibre = etatChoix;
                ItemToEdit.IIPF_Par_Faible_Voyant = etatChoix;
                ItemToEdit.IIPF_Par_Faible_Regles_Cablage = etatChoix;
                ItemToEdit.IIPF_Par_Faible_Etat_Raccord = etatChoix;
                ItemToEdit.IIPF_Par_Faible_Environnement_Modif = etatChoix;
            }
        }
    }
}
