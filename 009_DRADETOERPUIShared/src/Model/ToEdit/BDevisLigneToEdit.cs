/*
 * An editable, observable quote line that recomputes its HT, TVA and TTC amounts through
 * DocumentsCalculs whenever its quantity, unit price, discount or VAT rate changes. The change
 * hooks generated for the observable properties all lead to RefreshLineCalculs. Two flags stop
 * cascades: _isLoading suppresses recalculation during bulk assignment between BeginLoad and
 * EndLoad, and _isUpdatingDiscount stops the percentage discount and the amount discount from
 * resetting each other. ToFactureLigne copies the line into an invoice line and links it back
 * through SourceDevisLigneId.
 */
using DRADETO.ERP.Shared.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using DRADETO.ERP.Shared.Tools;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

/// <summary>
/// Ligne <c>FB_DEVIS_LIGNE</c> — colonnes directes de la table + remises.
/// </summary>
public partial class BDevisLigneToEdit : ObservableObject
{
    [ObservableProperty]
    public partial int LineIndex { get; set; }

    [ObservableProperty]
    public partial int LineLevel { get; set; }

    [ObservableProperty]
    public partial string? LineLevelText { get; set; }

    [ObservableProperty]
    public partial string? Code { get; set; }

    [ObservableProperty]
    public partial string? Descom { get; set; }

    [ObservableProperty]
    public partial string? DescomClear { get; set; }

    [ObservableProperty]
    public partial decimal? Quantite { get; set; }

    [ObservableProperty]
    public partial string? Unite { get; set; } = "";

    [ObservableProperty]
    public partial decimal? PrixUnitaireHT { get; set; }

    /// <summary>Remise en pourcentage (0–100).</summary>
    [ObservableProperty]
    public partial decimal? TauxRemise { get; set; }

    /// <summary>Remise en montant HT (euros), appliquée sur tout le quantitatif de la ligne.</summary>
    [ObservableProperty]
    public partial decimal? RemiseMontant { get; set; }

    /// <summary>Montant HT après remise.</summary>
    [ObservableProperty]
    public partial decimal MontantHT { get; set; }

    /// <summary>Montant TVA après remise.</summary>
    [ObservableProperty]
    public partial decimal MontantTVA { get; set; }

    /// <summary>Montant TTC après remise.</summary>
    [ObservableProperty]
    public partial decimal MontantTTC { get; set; }

    [ObservableProperty]
    public partial int? VatRateId { get; set; }

    [ObservableProperty]
    public partial decimal? TauxTva { get; set; } = 20.0m;

    [ObservableProperty]
    public partial VatToList? SelectedVatRate { get; set; }

    [ObservableProperty]
    public partial bool IsOptional { get; set; }

    [ObservableProperty]
    public partial bool IsOptionalSelected { get; set; }

    [ObservableProperty]
    public partial bool IsIncludedInTotal { get; set; }

    [ObservableProperty]
    public partial bool IsIncludedInOption { get; set; }

    [ObservableProperty]
    public partial bool HasSubTotal { get; set; }

    [ObservableProperty]
    public partial bool IsTitle { get; set; }

    [ObservableProperty]
    public partial bool IsLineLevelTextOverridden { get; set; }

    [ObservableProperty]
    public partial int NbLineBreakBefore { get; set; }

    [ObservableProperty]
    public partial int NbLineBreakAfter { get; set; }

    [ObservableProperty]
    public partial bool ACommander { get; set; }

    [ObservableProperty]
    public partial int? FB_ID_F_DEVIS_LIGNE { get; set; }

    public int? Id { get; set; }

    public int? DevisId { get; set; }

    public int? ArticleId { get; set; }

    private ArticleToList? _selectedArticle;

    /// <summary>
    /// The setter ignores null on a non-title line, so clearing the picker keeps the current
    /// article. Only title lines accept null.
    /// </summary>
    public ArticleToList? SelectedArticle
    {
        get => _selectedArticle;
        set
        {
            if (IsTitle || value is not null)
            {
                SetProperty(ref _selectedArticle, value);
                OnSelectedArticleChanged(value);
            }
        }
    }

    /// <summary>
    /// On a title line, a new article only copies its code and descriptions and does not
    /// recalculate, while null clears ArticleId and Code and recalculates. On a regular line, null
    /// or the same Id as ArticleId is a no-op, so a price edited by hand survives reselecting the
    /// same article. Otherwise the unit falls back to "U", the price falls back to 0, and the line
    /// is recalculated.
    /// </summary>
    private void OnSelectedArticleChanged(ArticleToList? value)
    {
        if (IsTitle)
        {
            if (value is null)
            {
                ArticleId = null;
                Code = null;
                RefreshLineCalculs();
            }
            else if (value.Id != ArticleId)
            {
                ArticleId = value.Id;
                Code = value.CodeArticle;
                Descom = value.Descom;
                DescomClear = value.DescomClear;
            }
            return;
        }

        if (value is null || value.Id == ArticleId)
            return;

        ArticleId = value.Id;
        Code = value.CodeArticle;
        Descom = value.Descom;
        DescomClear = value.DescomClear;
        Unite = value.UnitId ?? "U";
        PrixUnitaireHT = value.SalePriceHt ?? 0m;
        RefreshLineCalculs();
    }

    /// <summary>
    /// This is derived rather than generated, so RefreshLineCalculs raises its change notification
    /// itself.
    /// </summary>
    public bool HasRemise => RemiseMontant.HasValue && RemiseMontant.Value > 0m;

    private bool _isLoading;
    private bool _isUpdatingDiscount;

    /// <summary>
    /// Pair this with EndLoad, which clears the flag and runs the one deferred recalculation. The
    /// VAT-rate and article hooks do not check this flag and still recalculate during a load.
    /// </summary>
    public void BeginLoad() => _isLoading = true;

    public void EndLoad()
    {
        _isLoading = false;
        RefreshLineCalculs();
    }

    private void UpdateInclusionFlags()
    {
        // An optional line counts toward the total only once it is selected. For example,
        // IsOptional true with IsOptionalSelected false gives false, and a non-optional line
        // always gives true.
        IsIncludedInTotal = !IsOptional || IsOptionalSelected;
    }

    /// <summary>
    /// Re-derives the amount from a positive percentage when the base values change. The flag stops
    /// OnRemiseMontantChanged from nulling TauxRemise while this happens.
    /// </summary>
    private void UpdateRemiseMontantFromTauxIfPresent()
    {
        if (TauxRemise.HasValue && TauxRemise.Value > 0m)
        {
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

    public void RefreshLineCalculs()
    {
        var calc = DocumentsCalculs.GetDocumentLineCalculs(
            PrixUnitaireHT,
            null,
            Quantite,
            RemiseMontant,
            TauxTva,
            null);

        // The discount amount returned by the calculation is written back under the flag, so this
        // assignment keeps TauxRemise. If calc is null, the discount becomes null and all three
        // totals become 0.
        _isUpdatingDiscount = true;
        try
        {
            RemiseMontant = calc?.RemiseHTMontant;
        }
        finally
        {
            _isUpdatingDiscount = false;
        }

        OnPropertyChanged(nameof(HasRemise));
        MontantHT = calc?.TotalHT ?? 0m;
        MontantTVA = calc?.TotalTVA ?? 0m;
        MontantTTC = calc?.TotalTTC ?? 0m;
    }

    public BFactureLigneToEdit ToFactureLigne()
    {
        // The copy sits between the invoice line's BeginLoad and EndLoad, so its values are
        // assigned together and then finalized once.
        var ligne = new BFactureLigneToEdit();
        ligne.BeginLoad();
        ligne.SelectedArticle = SelectedArticle;
        ligne.Quantite = Quantite;
        ligne.Unite = Unite;
        ligne.TauxRemise = TauxRemise;
        ligne.RemiseMontant = RemiseMontant;
        ligne.PrixUnitaireHT = PrixUnitaireHT;
        ligne.MontantHT = MontantHT;
        ligne.VatRateId = VatRateId;
        ligne.TauxTva = TauxTva;
        ligne.SelectedVatRate = SelectedVatRate;
        ligne.Descom = Descom;
        ligne.DescomClear = DescomClear;
        ligne.ArticleId = ArticleId;
        ligne.Code = Code;
        ligne.LineLevel = LineLevel;
        ligne.LineLevelText = LineLevelText;
        ligne.IsLineLevelTextOverridden = IsLineLevelTextOverridden;
        ligne.NbLineBreakBefore = NbLineBreakBefore;
        ligne.NbLineBreakAfter = NbLineBreakAfter;
        ligne.IsTitle = IsTitle;
        ligne.HasSubTotal = HasSubTotal;
        ligne.SourceDevisLigneId = Id;
        // Title lines carry no progress, and every other line starts at 100 percent.
        ligne.AvancementPrct = IsTitle ? null : 100m;
        ligne.EndLoad();
        return ligne;
    }

    /// <summary>
    /// The percentage discount is reapplied before the totals are refreshed, so the totals use the
    /// discount amount for the new quantity.
    /// </summary>
    partial void OnQuantiteChanged(decimal? value)
    {
        if (_isLoading) return;
        UpdateRemiseMontantFromTauxIfPresent();
        RefreshLineCalculs();
    }

    partial void OnPrixUnitaireHTChanged(decimal? value)
    {
        if (_isLoading) return;
        UpdateRemiseMontantFromTauxIfPresent();
        RefreshLineCalculs();
    }

    /// <summary>
    /// A typed percentage becomes the discount amount. The flag keeps OnRemiseMontantChanged from
    /// clearing the percentage that was just set, and it also ignores percentage changes made by
    /// the other discount hooks.
    /// </summary>
    partial void OnTauxRemiseChanged(decimal? value)
    {
        if (_isLoading || _isUpdatingDiscount) return;
        _isUpdatingDiscount = true;
        try
        {
            RemiseMontant = DocumentsCalculs.ComputeRemiseMontantFromPrct(
                PrixUnitaireHT,
                Quantite,
                value);
        }
        finally
        {
            _isUpdatingDiscount = false;
        }
        RefreshLineCalculs();
    }

    /// <summary>
    /// A discount amount typed directly drops the percentage. Later quantity or price changes then
    /// keep this fixed amount instead of re-deriving it.
    /// </summary>
    partial void OnRemiseMontantChanged(decimal? value)
    {
        if (_isLoading || _isUpdatingDiscount) return;
        _isUpdatingDiscount = true;
        try
        {
            TauxRemise = null;
        }
        finally
        {
            _isUpdatingDiscount = false;
        }
        RefreshLineCalculs();
    }

    partial void OnTauxTvaChanged(decimal? value)
    {
        if (_isLoading) return;
        RefreshLineCalculs();
    }

    /// <summary>
    /// A null selection is ignored, so the previous rate stays in place. Setting TauxTva also fires
    /// OnTauxTvaChanged, which recalculates outside a load.
    /// </summary>
    partial void OnSelectedVatRateChanged(VatToList? value)
    {
        if (value is not null)
        {
            VatRateId = value.Id;
            TauxTva = value.Rate;
            RefreshLineCalculs();
        }
    }

    /// <summary>
    /// Both optional flags go through the same update, so IsIncludedInTotal follows either change.
    /// </summary>
    partial void OnIsOptionalChanged(bool value) => UpdateInclusionFlags();

    partial void OnIsOptionalSelectedChanged(bool value) => UpdateInclusionFlags();
}
