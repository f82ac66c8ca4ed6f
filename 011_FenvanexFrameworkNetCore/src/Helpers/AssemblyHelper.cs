using System.Reflection;

namespace Fenvanex.Framework.Net.Core.Helpers
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// Version of the running program (its entry assembly, else this one).
        /// </summary>
        public static string CurrentVersion => (Assembly.GetEntryAssembly() ?? typeof(AssemblyHelper).Assembly).GetName().Version?.ToString();
    }
}
