using System.ComponentModel;

namespace Fenvanex.Framework.Net.Core.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The [Description] of an enum value, else its name.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() is DescriptionAttribute attribute
                ? attribute.Description
                : value.ToString();
        }
    }
}
