using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Alchemy.Helpers
{
    public static class ResourceHelper
    {
        /// <summary>
        /// The string properties of a strongly-typed resource class, name to value, in the order
        /// the class declares them.
        /// </summary>
        public static Dictionary<string, string> GetRecourceStrings(object resources)
        {
            Dictionary<string, string> strings = new Dictionary<string, string>();
            foreach (PropertyInfo property in resources.GetType().GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                if (property.PropertyType == typeof(string))
                    strings.Add(property.Name, (string)property.GetValue(null, null));
            }
            return strings;
        }

        /// <summary>
        /// The neutral culture that a specific culture belongs to, such as ko for ko-KR; a neutral
        /// or the invariant culture is returned as it is.
        /// </summary>
        public static CultureInfo GetNeutralCulture(CultureInfo culture)
        {
            while (!culture.IsNeutralCulture && culture.Parent.Name != "")
                culture = culture.Parent;
            return culture;
        }
    }
}
