/*
 * Creates one instance of each type in this assembly that sits exactly in the given namespace and
 * derives directly from BaseHttpInterface, using its parameterless constructor.
 */
using System.Reflection;

namespace MManager.Remote
{
    internal class InterfaceLoader
    {
        public static List<BaseHttpInterface> Load(string space)
        {
            List<BaseHttpInterface> lst = new List<BaseHttpInterface>();
            var types = Assembly.GetExecutingAssembly().GetTypes().ToList()
                         .FindAll(t => t.Namespace == space && t.BaseType == typeof(BaseHttpInterface));
            types.ForEach(t => lst.Add(Activator.CreateInstance(t) as BaseHttpInterface));
            return lst;
        }
    }
}
