/*
 * Holds one contact row for list display, linked to an address by id and typed by a nested contact
 * type, and builds two display strings from its fields on every read. Neither string is cached, so
 * a changed field shows on the next get, though the class raises no change notification.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
namespace DRADETO.ERP.Shared.Model;

public class ContactToList : ObjectWithId
{

    public int? Adresse_Id { get; set; }
    public string Nom { get; set; }
    public string Prenom { get; set; }
    public ContactTypeToList ContactType { get; set; }
    public string Fonction { get; set; }
    public string Telephone { get; set; }
    public string Mobile { get; set; }
    public string Email { get; set; }
    public string Commentaire { get; set; }
    public string Civilite { get; set; }
    public bool IsMaire { get; set; }
    public bool IsAncienMaire { get; set; }
    public bool IsActive { get; set; } = true;

    /// <summary>
    /// Joins civility, last name and first name with single spaces, skipping null or empty parts,
    /// then appends at most one role tag in priority order: mayor, then former mayor, then the
    /// free-text function in parentheses. Example: Civilite "M.", empty Nom, Prenom "P", IsMaire
    /// set and a Fonction given yields "M. P (Maire)"; the function is dropped because the mayor
    /// flag wins. All parts empty yields "".
    /// </summary>
    public string ContactToDisplay
    {
        get
        {
            string result = "";
            if (!string.IsNullOrEmpty(Civilite))
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += " ";
                }
                result += Civilite;
            }
            if (!string.IsNullOrEmpty(Nom))
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += " ";
                }
                result += Nom;
            }
            if (!string.IsNullOrEmpty(Prenom))
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += " ";
                }
                result += Prenom;
            }
            if (IsMaire )
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += " ";
                }
                result += "(Maire)";
            }
            else  if (IsAncienMaire)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += " ";
                }
                result += "(Ancien Maire)";
            }
            else if (!string.IsNullOrEmpty(Fonction))
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += " ";
                }
                result += "(" + Fonction + ")";
            }
            return result;
        }
    }

    /// <summary>
    /// Telephone first, mobile on the next line; either one alone comes back without a line break,
    /// and both empty yields "".
    /// </summary>
    public string TelMobileToDisplay
    {
        get
        {
            string result = "";
            if (!string.IsNullOrEmpty(Telephone))
            {
                result += Telephone;
            }
            if (!string.IsNullOrEmpty(Mobile))
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += Environment.NewLine;
                }
                result += Mobile;
            }
            return result;
        }
    }


}
