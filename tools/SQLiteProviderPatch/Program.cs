// Build step: makes the Entity Framework providers of System.Data.SQLite 1.0.115.5
// (System.Data.SQLite.Linq for EF4, System.Data.SQLite.EF6) work with System.Data.SQLite 2.0.4,
// the managed build that runs on this platform over the system's libsqlite3.
//   - SQLiteConnection.ParseConnectionString(string, bool, bool) is gone in 2.0.4; its
//     ParseConnectionString(string, bool, bool, bool strict) with strict = false does the same.
//   - The insert SQL asks last_rows_affected(), a function of the 1.0.x interop library that plain
//     SQLite lacks; changes() gives the same count.
//   - The reference to System.Data.SQLite is pointed at version 2.0.4.0.
// Usage: SQLiteProviderPatch <provider.dll> <output.dll>
using System;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace SQLiteProviderPatch
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SQLiteProviderPatch <provider.dll> <output.dll>");
                return 2;
            }
            var module = ModuleDefinition.ReadModule(args[0]);
            var sqlite = module.AssemblyReferences.Single(r => r.Name == "System.Data.SQLite");
            sqlite.Version = new Version(2, 0, 4, 0);

            int calls = 0, texts = 0;
            foreach (var method in module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
            {
                var il = method.Body.GetILProcessor();
                foreach (var instruction in method.Body.Instructions.ToList())
                {
                    var called = instruction.Operand as MethodReference;
                    if (called != null && called.Name == "ParseConnectionString"
                        && called.DeclaringType.FullName == "System.Data.SQLite.SQLiteConnection" && called.Parameters.Count == 3)
                    {
                        var strict = new MethodReference(called.Name, called.ReturnType, called.DeclaringType) { HasThis = called.HasThis };
                        foreach (var parameter in called.Parameters)
                            strict.Parameters.Add(new ParameterDefinition(parameter.ParameterType));
                        strict.Parameters.Add(new ParameterDefinition(module.TypeSystem.Boolean));
                        il.InsertBefore(instruction, il.Create(OpCodes.Ldc_I4_0));
                        instruction.Operand = strict;
                        calls++;
                    }
                    var text = instruction.Operand as string;
                    if (text != null && text.Contains("last_rows_affected()"))
                    {
                        instruction.Operand = text.Replace("last_rows_affected()", "changes()");
                        texts++;
                    }
                }
            }
            module.Write(args[1]);
            Console.WriteLine("{0}: {1} call(s) and {2} SQL text(s) rewritten", args[1], calls, texts);
            return calls > 0 && texts > 0 ? 0 : 1;
        }
    }
}
