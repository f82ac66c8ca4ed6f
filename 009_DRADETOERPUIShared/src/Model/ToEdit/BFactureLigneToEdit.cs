using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Tools;
using CommunityToolkit.Mvvm.ComponentModel;



using System.Diagnostics.CodeAnalysis;





namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BFactureLigneToEdit : ObservableObject
{
    // ===============================================
    // LIAISON API
    // ===============================================
    public int? Id { get; set; }
    public int? FactureId { get; set; }
    public int? ArticleId { get; set; }

    // ===============================================
    // CHAMPS SIMPLES
    // ===============================================
    [ObservableProperty] private string? code;
    [ObservableProperty] private string? descom;
    [ObservableProperty] private string? descomClear;

    // Article sélectionné
    [ObservableProperty] private ArticleToList? selectedArticle;

    [ObservableProperty] private int numeroLigne;

    [ObservableProperty] private decimal? quantite;
    [ObservableProperty] private decimal? tauxRemise;
    [ObservableProperty] private decimal? remiseMontant;
    [ObservableProperty] private string unite = string.Empty;

    /// <summary>
    /// Le montant unitaire hors taxe de la ligne.
    /// Source unique : quand cette valeur change, on recalcule le montant total de la ligne hors taxe.
    /// </summary>
    [ObservableProperty]
    private decimal? prixUnitaireHT;

    // Helper
    public bool HasRemise
    {
        get 
        {
            // A null or zero amount means no discount. A negative amount also returns false.
            if (RemiseMontant is not null)
                return RemiseMontant.Value > decimal.Zero;
            return false;
        }
    }

    /// <summary>
    /// Indique si la ligne est une ligne de commentaire (sans sous-total, sans quantité et sans montant unitaire).
    /// </summary>
    public bool IsComment
    {
        get
        {
            if (HasSubTotal == false)
            {
                // Quantity and unit price count as empty when they are null or 0. A line with a
                // subtotal is never a comment.
                if ((Quantite == 0 || Quantite == null) && (PrixUnitaireHT == 0 || PrixUnitaireHT == null))
                {
                    return true;
                }
            }
            return false;
            
        }
    }

    [ObservableProperty]
    private decimal montantHT;
    
    // ===============================================
    // TVA
    // ===============================================
    [ObservableProperty]
    private int? vatRateId;

    // Taux de TVA en pourcentage (ex: 20 pour 20%)
    /// <summary>
    /// Taux de TVA appliqué à cette ligne (en pourcentage).
    /// Changer ce taux recalcule le total HT / TVA / TTC de la ligne.
    /// </summary>
    [ObservableProperty]
    private decimal? tauxTva = 20.0m; // ex: 20

    [ObservableProperty]
    private VatToList? selectedVatRate;

    [ObservableProperty] private decimal montantTVA;
    [ObservableProperty] private decimal montantTTC;

    // ===============================================
    // AVANCEMENT (0..100)
    // ===============================================
    /// <summary>
    /// Pourcentage d'avancement (0 à 100). Utilisé dans le calcul
    /// des montants de la ligne.
    /// </summary>
    [ObservableProperty]
    private decimal? avancementPrct = 100;

    // ===============================================
    // STRUCTURE DE LIGNE
    // ===============================================
    [ObservableProperty] private int lineIndex;
    [ObservableProperty] private int lineLevel;
    [ObservableProperty] private string? lineLevelText;
    [ObservableProperty] private bool isOptional;
    [ObservableProperty] private bool isOptionalSelected;
    [ObservableProperty] private bool hasSubTotal;
    [ObservableProperty] private bool isLineLevelTextOverridden;
    [ObservableProperty] private bool isTitle;
    [ObservableProperty] private int nbLineBreakBefore;
    [ObservableProperty] private int nbLineBreakAfter;

    // ===============================================
    // LIENS
    // ===============================================
    [ObservableProperty] private int? fB_ID_F_FACTURE_LIGNE;
    [ObservableProperty] private int? sourceDevisLigneId;

    // ===============================================
    // FLAGS UI
    // ===============================================
    private bool _isLoading = false;
    private bool _isUpdatingDiscount = false;
    /// <summary>
    /// While loading, property hooks skip recalculation, so the fields can be filled in any order.
    /// EndLoad must be called to clear the flag and compute the totals once.
    /// </summary>
    public void BeginLoad() => _isLoading = true;

    public void EndLoad()
    {
        _isLoading = false;
        RefreshLineCalculs();
    }

    /// <summary>
    /// Met à jour le montant de remise affiché à partir du pourcentage saisi.
    /// Cette méthode ne remet jamais le pourcentage à zéro automatiquement.
    /// </summary>
    private void UpdateRemiseMontantFromTauxIfPresent()
    {
        // A null or zero percentage means the discount was entered as an amount, so RemiseMontant
        // is kept and TauxRemise is never reset here.
        if (TauxRemise is not null && TauxRemise > 0m)
        {
            // The guard stops OnRemiseMontantChanged from clearing TauxRemise when the amount
            // changes from this recalculation.
            _isUpdatingDiscount = true;
            try
            {
                RemiseMontant = DocumentsCalculs.ComputeRemiseMontantFromPrct(PrixUnitaireHT, Quantite, TauxRemise);
            }
            finally
            {
                _isUpdatingDiscount = false;
            }
        }
    }

    /// <summary>
    /// Centralised line calculation: updates the discount amount and the HT / TVA / TTC totals.
    /// </summary>
    public void RefreshLineCalculs()
    {
        // The second argument is passed as null, and the discount is given only as an amount.
        var result = DocumentsCalculs.GetDocumentLineCalculs(
            PrixUnitaireHT,
            null,
            Quantite,
            RemiseMontant,
            TauxTva,
            AvancementPrct);

        // Mettre à jour la valeur numérique de la remise depuis le résultat.
        _isUpdatingDiscount = true;
        try
        {
            // Writing back the computed discount amount sets the guard first, so
            // OnRemiseMontantChanged does not treat it as a user entry and clear TauxRemise.
            RemiseMontant = result?.RemiseHTMontant;
        }
        finally
        {
            _isUpdatingDiscount = false;
        }

        // HasRemise is computed and not observable, so the change is raised by hand after
        // RemiseMontant is updated.
        OnPropertyChanged(nameof(HasRemise));
        // If the calculation returns null, the totals fall back to 0.
        MontantHT  = result?.TotalHT  ?? 0m;
        MontantTVA = result?.TotalTVA ?? 0m;
        MontantTTC = result?.TotalTTC ?? 0m;
    }

    // ===============================================
    // PARTIEL CHANGED HOOKS
    // ===============================================

    partial void OnSelectedArticleChanged(ArticleToList? value)
    {
        // A null selection leaves the current line values unchanged. The unit price is set to 0
        // when the article has no sale price.
        if (value is not null)
        {
            ArticleId      = value.Id;
            Code           = value.CodeArticle;
            Descom         = value.Descom;
            DescomClear    = value.DescomClear;
            Unite          = value.UnitId ?? "";
            // This assignment already runs OnPrixUnitaireHTChanged, which recalculates unless
            // loading. The call below also recalculates during a load.
            PrixUnitaireHT = value.SalePriceHt ?? 0m;
            RefreshLineCalculs();
        }
    }

    partial void OnQuantiteChanged(decimal? value)
    {
        if (_isLoading) return;
        // The amount is recomputed from the percentage before the totals, because a percentage
        // discount depends on quantity and unit price. An amount-only discount (TauxRemise null or
        // 0) is left as entered.
        UpdateRemiseMontantFromTauxIfPresent();
        RefreshLineCalculs();
    }

    /// <summary>Quand le pourcentage de remise change, recalcule le montant de remise affiché et recalcule les totaux.</summary>
    partial void OnTauxRemiseChanged(decimal? value)
    {
        // Returns early while loading, and when TauxRemise was cleared by OnRemiseMontantChanged,
        // so the amount just typed is not overwritten.
        if (_isLoading || _isUpdatingDiscount) return;
        _isUpdatingDiscount = true;
        try
        {
            RemiseMontant = DocumentsCalculs.ComputeRemiseMontantFromPrct(PrixUnitaireHT, Quantite, value);
        }
        finally
        {
            _isUpdatingDiscount = false;
        }
        RefreshLineCalculs();
    }

    partial void OnRemiseMontantChanged(decimal? value)
    {
        if (_isLoading || _isUpdatingDiscount) return;
        _isUpdatingDiscount = true;
        try
        {
            // A discount typed as an amount replaces the percentage. TauxRemise is set to null
            // under the guard, so OnTauxRemiseChanged returns early and does not recompute the
            // amount.
            TauxRemise = null;
        }
        finally
        {
            _isUpdatingDiscount = false;
        }
        RefreshLineCalculs();
    }

    partial void OnPrixUnitaireHTChanged(decimal? value)
    {
        if (_isLoading) return;
        UpdateRemiseMontantFromTauxIfPresent();
        RefreshLineCalculs();
    }

    partial void OnTauxTvaChanged(decimal? value)
    {
        if (_isLoading) return;
        RefreshLineCalculs();
    }

    partial void OnSelectedVatRateChanged(VatToList? value)
    {
        // A null selection keeps the current rate. Setting TauxTva runs its own hook, and the call
        // below also covers loading.
        if (value is not null)
        {
            VatRateId = value.Id;
            TauxTva   = value.Rate;
            RefreshLineCalculs();
        }
    }

    partial void OnAvancementPrctChanged(decimal? value)
    {
        if (_isLoading) return;
        RefreshLineCalculs();
    }
}
