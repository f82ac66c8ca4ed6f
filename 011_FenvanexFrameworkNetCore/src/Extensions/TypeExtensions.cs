/*
 * Reflection helpers that unwrap Nullable<T>, give a type's default value, and list a type's
 * public instance properties, optionally only those of one exact type.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Fenvanex.Framework.Net.Core.Extensions;

public static class TypeExtensions
{
    public static Type GetUnderlyingType(this Type source)
    {
        // Only Nullable<T> is unwrapped, so int? gives int while int or string come back
        // unchanged.
        if (source.IsGenericType && source.GetGenericTypeDefinition() == typeof(Nullable<>))
            return Nullable.GetUnderlyingType(source);
        return source;
    }

    public static object GetDefaultValue(this Type source)
    {
        // Nullable<T> is itself a value type, so it is caught here first and yields null.
        if (source.IsGenericType && source.GetGenericTypeDefinition() == typeof(Nullable<>))
            return null;
        if (source.IsValueType)
            return Activator.CreateInstance(source);
        return null;
    }

    internal static PropertyInfo[] GetPropertiesOfType<T>(this Type type)
    {
        var props = type
            .GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Where(o => o.PropertyType == typeof(T))
            .ToArray();
        return props ?? null;
    }

    internal static PropertyInfo[] GetStringProperties(this Type type)
    {
        var props = type
            .GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Where(o => o.PropertyType == typeof(string))
            .ToArray();
        return props ?? null;
    }

    internal static PropertyInfo[] GetAllProperties(this Type type)
    {
        var props = type
            .GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .ToArray();
        return props ?? null;
    }
}
