/*
 * Carries one address row for list views: active flag, label, street text, postal code, town,
 * country code and optional coordinates, with the identifier inherited from ObjectWithId.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using System;

namespace DRADETO.ERP.Shared.Model;

public class AdresseToList : ObjectWithId
{
    public Boolean IsActive { get; set; }
    public String? Titre { get; set; }
    public String? Adresse_Txt { get; set; }
    public String? Code_Postal { get; set; }
    public String? Ville { get; set; }
    public String? CodePays { get; set; }
    /// <summary>
    /// Latitude and Longitude are nullable separately, so a row may carry neither, one or both.
    /// </summary>
    public Double? Latitude { get; set; }
    public Double? Longitude { get; set; }
}
