using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace CachingFramework
{
    /// <summary>
    /// Finds the types of saved data again after they have moved to another assembly: the
    /// program's parts used to be separate assemblies and are now one.
    /// </summary>
    public class BindChanger : SerializationBinder
    {
        /// <summary>
        /// The type for an assembly-qualified name, also for generic arguments. A type whose
        /// assembly is not loaded, or no longer holds it, is looked up by its full name in all
        /// loaded assemblies. Null if none has it.
        /// </summary>
        public static Type ResolveType(string typeName)
        {
            return Type.GetType(typeName, findAssembly, findType, false);
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            return ResolveType(typeName + ", " + assemblyName);
        }

        /// <summary>
        /// The loaded assembly of that name, else this one: Type.GetType gives up on a null
        /// assembly, and findType looks further anyway.
        /// </summary>
        private static Assembly findAssembly(AssemblyName name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (AssemblyName.ReferenceMatchesDefinition(name, assembly.GetName()))
                {
                    return assembly;
                }
            }
            return typeof(BindChanger).Assembly;
        }

        private static Type findType(Assembly assembly, string name, bool ignoreCase)
        {
            Type type = assembly != null ? assembly.GetType(name, false, ignoreCase) : null;
            if (type == null)
            {
                type = Type.GetType(name, false, ignoreCase);
            }
            if (type == null)
            {
                foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = loaded.GetType(name, false, ignoreCase);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            return type;
        }
    }
}
