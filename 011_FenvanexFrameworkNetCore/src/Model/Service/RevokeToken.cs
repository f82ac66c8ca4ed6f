/*
 * Empty class with default internal access and no members.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    class RevokeToken
    {
    }
}
