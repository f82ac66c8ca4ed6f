using CommunityToolkit.Mvvm.ComponentModel;
using DRADETO.ERP.Shared.Model;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    /// <summary>
    /// Une ligne du changement de statut groupé des devis : le devis, le nouveau statut choisi et sa date.
    /// </summary>
    public partial class BDevisChangementStatut : ObservableObject
    {
        public BDevisChangementStatut(DevisToList devis)
        {
            Devis = devis;
            Id = devis.Id;
            SiteId = devis.SiteId;
            NewStatutDate = DateTime.Today;
        }

        public DevisToList Devis { get; }
        public int? Id { get; }
        public int? SiteId { get; }
        /// <summary>Visites liées au devis (à supprimer si le devis est perdu ou annulé).</summary>
        public List<int>? InterventionIds { get; set; }

        /// <summary>Statuts proposés : tous sauf le statut actuel du devis.</summary>
        public List<KeyValuePair<StatutDevis, string>> AvailableStatuts =>
            StatutDevis_GetAll().Where(t => t.Item1 != Devis.Statut).Select(t => new KeyValuePair<StatutDevis, string>(t.Item1, t.Item2)).ToList();

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayAddIntervention), nameof(DisplayRemoveIntervention), nameof(IsChangeValid))]
        private StatutDevis? newStatut;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsChangeValid))]
        private DateTime? newStatutDate;

        [ObservableProperty]
        private bool addIntervention;

        [ObservableProperty]
        private bool removeIntervention;

        /// <summary>Un devis accepté peut donner lieu à une visite.</summary>
        public bool DisplayAddIntervention => NewStatut == StatutDevis.Accepte;

        /// <summary>Un devis perdu ou annulé peut retirer ses visites.</summary>
        public bool DisplayRemoveIntervention => (NewStatut == StatutDevis.Perdu || NewStatut == StatutDevis.Annule) && InterventionIds?.Count > 0;

        /// <summary>Sans nouveau statut la ligne est inchangée ; sinon il faut une date.</summary>
        public bool IsChangeValid => NewStatut is null || NewStatut == StatutDevis.Aucun || NewStatutDate is not null;
    }
}
