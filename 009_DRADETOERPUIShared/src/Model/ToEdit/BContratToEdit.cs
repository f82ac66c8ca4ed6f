/*
 * Editable contract terms exposed as observable properties for binding. Every field is nullable,
 * so an unset value stays distinct from zero, false or a default date.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Fenvanex.Framework.Net.UI.Core.Model;
namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BContratToEdit : BObjectWithId
{
    [ObservableProperty]
    int? siteId;
    [ObservableProperty]
    int? typeContratId;
    [ObservableProperty]
    DateOnly? dateSignature;
    [ObservableProperty]
    DateOnly? dateDebut;
    [ObservableProperty]
    DateOnly? dateFin;
    /// <summary>
    /// Duration and end date are separate fields; nothing here computes one from the other.
    /// </summary>
    [ObservableProperty]
    int? dureeMois;
    [ObservableProperty]
    bool? garantieTotale;
    [ObservableProperty]
    int? frequenceMois;
    [ObservableProperty]
    bool? isActive;
    [ObservableProperty]
    bool? nonRenouvele;
}
