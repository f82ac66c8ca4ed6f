using System;

namespace Fenvanex.Framework.Net.Core.Attributes;

/// <summary>
/// Excludes the associated property from object comparisons.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class CompareIgnoreAttribute : Attribute
{}
