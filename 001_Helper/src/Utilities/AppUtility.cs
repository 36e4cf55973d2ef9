using System;
using System.Linq;

namespace Helper.Utilities
{
    /// <summary>
    /// Application utilities.
    /// </summary>
    public static class AppUtility
    {
        #region Methods
        /// <summary>
        /// Creates one instance of each concrete subclass of T in the loaded assembly of that name
        /// whose namespace is nameSpace or lies under it.
        /// </summary>
        public static T[] GetSubClassInstancesOf<T>(string nameSpace, string assemblyName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.GetName().Name == assemblyName)
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => type.IsSubclassOf(typeof(T)) && !type.IsAbstract && type.Namespace != null
                    && (type.Namespace == nameSpace || type.Namespace.StartsWith(nameSpace + ".")))
                .Select(type => (T)Activator.CreateInstance(type))
                .ToArray();
        }
        #endregion
    }
}
