/*
 * Compiles C# source strings at run time into a library assembly for each name, then creates
 * objects of its public concrete types by type name. Instance hands out one compiler per name from
 * a static dictionary, so every caller using the same name shares its Error and Types. Create must
 * run before the indexer. It compiles the sources, copies the output DLL into an extensions folder
 * under Name, loads it from bytes and records the public non-abstract types. Compiler errors and
 * failures while constructing an object are put in Error.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DatabaseInterface;
using Microsoft.CSharp;

namespace CynoRel.Script
{
    public class CSharpCompiler
    {
        #region Fields

        /// <summary>
        /// One compiler per name for the life of the process; entries are never removed, so a name
        /// keeps its last compiled Types and Error until Create runs again.
        /// </summary>
        static Dictionary<string, CSharpCompiler> _dictionary = new Dictionary<string, CSharpCompiler>();
        
        #endregion

        #region Constructor

        private CSharpCompiler(string name)
        {
            Name = name;
        }

        #endregion

        #region Properties

        public string Name { get; private set; } = "Empty";

        public string Error { get; set; }   

        /// <summary>
        /// Null until Create has run with at least one script. Keyed by simple type name, so two
        /// public types with the same name in different namespaces leave only the last one found.
        /// </summary>
        public Dictionary<string, Type> Types { get; private set; }

        #endregion

        #region Index

        public object this[string stringType]
        {
            get
            {
                try
                {
                    // Returns null for an empty name, an unknown name, or while Error holds a
                    // message from the last compile, so a failed build blocks every lookup until
                    // Error is cleared.
                    if (string.IsNullOrEmpty(stringType) || !string.IsNullOrEmpty(Error) || !Types.ContainsKey(stringType))
                        return null;

                    Type type = Types[stringType];

                    // A type whose direct base is a generic type from the DatabaseInterface
                    // namespace is built with the active database context as its only constructor
                    // argument and then passed through DatabaseFactory.Model. Every other type
                    // needs a parameterless constructor.
                    if (type.BaseType.IsGenericType && type.BaseType.Namespace == "DatabaseInterface")
                    {
                        return DatabaseFactory.Model(Activator.CreateInstance(type, new object[] { DatabaseFactory.ActiveContext }));
                    }


                    return Activator.CreateInstance(type);
                }
                catch (Exception ex) { Error = ex.Message; }

                // Reached only after an exception, whose message is now in Error.
                return null;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Get-or-create: the first call for a name makes an empty compiler with Types still null,
        /// and later calls return that same object.
        /// </summary>
        public static CSharpCompiler Instance(string name)
        {
            CSharpCompiler compiler;
            
            if (_dictionary.TryGetValue(name, out compiler))
                return compiler;
            
            return _dictionary[name] = new CSharpCompiler(name);
        }

        public void Create(params string[] scripts)
        {
            // Clears the previous result first, so an old error cannot block the indexer after a
            // successful rebuild.
            Error = string.Empty;


            if (scripts.Length < 1)
            {
                Error = "Invalid C# Script";

                return;
            }


            // Replaced before compiling, so after a compile error the name has an empty map and
            // the indexer returns null for every type.
            Types = new Dictionary<string, Type>();

            System.CodeDom.Compiler.CompilerParameters parameters = new System.CodeDom.Compiler.CompilerParameters();

            // Application assemblies are referenced by full path from the base directory,
            // framework assemblies by file name, and the three WPF assemblies by paths relative to
            // a WPF folder.
            parameters.ReferencedAssemblies.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NNPrinter.dll"));
            parameters.ReferencedAssemblies.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TallaRio.dll"));
            parameters.ReferencedAssemblies.Add("Microsoft.CSharp.dll");
            parameters.ReferencedAssemblies.Add("mscorlib.dll");
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.ReferencedAssemblies.Add("System.Core.dll");
            parameters.ReferencedAssemblies.Add("System.Xaml.dll");
            parameters.ReferencedAssemblies.Add("System.Xml.dll");

            parameters.ReferencedAssemblies.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DatabaseInterface.dll"));

            parameters.ReferencedAssemblies.Add(@"WPF\PresentationFramework.dll");
            parameters.ReferencedAssemblies.Add(@"WPF\WindowsBase.dll");
            parameters.ReferencedAssemblies.Add(@"WPF\PresentationCore.dll");


            parameters.ReferencedAssemblies.Add("System.Drawing.dll");

            // Also references each loaded assembly that has a file location and is either an .exe
            // or has NNSystem in its path, so scripts can use the host's own types. In-memory
            // assemblies have an empty Location and are skipped.
            foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!string.IsNullOrEmpty(item.Location))
                {
                    var fileName = Path.GetFileName(item.Location);

                    if (Path.GetExtension(fileName) == ".exe" || item.Location.Contains("NNSystem"))
                    {
                        parameters.ReferencedAssemblies.Add(item.Location);
                    }
                }
            }

            parameters.WarningLevel = 4;
            parameters.CompilerOptions = "/target:library /optimize";

            parameters.GenerateExecutable = false;
            // With no OutputAssembly set and GenerateInMemory false, the compiler writes the DLL
            // to a temporary path and reports it in OutputAssembly.
            parameters.GenerateInMemory = false;

            var options = new Dictionary<string, string> { { "CompilerVersion", "v4.0" } };

            using (CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp", options))
            {
                System.CodeDom.Compiler.CompilerResults compiled = provider.CompileAssemblyFromSource(parameters, scripts);

                // Only errors are appended, one line each as "Row = r Col = c ::number text". If
                // only warnings were reported, Error stays empty and the build goes on.
                if (compiled.Errors.Count > 0)
                {
                    foreach (CompilerError item in compiled.Errors)
                    {
                        if (item.IsWarning)
                            continue;

                        Error += String.Format("Row = {0} Col = {1} ::{2} {3}\n", item.Line, item.Column, item.ErrorNumber, item.ErrorText);
                    }

                    if (!string.IsNullOrEmpty(Error))
                        return ;
                }

                // The temporary output overwrites any earlier DLL for this name and is then
                // deleted. Loading from a byte array rather than from the path leaves the file
                // unlocked, so the next Create for the same name can overwrite it again.
                File.Copy(parameters.OutputAssembly, FullPath(), true);

                File.Delete(parameters.OutputAssembly);

                Type[] types = Assembly.Load(loadFile(FullPath())).GetTypes();

                foreach (var item in types)
                {
                    // Interfaces and abstract classes cannot be instantiated by the indexer, so
                    // only public concrete types are recorded.
                    if (item.IsAbstract || !item.IsPublic)
                        continue;

                    else
                        Types[item.Name] = item;

                }
                
            }
        }

        #endregion

        #region Load File


        /// <summary>
        /// Reads the whole file into memory; the int cast limits it to files under 2 GB.
        /// </summary>
        private static byte[] loadFile(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open);
            byte[] buffer = new byte[(int)fs.Length];
            fs.Read(buffer, 0, buffer.Length);
            fs.Close();

            return buffer;
        }

        /// <summary>
        /// Builds DataPath\AppName\Extentions\Name.dll and creates the folder on first use. For
        /// example, the name "Invoice" gives ...\Extentions\Invoice.dll.
        /// </summary>
        string FullPath()
        {
            string path = Path.Combine(DatabaseLinks.Content.DataPath, DatabaseLinks.Content.AppName, "Extentions");
            
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            
            return Path.Combine(path, Name + ".dll");
        }

        #endregion

    }
}
