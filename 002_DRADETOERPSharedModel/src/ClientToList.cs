/*
 * List row for a client, carrying identity, contact, legal and accounting fields, a nested address
 * and client type, and a Pro_Particulier choice that is also exposed as two boolean views. The
 * last block adds summary figures: a main contact name, a site count and an activity state.
 * IsActive starts as true for new instances.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using static DRADETO.ERP.Shared.Enums;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.Shared.Model;

public class ClientToList : ObjectWithId
{
    public Boolean IsActive { get; set; } = true;
    public String? Nom { get; set; }
    public String? Email { get; set; }
    public AdresseToList? Adresse { get; set; }
    public Int32? Mode_Reglement_Id { get; set; }
    public String? Code_Client { get; set; }
    public String? Telephone { get; set; }
    public String? Mobile { get; set; }
    public String? Fax { get; set; }
    public String? Code_Compta { get; set; }
    public String? Forme_Juridique { get; set; }
    public ClientTypeToList? Client_Type { get; set; }
    public ProParticulier? Pro_Particulier { get; set; }
    /// <summary>
    /// The getter compares with Professionnel, so a null Pro_Particulier gives false. Setting true
    /// forces Professionnel, setting false changes nothing, so clearing the choice needs
    /// Pro_Particulier set to null.
    /// </summary>
    public Boolean IsPro { get => Pro_Particulier == ProParticulier.Professionnel; set { if (value) Pro_Particulier = ProParticulier.Professionnel; } }
    /// <summary>
    /// Mirrors IsPro for Particulier. Because both read the one Pro_Particulier value, IsPro and
    /// IsParticulier are never both true.
    /// </summary>
    public Boolean IsParticulier { get => Pro_Particulier == ProParticulier.Particulier; set { if (value) Pro_Particulier = ProParticulier.Particulier; } }
    public String? Civilite { get; set; }
    public String? Prenom { get; set; }
    public String? Siret { get; set; }
    public String? Siren { get; set; }
    public String? VatNumber { get; set; }
    public String? NafCode { get; set; }
    public String? RCSLocation { get; set; }

    public String? Code_Service { get; set; }

    // ------------- Propriétés 445ERP ------
    public String? MainContactName { get; set; }
    public Int32? NbSites { get; set; }
    public ClientActiveState? ActiveState { get; set; }
}
