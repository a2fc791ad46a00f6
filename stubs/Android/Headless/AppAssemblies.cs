// Stands in for Android's loading of every assembly packed in the app: the platform, Forms Core
// and Xaml, then the app's assembly and everything it references outside the .NET shared
// framework, loaded now so Forms finds their [assembly: Dependency/ExportRenderer] attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Xamarin.Forms.Platform.Android.Headless
{
    static class AppAssemblies
    {
        internal static Assembly[] Load(Assembly app)
        {
            var shared = Path.GetDirectoryName(Path.GetDirectoryName(RuntimeEnvironment.GetRuntimeDirectory().TrimEnd(Path.DirectorySeparatorChar)));
            var found = new List<Assembly> { typeof(AppAssemblies).Assembly, typeof(Element).Assembly, typeof(Xaml.Extensions).Assembly };
            var visited = new HashSet<string>();
            var pending = new Stack<Assembly>();
            pending.Push(app);
            while (pending.Count > 0)
            {
                var assembly = pending.Pop();
                if (!visited.Add(assembly.FullName) || assembly.Location.StartsWith(shared))
                {
                    continue;
                }
                if (!found.Contains(assembly))
                {
                    found.Add(assembly);
                }
                foreach (var name in assembly.GetReferencedAssemblies())
                {
                    try
                    {
                        pending.Push(Assembly.Load(name));
                    }
                    catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException)
                    {
                    }
                }
            }
            return found.ToArray();
        }
    }
}
