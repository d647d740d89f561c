// AutoCAD's part, played for the stand-in: open a drawing, load PrilaRen.dll, and run the [CommandMethod]
// named on each line of standard input; the command's prompts read their answers from the same input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace Example
{
    public static class Program
    {
        public static int Main()
        {
            Application.DocumentManager.Add("acad.dwt");
            var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrilaRen.dll"));
            var commands = plugin.GetTypes().SelectMany(t => t.GetMethods())
                .SelectMany(m => m.GetCustomAttributes<CommandMethodAttribute>().Select(a => new { a.GlobalName, Method = m }))
                .ToDictionary(c => c.GlobalName, c => c.Method, StringComparer.OrdinalIgnoreCase);
            string line;
            while (true)
            {
                Console.Write("Command: ");
                if ((line = Console.In.ReadLine()) == null) break;
                line = line.Trim();
                if (line.Length == 0) continue;
                MethodInfo method;
                if (!commands.TryGetValue(line, out method))
                {
                    Console.WriteLine("Unknown command \"" + line + "\".");
                    continue;
                }
                method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                Console.WriteLine();
            }
            Console.WriteLine();
            return 0;
        }
    }
}
