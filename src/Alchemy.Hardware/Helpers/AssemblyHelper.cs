using System.Reflection;

namespace Alchemy.Helpers
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// The version part of the assembly's full name, such as "Version=1.0.0.0"; Silverlight
        /// does not let code call Assembly.GetName.
        /// </summary>
        public static string GetAssemblyVersion(Assembly assembly)
        {
            foreach (string part in assembly.FullName.Split(','))
            {
                if (part.Trim().StartsWith("Version="))
                    return part.Trim();
            }
            return "";
        }
    }
}
