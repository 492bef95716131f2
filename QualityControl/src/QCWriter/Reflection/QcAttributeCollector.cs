/*
 * Builds QcClass descriptions by reflection. getReflectedClasses loads the assembly of the root
 * object's type, finds the types in or below the root's namespace that carry QcClass attributes,
 * and arranges those attributes in a ReportableTree by source and child type.
 * getVersionSpecificQcInfo then keeps the entries from the root onward whose version applies, and
 * fills each with the methods marked QcValue.
 */
namespace QualityControl.QCWriter.Reflection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using CustomDataStructures;
    using ReportableInterface;
    using ReportManager.Reporting;
    using EnvironmentVariables;

    internal static class QcAttributeCollector
    {
        public static List<QcClass> getReflectedClasses(object rootObject)
        {
            Console.WriteLine(rootObject);
            Console.WriteLine(typeof(QcClass));
            var metaStructure = getTreeStructure(rootObject, typeof(QcClass));
            return metaStructure.getTreeData();
        }

        private static ReportableTree<Type, QcClass> getTreeStructure(object rootObject, Type attributeType)
        {
            Console.WriteLine("Entering getTreeStructure");


            Type type = rootObject.GetType();

            Console.WriteLine("Getting assembly name");
            string assemblyName = type.Assembly.GetName().FullName;

            // The assembly is loaded again by its full name to enumerate all of its types.
            var assembly = Assembly.Load(assemblyName);
            var assemblies = new List<Type>();
            try
            {
                assemblies = assembly.GetTypes().ToList();
            }
            catch (ReflectionTypeLoadException e)
            {
                Console.WriteLine(e);
                // If some types fail to load, the ones that did load are still used.
                foreach (var type1 in e.Types)
                {
                    if (type1 != null)
                    {
                        assemblies.Add(type1);
                    }
                }
            }


            var attributes = new List<object>();
            foreach (Type t in assemblies)
            {
                // Namespaces are matched by prefix, so types in nested namespaces of the root's
                // namespace are included.
                if (t.GetCustomAttributes(attributeType, true).Length > 0 && t.Namespace.StartsWith(type.Namespace))
                {
                    attributes.AddRange(t.GetCustomAttributes(attributeType, true).ToList());
                }
            }
            var tree = new ReportableTree<Type, QcClass>("test");

            foreach (object obj in attributes)
            {
                var metaClass = (QcClass) obj;
                var source = metaClass.Source;
                var child = metaClass.Child;
                // Each attribute becomes a node linking its Source type to its Child type; the
                // tree decides the order that getTreeData returns.
                tree.addNode(source, child, metaClass);
            }
            return tree;
        }

        public static Dictionary<Type, QcClass> getVersionSpecificQcInfo(object rootObject, List<QcClass> qcClassList, SoftwareVersionType softwareVersion)
        {
            var objInfoBySource = new Dictionary<Type, QcClass>();
            bool foundRoot = false;
            // List order matters: entries before the root's own entry are skipped, and every later
            // entry whose VersionNumber is at most the software version is kept. A second entry
            // with the same Source makes Add throw.
            foreach (QcClass obj in qcClassList)
            {
                if (obj.Source.Equals(rootObject.GetType()))
                {
                    foundRoot = true;
                }
                if (foundRoot && (int)softwareVersion >= obj.VersionNumber)
                {
                    populateAttributes(obj.Source, obj);
                    objInfoBySource.Add(obj.Source, obj);
                }
            }
            return objInfoBySource;
        }

        private static void populateAttributes(Type objInfo, QcClass metaObject)
        {
            if (objInfo != null)
            {
                // Instance methods of any visibility are scanned; static methods are not.
                var methodInfo = objInfo.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                foreach (MethodInfo info in methodInfo)
                {
                    if (info.IsDefined(typeof(QcValue), true))
                    {
                        // Only the first QcValue attribute of a method is used. Meta values go to
                        // the meta list and every other type goes to the simple values.
                        var v = (QcValue)info.GetCustomAttributes(typeof(QcValue), true)[0];
                        if (v.Type.Equals(QcValueType.Meta))
                        {
                            metaObject.getMetaAttributes().Add(new ReportableAttribute(v, info, null));
                        }
                        else
                        {
                            metaObject.getSimpleValuesAttributes().Add(new ReportableAttribute(v, info, null));
                        }
                    }
                }
            }
        }
    }
}
