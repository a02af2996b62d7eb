/*
 * Finds by reflection every method marked with PollingMethodAttribute in the assemblies loaded
 * into the current AppDomain at call time. Assemblies loaded later are picked up only by another
 * call.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using TrackIS.SharedMethods.Domain.Attributes;

namespace TrackIS.SharedMethods
{
    public static class PollingMethodScanner
    {
        public static List<MethodInfo> GetAllPollingMethods()
        {
            List<MethodInfo> pollingMethods = new List<MethodInfo>();
            
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly asm in assemblies)
            {
                Type[] allTypes;
                try{
                    allTypes = asm.GetTypes();
                }catch(ReflectionTypeLoadException ex){
                    // When some types fail to load, the types that did load are still scanned.
                    allTypes = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in allTypes)
                {
                    // DeclaredOnly reports each method only on its declaring type, so inherited
                    // methods are not repeated for subclasses. Visibility and static-ness do not
                    // filter anything out.
                    var methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                    foreach (MethodInfo method in methods)
                    {
                        var pmAttr = method.GetCustomAttribute<PollingMethodAttribute>();
                        if (pmAttr != null) // to je metoda ki jo želimo
                        {
                            pollingMethods.Add(method);
                        }
                    }
                }
            }
            return pollingMethods;
        }
    }
}
