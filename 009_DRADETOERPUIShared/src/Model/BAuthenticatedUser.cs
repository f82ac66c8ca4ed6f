using System.Text;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Shared.Model;

/// <summary>
/// Instance métier, hérite de l'instance contrats du Framework
/// </summary>
public class BAuthenticatedUser : AuthenticatedUserBase
{
    /// <summary>
    /// Full name
    /// </summary>
    public string FullName => FirstName + " " + LastName.ToUpper();
    /// <summary>
    /// Bit mask of granted rights, checked in HasPermission; zero grants nothing beyond
    /// AccessRights.Aucun.
    /// </summary>
    public long AccessRights { get; set; } =0;

    /// <summary>
    /// Intiales of the user used bot in ticket and request
    /// </summary>
    public string Initials
    {
        get
        {
            // Takes the first letter of every space- or hyphen-separated part of the first name,
            // then of the last name, upper-cased. Example: "Jean-Luc" "de la Tour" gives "JLDLT".
            // Empty or whitespace names contribute nothing, so the result may be empty.
            var initials = new StringBuilder();

            // Traiter le prénom
            if (!string.IsNullOrWhiteSpace(FirstName))
            {
                // Diviser sur les espaces et tirets
                var firstNameParts = FirstName.Split(new[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var part in firstNameParts)
                {
                    if (!string.IsNullOrEmpty(part))
                    {
                        initials.Append(char.ToUpper(part[0]));
                    }
                }
            }

            // Traiter le nom
            if (!string.IsNullOrWhiteSpace(LastName))
            {
                // Diviser sur les espaces et tirets
                var lastNameParts = LastName.Split(new[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var part in lastNameParts)
                {
                    if (!string.IsNullOrEmpty(part))
                    {
                        initials.Append(char.ToUpper(part[0]));
                    }
                }
            }

            return initials.ToString();
        }
    }

    /// <summary>
    /// Always empty.
    /// </summary>
    public string Summary => "";

    /// <summary>
    /// Returns true when any bit of requiredRight is set in AccessRights, so a value combining
    /// several flags passes if just one is held.
    /// </summary>
    public bool HasPermission(AccessRights requiredRight)
    {
        // Si aucun droit spécifique n'est requis, l'accès est autorisé.
        if (requiredRight == DRADETO.ERP.Shared.Enums.AccessRights.None)
        {
            // Aucun is always allowed, even when AccessRights is 0.
            return true;
        }

        // On vérifie si le bit correspondant au droit demandé est positionné
        // dans la valeur numérique de l'utilisateur.
        return (AccessRights & (long)requiredRight) != 0;
    }

    /// <summary>
    /// Both lists start empty rather than null, so callers can enumerate them without a check.
    /// </summary>
    public List<string> Roles { get; init; } = [];
    public List<AppCompanyToList> AvailableCompanies { get; set; } = [];

    public BAuthenticatedUser()
    {
        // constructeur par défaut requis pour la sérialisation
    }


}
