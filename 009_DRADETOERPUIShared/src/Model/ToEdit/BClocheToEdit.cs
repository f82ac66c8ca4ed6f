using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

/// <summary>
/// Classe représentant une cloche utilisée dans le processus d'édition
/// </summary>
public partial class BClocheToEdit : BObjectWithId
{
    /// <summary>
    /// Indique si la cloche est active
    /// </summary>
    [ObservableProperty] private bool isActive;

    /// <summary>
    /// Identifiant du site associé
    /// </summary>
    [ObservableProperty] private int? site_Id;

    /// <summary>
    /// Ordre
    /// </summary>
    [ObservableProperty] private int ordre;

    /// <summary>
    /// Numéro de la cloche
    /// </summary>
    [ObservableProperty] private string? numero;

    /// <summary>
    /// Diamètre de la cloche
    /// </summary>
    [ObservableProperty] private decimal? diametre;

    /// <summary>
    /// Second diamètre
    /// </summary>
    [ObservableProperty] private decimal? diametre_2;

    /// <summary>
    /// Taille de frappe
    /// </summary>
    [ObservableProperty] private decimal? battant_Taille_Frappe;

    /// <summary>
    /// Texte explicatif du battant
    /// </summary>
    [ObservableProperty] private string? battant_Txt;

    /// <summary>
    /// Largeur de la chape
    /// </summary>
    [ObservableProperty] private decimal? chape_Largeur;

    /// <summary>
    /// Diamètre de la chape
    /// </summary>
    [ObservableProperty] private decimal? chape_Diametre;

    /// <summary>
    /// Texte explicatif de la chape
    /// </summary>
    [ObservableProperty] private string? chape_Txt;

    /// <summary>
    /// Matériau du joug
    /// </summary>
    [ObservableProperty] private Enums.Joug_Materiau? joug_Materiaux;

    /// <summary>
    /// Type de joug
    /// </summary>
    [ObservableProperty] private Enums.Joug_Type? joug_Type;

    /// <summary>
    /// Texte explicatif du joug
    /// </summary>
    [ObservableProperty] private string? joug_Txt;

    /// <summary>
    /// Indique si la cloche a une volée
    /// </summary>
    [ObservableProperty] private bool volee;

    /// <summary>
    /// Texte explicatif de la volée
    /// </summary>
    [ObservableProperty] private string? volee_Txt;

    /// <summary>
    /// Indique si la cloche a un tintement
    /// </summary>
    [ObservableProperty] private bool tintement;

    /// <summary>
    /// Texte explicatif du tintement
    /// </summary>
    [ObservableProperty] private string? tintement_Txt;

    /// <summary>
    /// Poids de la cloche
    /// </summary>
    [ObservableProperty] private decimal? poids;

    /// <summary>
    /// MSB
    /// </summary>
    [ObservableProperty] private bool? mSB;

    /// <summary>
    /// Indique si la cloche est fêlée
    /// </summary>
    [ObservableProperty] private bool? felee;

    /// <summary>
    /// Date de la cloche
    /// </summary>
    [ObservableProperty] private DateOnly? date_Cloche;

    /// <summary>
    /// Fondeur de la cloche
    /// </summary>
    [ObservableProperty] private string? fondeur;

    /// <summary>
    /// Épaisseur des bords à neuf
    /// </summary>
    [ObservableProperty] private decimal? epaisseur_Bords_Neuf;

    /// <summary>
    /// Épaisseur des bords usés
    /// </summary>
    [ObservableProperty] private decimal? epaisseur_Bords_Use;

    /// <summary>
    /// Dimension A
    /// </summary>
    [ObservableProperty] private decimal? cote_A;

    /// <summary>
    /// Dimension B
    /// </summary>
    [ObservableProperty] private decimal? cote_B;

    /// <summary>
    /// Dimension B 2
    /// </summary>
    [ObservableProperty] private decimal? cote_B_2;

    /// <summary>
    /// Dimension C
    /// </summary>
    [ObservableProperty] private decimal? cote_C;

    /// <summary>
    /// Dimension D
    /// </summary>
    [ObservableProperty] private decimal? cote_D;

    /// <summary>
    /// Dimension E
    /// </summary>
    [ObservableProperty] private decimal? cote_E;

    /// <summary>
    /// Dimension F
    /// </summary>
    [ObservableProperty] private decimal? cote_F;

    /// <summary>
    /// Dimension G
    /// </summary>
    [ObservableProperty] private decimal? cote_G;

    /// <summary>
    /// Dimension H
    /// </summary>
    [ObservableProperty] private decimal? cote_H;

    /// <summary>
    /// Dimension I
    /// </summary>
    [ObservableProperty] private decimal? cote_I;

    /// <summary>
    /// Dimension J
    /// </summary>
    [ObservableProperty] private decimal? cote_J;

    /// <summary>
    /// Dimension K
    /// </summary>
    [ObservableProperty] private decimal? cote_K;

    /// <summary>
    /// Dimension L
    /// </summary>
    [ObservableProperty] private decimal? cote_L;

    /// <summary>
    /// Dimension M
    /// </summary>
    [ObservableProperty] private decimal? cote_M;

    /// <summary>
    /// Dimension N
    /// </summary>
    [ObservableProperty] private decimal? cote_N;

    /// <summary>
    /// Dimension O
    /// </summary>
    [ObservableProperty] private decimal? cote_O;

    /// <summary>
    /// Dimension P
    /// </summary>
    [ObservableProperty] private decimal? cote_P;

    /// <summary>
    /// Dimension Q
    /// </summary>
    [ObservableProperty] private decimal? cote_Q;

    /// <summary>
    /// Dimension R
    /// </summary>
    [ObservableProperty] private decimal? cote_R;

    /// <summary>
    /// Dimension S
    /// </summary>
    [ObservableProperty] private decimal? cote_S;

    /// <summary>
    /// Dimension T
    /// </summary>
    [ObservableProperty] private decimal? cote_T;

    /// <summary>
    /// Dimension U
    /// </summary>
    [ObservableProperty] private decimal? cote_U;

    /// <summary>
    /// Dimension V
    /// </summary>
    [ObservableProperty] private decimal? cote_V;

    /// <summary>
    /// Dimension W
    /// </summary>
    [ObservableProperty] private decimal? cote_W;

    /// <summary>
    /// Dimension X
    /// </summary>
    [ObservableProperty] private decimal? cote_X;

    /// <summary>
    /// Dimension Y
    /// </summary>
    [ObservableProperty] private decimal? cote_Y;

    /// <summary>
    /// Dimension Z
    /// </summary>
    [ObservableProperty] private decimal? cote_Z;

    /// <summary>
    /// Dimension Voie
    /// </summary>
    [ObservableProperty] private decimal? cote_Voie;

    /// <summary>
    /// Observations
    /// </summary>
    [ObservableProperty] private string? observations;

    /// <summary>
    /// Année de la volée
    /// </summary>
    [ObservableProperty] private int? volee_Annee;

    /// <summary>
    /// Type d'alimentation de la volée
    /// </summary>
    [ObservableProperty] private Enums.Volee_Alimentation? volee_Alimentation;

    /// <summary>
    /// Type de volée
    /// </summary>
    [ObservableProperty] private Enums.Volee_Type? volee_Type;

    /// <summary>
    /// Indicateur HM de la volée
    /// </summary>
    [ObservableProperty] private bool volee_HM;

    /// <summary>
    /// Moteur de la volée
    /// </summary>
    [ObservableProperty] private bool volee_Moteur;

    /// <summary>
    /// Coffret de la volée
    /// </summary>
    [ObservableProperty] private bool volee_Coffret;

    /// <summary>
    /// Année du tintement
    /// </summary>
    [ObservableProperty] private int? tintement_Annee;

    /// <summary>
    /// Type d'alimentation du tintement
    /// </summary>
    [ObservableProperty] private Enums.Tintement_Alimentation? tintement_Alimentation;

    /// <summary>
    /// Type de tintement
    /// </summary>
    [ObservableProperty] private Enums.Tintement_Type? tintement_Type;

    /// <summary>
    /// Indicateur HM du tintement
    /// </summary>
    [ObservableProperty] private bool tintement_HM;

    /// <summary>
    /// Moteur du tintement
    /// </summary>
    [ObservableProperty] private bool tintement_Moteur;

    /// <summary>
    /// Coffret du tintement
    /// </summary>
    [ObservableProperty] private bool tintement_Coffret;

    /// <summary>
    /// Année de fabrication
    /// </summary>
    [ObservableProperty] private int? annee_Fabrication;

    /// <summary>
    /// Note
    /// </summary>
    [ObservableProperty] private string? note;

    /// <summary>
    /// Dernier état du battant
    /// </summary>
    [ObservableProperty] private Enums.Etat_Battant? dernier_Etat_Battant;

    /// <summary>
    /// Dernier état de la chape
    /// </summary>
    [ObservableProperty] private Enums.Etat_Chape? dernier_Etat_Chape;

    /// <summary>
    /// Dernier état du joug
    /// </summary>
    [ObservableProperty] private Enums.Etat_Joug? dernier_Etat_Joug;

    /// <summary>
    /// Indique si la cloche est percée
    /// </summary>
    [ObservableProperty] private bool percee;

    /// <summary>
    /// Indique si la cloche a un quart de tour
    /// </summary>
    [ObservableProperty] private bool quart_Tour;

    /// <summary>
    /// Indicateur MSB du joug
    /// </summary>
    [ObservableProperty] private bool joug_MSB;

    /// <summary>
    /// Indique si le joug a une roue
    /// </summary>
    [ObservableProperty] private bool joug_Roue;

    /// <summary>
    /// Diamètre de la roue du joug
    /// </summary>
    [ObservableProperty] private decimal? joug_Roue_Diametre;

    /// <summary>
    /// Fixe
    /// </summary>
    [ObservableProperty] private bool fixe;

    /// <summary>
    /// Année du battant
    /// </summary>
    [ObservableProperty] private int? battant_Annee;

    /// <summary>
    /// Année de la chape
    /// </summary>
    [ObservableProperty] private int? chape_Annee;

    /// <summary>
    /// Année du joug
    /// </summary>
    [ObservableProperty] private int? joug_Annee;
}
