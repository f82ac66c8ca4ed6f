using System;

namespace Fenvanex.Framework.Net.Core.Attributes;

///<summary>
///	Metadata for encrypted property of a model in database.
///</summary>
[AttributeUsage(AttributeTargets.Property)]
public class EncryptedAttribute : Attribute
{
}
