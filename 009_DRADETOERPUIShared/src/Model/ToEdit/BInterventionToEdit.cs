/*
 * Holds the editable state of one intervention for UI binding, using CommunityToolkit.Mvvm's
 * source generator: each [ObservableProperty] field becomes a public property that raises change
 * notifications. Three computed properties (Intervention_Terminee, IsInfosClochesVisible,
 * HasSignatureData) are re-read from other fields rather than stored. [NotifyPropertyChangedFor]
 * on their source fields keeps bound views refreshed when those fields change. The
 * Intervention_Terminee setter also writes back to Date_Intervention and A_Finir, so its state
 * lives entirely in those two fields.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    /// <summary>
    /// Business object for editing an Intervention entity.
    /// </summary>
    public partial class BInterventionToEdit : BObjectWithId
    {
        [ObservableProperty]
        private bool isActive;
        [ObservableProperty]
        private SiteToList? site;
        /// <summary>
        /// Has no initializer, so it is null until assigned; because List&lt;int&gt; is not
        /// observable, only replacing the whole list raises a change notification, while Add or
        /// Remove does not.
        /// </summary>
        [ObservableProperty]
        private List<int> selectedUserIds;
        /// <summary>
        /// Backed by a hand-written property instead of a generated one; its setter below raises
        /// PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        private int? responsableUserId;
        [ObservableProperty]
        private DateOnly? date_Planifiee_Debut;
        [ObservableProperty]
        private DateOnly? date_Planifiee_Fin;
        /// <summary>
        /// Intervention_Terminee is derived from this date, so bound views are told to re-read it
        /// whenever the date changes.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Intervention_Terminee))]
        private DateOnly? date_Intervention;
        [ObservableProperty]
        private int? temps_Passe;
        [ObservableProperty]
        private decimal? kilometrage;
        /// <summary>
        /// CE_Cloche, Depannage_CE and Travaux are the only fields that feed IsInfosClochesVisible,
        /// so only these three carry the extra notification.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsInfosClochesVisible))]
        private bool cE_Cloche;
        [ObservableProperty]
        private bool cE_Paratonnerre;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsInfosClochesVisible))]
        private bool depannage_CE;
        [ObservableProperty]
        private bool cloches;
        [ObservableProperty]
        private bool horloge;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsInfosClochesVisible))]
        private bool travaux;
        [ObservableProperty]
        private bool paratonnerre;

        

        /// <summary>
        /// Each inspection item pairs a checkbox with a free-text field for remarks; here the text
        /// property is generated as Verif_Cloches_Text, plural, while the flag is Verif_Cloche.
        /// </summary>
        [ObservableProperty]
        private bool verif_Cloche;
        [ObservableProperty]
        private string verif_Cloches_Text;
        [ObservableProperty]
        private bool verif_Suspensions;
        [ObservableProperty]
        private string verif_Suspensions_Text;
        
        [ObservableProperty]
        private bool verif_Battant;
        [ObservableProperty]
        private string verif_Battant_Text;
        [ObservableProperty]
        private bool verif_Beffroi;
        [ObservableProperty]
        private string verif_Beffroi_Text;
        [ObservableProperty]
        private bool verif_Moteurs_Volee;
        [ObservableProperty]
        private string verif_Moteurs_Volee_Text;
        [ObservableProperty]
        private bool verif_Moteurs_Tintement;
        [ObservableProperty]
        private string verif_Moteurs_Tintement_Text;
        [ObservableProperty]
        private bool verif_Coffret_Beffroi;
        [ObservableProperty]
        private string verif_Coffret_Beffroi_Text;
        [ObservableProperty]
        private bool verif_Tableau;
        [ObservableProperty]
        private string verif_Tableau_Text;
        [ObservableProperty]
        private bool verif_Cadran;
        [ObservableProperty]
        private string verif_Cadran_Text;
        [ObservableProperty]
        private bool verif_Minuterie;
        [ObservableProperty]
        private string verif_Minuterie_Text;
        [ObservableProperty]
        private bool controle_Visuel;
        [ObservableProperty]
        private string controle_Visuel_Text;
        [ObservableProperty]
        private bool controle_Descente;
        [ObservableProperty]
        private string controle_Descente_Text;
        [ObservableProperty]
        private bool controle_Prises;
        [ObservableProperty]
        private string controle_Prises_Text;
        [ObservableProperty]
        private double? valeur_Ohmique;
        [ObservableProperty]
        private bool controle_Parafoudre;
        [ObservableProperty]
        private string controle_Parafoudre_Text;
        [ObservableProperty]
        private string autre;
        [ObservableProperty]
        private string observations;
        [ObservableProperty]
        private string a_Faire;


        [ObservableProperty]
        private bool verif_Essai_Cloche;
        [ObservableProperty]
        private string verif_Essai_Cloche_Text;
        [ObservableProperty]
        private bool verif_Horloge_Mecanique;
        [ObservableProperty]
        private string verif_Horloge_Mecanique_Text;
        [ObservableProperty]
        private bool verif_Acces;
        [ObservableProperty]
        private string verif_Acces_Text;
        [ObservableProperty]
        private bool verif_Plancher_Trappes;
        [ObservableProperty]
        private string verif_Plancher_Trappes_Text;
        [ObservableProperty]
        private bool verif_Grillage;
        [ObservableProperty]
        private string verif_Grillage_Text;
        [ObservableProperty]
        private bool verif_Abats_Sons;
        [ObservableProperty]
        private string verif_Abats_Sons_Text;
        [ObservableProperty]
        private bool verif_Presence_Antenne;
        [ObservableProperty]
        private string verif_Presence_Antenne_Text;
        [ObservableProperty]
        private string verif_Elec_Fournitures;

        /// <summary>
        /// Gets or sets the ResponsableUserId.
        /// </summary>
        public int? ResponsableUserId
        {
            get { return responsableUserId; }
            set
            {
                responsableUserId = value;
                OnPropertyChanged();
            }
        }

        


        [ObservableProperty]
        private bool intervention_Facturee;
        /// <summary>
        /// Together with Date_Intervention this decides Intervention_Terminee, so it also notifies
        /// that property.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Intervention_Terminee))]
        private bool a_Finir;
        [ObservableProperty]
        private bool is_Deplacement;

        [ObservableProperty]
        private TimeOnly? heure_Debut;
        [ObservableProperty]
        private TimeOnly? heure_Fin;

        [ObservableProperty]
        private int? devisId;
        [ObservableProperty]
        private string? numDevis;
        [ObservableProperty]
        private short? etatDevis;
        [ObservableProperty]
        private int? factureId;
        [ObservableProperty]
        private string? numFacture;
        [ObservableProperty]
        private short? etatFacture;
        [ObservableProperty]
        private bool facture_Attente;

        [ObservableProperty]
        private DateOnly? date_Appel;
        [ObservableProperty]
        private TimeOnly? heure_Appel;
        /// <summary>
        /// A new signature array refreshes HasSignatureData for bound views.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HasSignatureData))]
        private byte[]? signatureData;
        [ObservableProperty]
        private DateTime? signatureDate;

        /// <summary>
        /// An empty array counts as no signature, the same as null.
        /// </summary>
        public bool HasSignatureData => SignatureData != null && SignatureData.Length > 0;

        /// <summary>
        /// Gets or sets the Intervention_Terminee.
        /// </summary>
        public bool Intervention_Terminee
        {
            // True only when a date is set and A_Finir is false; for example, a date set with
            // A_Finir true gives false.
            get { return Date_Intervention != null && A_Finir == false ? true : false; }
            set
            {

                // Marking the intervention done fills in today's local date if none was set and
                // clears A_Finir; both assignments go through generated setters that already
                // notify Intervention_Terminee.
                if (value)
                {
                    if (Date_Intervention == null)
                        Date_Intervention = DateOnly.FromDateTime(DateTime.Now);
                    if (A_Finir == true)
                        A_Finir = false;
                }
                else
                {

                    // Unmarking keeps the date and instead sets A_Finir; when no date exists the
                    // getter already returns false, so nothing is changed.
                    if (Date_Intervention != null && A_Finir == false)
                        A_Finir = true;
                }
                // These notifications are raised on every set, even when neither field changed.
                OnPropertyChanged(nameof(Date_Intervention));
                OnPropertyChanged(nameof(Intervention_Terminee));
            }
        }

        /// <summary>
        /// Return True if CE_Cloche = True or Depannage_CE = True or Travaux = True
        /// </summary>
        public bool IsInfosClochesVisible
        {
            // Read-only and never stored; it is recomputed on each read from the three flags.
            get { return (CE_Cloche || Depannage_CE || Travaux) ? true : false; }
        }

        [ObservableProperty]
        private int? appFileId;

        /// <summary>
        /// Holds one edit object per bell; as with any List&lt;T&gt;, only replacing the list
        /// notifies bindings, not changing its items.
        /// </summary>
        [ObservableProperty]
        private List<BInterventionClocheToEdit>? interventionCloches;
    }
} // end of namespace DRADETO.ERP.UI.Shared.Model.ToEdit
