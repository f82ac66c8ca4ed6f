/*
 * Summarizes one devis for lists. It carries client and site details as flat fields, totals and
 * status, and the owner and seller each as an id plus display text.
 */
using static DRADETO.ERP.Shared.Enums;
namespace DRADETO.ERP.Shared.Model;

public class DevisToList
{
    public int Id { get; set; }

    public int CompanyId { get; set; }

    public Guid? EbpId { get; set; }

    public int? SiteId { get; set; }

    /// <summary>
    /// Starts as null with the nullable warning suppressed, so it stays null until a value is
    /// assigned.
    /// </summary>
    public string NumeroDevis { get; set; } = null!;


    public DateTime DateDevis { get; set; }

    public DateTime? DateValidite { get; set; }

    public int? ClientId { get; set; }
    public string ClientName { get; set; }
    public string ClientSiret { get; set; }
    public string ClientCodePostal { get; set; }
    public string ClientVille { get; set; }
    public string ClientCodePays { get; set; }

    public string SiteNom { get; set; }

    public decimal TotalHT { get; set; }

    public decimal TotalTTC { get; set; }

    public StatutDevis Statut { get; set; }

    public DateTime? StatutDate { get; set; }

    public string Objet { get; set; }

    public int? UserId { get; set; }
    public string UserDisplay { get; set; }

    public int? SellerUserId { get; set; }
    public string SellerUserDisplay { get; set; }

    /// <summary>
    /// Non-nullable, so an amount that is never set reads as 0.
    /// </summary>
    public decimal AvancementTotalAmount { get; set; }
    public decimal FactureTotalAmount { get; set; }

    public string NotePrivee { get; set; }
    /// <summary>
    /// A note that holds only whitespace counts as absent.
    /// </summary>
    public bool HasNotePrivee { get { return !string.IsNullOrWhiteSpace(NotePrivee); } }
       
    public int? FB_ID_F_DEVIS { get; set; }

    public int? FactureId { get; set; }

}
