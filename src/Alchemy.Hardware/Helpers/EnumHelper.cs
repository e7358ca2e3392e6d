using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Alchemy.Helpers
{
    /// <summary>
    /// Silverlight has no Enum.GetValues, so the values are read from the enum's static fields.
    /// </summary>
    public static class EnumHelper
    {
        public static List<T> GetEnumValues<T>()
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static).Select(field => (T)field.GetValue(null)).ToList();
        }
    }
}
