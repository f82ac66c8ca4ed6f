/*
 * Client type list row whose equality rests only on Id, so two instances with different TypeNom
 * but the same Id compare equal.
 */
using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.Shared.Model;

public class ClientTypeToList : ObjectWithId
{
    public Boolean IsActive { get; set; } = true;
    public String? TypeNom { get; set; }
    public String? TypeImpression { get; set; }
    public override Boolean Equals(Object? obj)
    {
        if (obj is not ClientTypeToList temp)
        {
            return false;
        }
        return this.Id == temp.Id;
    }
    /// <summary>
    /// Hashes the same Id that Equals compares, so hash sets and dictionaries agree with equality.
    /// </summary>
    public override Int32 GetHashCode()
    {
        return this.Id.GetHashCode();
    }
}
