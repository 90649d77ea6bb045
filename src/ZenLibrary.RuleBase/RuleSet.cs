using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace ZenLibrary.RuleBase
{
    /// <summary>
    /// Process-wide registry of every rule found at first use, split into directory and file lists
    /// by each rule's TestType.
    /// </summary>
    public class RuleSet
    {
        private static RuleSet instance = null;
        private List<Rule> fileRules;
        private List<Rule> directoryRules;

        public static RuleSet Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RuleSet();
                }
                return instance;
            }
        }

        private RuleSet()
        {
            fileRules = new List<Rule>();
            directoryRules = new List<Rule>();
            // The first read of Instance loads add-in libraries and creates every rule, so that
            // first access can be slow or throw.
            FindAndInstantiateRules();
        }

        public List<Rule> FileRules
        {
            get
            {
                return fileRules;
            }
        }

        public List<Rule> DirectoryRules
        {
            get
            {
                return directoryRules;
            }
        }

        private void FindAndInstantiateRules()
        {
            Type ruleType = typeof(Rule);

            List<Assembly> allAssemblies = new List<Assembly>();
            // Assemblies already in the domain are searched too, so rules built into the program
            // are found alongside add-ins.
            allAssemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            // Only DLLs in the program's own folder are loaded, whatever the working directory.
            DirectoryInfo appDirInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            FileInfo[] dlls = appDirInfo.GetFiles("*.dll");
            foreach (FileInfo fi in dlls)
            {
                // This library is already loaded; loading it again by path would add its types a
                // second time.
                if (fi.Name.CompareTo("ZenLibrary.RuleBase.dll") == 0)
                {
                    continue;
                }
                Assembly dll;
                try
                {
                    dll = Assembly.LoadFile(fi.FullName);
                }
                catch (BadImageFormatException)
                {
                    // A native library or any other file that is not an assembly holds no rules.
                    continue;
                }
                allAssemblies.Add(dll);
            }
            IEnumerable<Type> allTypes =
                from assembly in allAssemblies
                from type in GetLoadableTypes(assembly)
                where ruleType.IsAssignableFrom(type)
                select type;
            foreach (Type type in allTypes)
            {
                // IsAssignableFrom also matches the abstract bases themselves, which cannot be
                // instantiated, so they are skipped by simple name.
                if (type.Name.CompareTo("Rule") == 0 || type.Name.CompareTo("ConfigurableRule") == 0)
                {
                    continue;
                }

                // Each rule type needs a public parameterless constructor.
                Rule rule = (Rule)Activator.CreateInstance(type);
                // BothFileAndDirTest rules check the directory, so they join the directory rules.
                switch (rule.TestType)
                {
                    case (TestType.DirectoryScan):
                    case (TestType.BothFileAndDirTest):
                        directoryRules.Add(rule);
                        break;
                    case (TestType.FileScan):
                        fileRules.Add(rule);
                        break;
                }
            }
        }

        /// <summary>
        /// The types of the assembly that load. Types whose dependencies cannot be resolved are
        /// left out, so the rest of the assembly's rules are still found.
        /// </summary>
        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }
    }
}
