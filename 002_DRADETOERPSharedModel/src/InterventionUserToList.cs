/*
 * Represents a user assigned to an intervention, with name helpers and a foreground colour chosen
 * to stay readable on the user's primary colour.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Model.DTO;
using System.Drawing;

namespace DRADETO.ERP.Shared.Model;

public class InterventionUserToList : ObjectWithId
{
    public int? InterventionId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }

    /// <summary>
    /// string.Join treats a null name as empty, so a user with only a first name gets that name
    /// plus a trailing space.
    /// </summary>
    public string FullName{ get { return string.Join(" ", FirstName, LastName);} }

    public string Initials
    {
        get
        {
            string ret = string.Empty;
            if (!string.IsNullOrEmpty(FirstName))
                ret += FirstName.Substring(0 ,1);
            if (!string.IsNullOrEmpty(LastName))
                ret += LastName.Substring(0, 1);
            return ret;
        }
    }
    public string PrimaryHexColor { get; set; }


    public string PrimaryWebColor { get { return PrimaryHexColor.ToWebColor(); } }
    public string HexColorForeground_Display { get { return GetForeground(PrimaryHexColor); } }
    public string WebColorForeground_Display { get { return HexColorForeground_Display.ToWebColor(); } }

    /// <summary>
    /// Weighs red, green and blue by 0.299, 0.587 and 0.114 and picks black above 186, white
    /// otherwise. For example, #FFFF00 scores about 225.9 and gets black, while #0000FF scores
    /// about 29.1 and gets white; a null or empty background gives white.
    /// </summary>
    private static string GetForeground(string background)
    {
        var ret = "#FFFFFF";
        if (!string.IsNullOrEmpty(background))
        {
            Color color = ColorTranslator.FromHtml(background);
            var IntensiteLum = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B; // http://fr.wikipedia.org/wiki/Luminance_%28colorim%C3%A9trie%29
            if (IntensiteLum > 186)
                ret = "#000000";
            else
                ret = "#FFFFFF";
        }
        return ret;
    }
    public bool? IsActive { get; set; }

    public bool? IsResponsable { get; set; }
    public bool? IsHighlited { get; set; }

    public InterventionUserToList()
    {

    }

    public InterventionUserToList(AppUserToList user, int? interventionId)
    {
        Id = user.Id;
        FirstName = user.FirstName;
        LastName = user.LastName;
        // A blank colour becomes null, so the foreground falls back to white.
        PrimaryHexColor = string.IsNullOrWhiteSpace(user.PrimaryHexColor)? null: user.PrimaryHexColor;
        IsActive = user.IsActive;
        InterventionId = interventionId;
    }
}
