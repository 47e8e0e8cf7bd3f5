// Stand-in of GenomeStudio: loads the report plug-ins under Modules\BSGX\ReportPlugins, shows their
// properties as the property grid does and runs each report on a table file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Illumina.GenomeStudio.Reports;

namespace GenomeStudio
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: GenomeStudio.exe <table file> <report file> [Property=Value ...]");
                return 2;
            }

            List<ReportPluginGX> plugins = new List<ReportPluginGX>();
            try
            {
                string pluginDir = Path.Combine(Application.StartupPath, "Modules", "BSGX", "ReportPlugins");
                foreach (string dll in Directory.GetFiles(pluginDir, "*.dll", SearchOption.AllDirectories))
                {
                    foreach (Type type in Assembly.LoadFrom(dll).GetTypes())
                    {
                        if (typeof(ReportPluginGX).IsAssignableFrom(type) && !type.IsAbstract)
                            plugins.Add((ReportPluginGX)Activator.CreateInstance(type));
                    }
                }
            }
            catch (Exception exc)
            {
                while (exc.InnerException != null)
                    exc = exc.InnerException;
                Console.Error.WriteLine(exc.Message);
                return 1;
            }

            try
            {
                foreach (ReportPluginGX plugin in plugins)
                {
                    Console.WriteLine("Plug-in: " + plugin.Name);
                    Console.WriteLine("  Author = " + plugin.Author);
                    Console.WriteLine("  Company = " + plugin.Company);
                    Console.WriteLine("  Version = " + plugin.Version);
                    Console.WriteLine("  CreateDate = " + plugin.CreateDate);

                    object properties = plugin.ReportProperties;
                    for (int i = 2; i < args.Length; i++)
                    {
                        string[] setting = args[i].Split(new char[] { '=' }, 2);
                        PropertyDescriptor property = TypeDescriptor.GetProperties(properties)[setting[0]];
                        if (property == null || setting.Length < 2)
                            throw new ArgumentException("Not a Property=Value of " + plugin.Name + ": " + args[i]);
                        property.SetValue(properties, property.Converter.ConvertFromInvariantString(setting[1]));
                    }

                    Console.WriteLine("Properties:");
                    foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(properties, new Attribute[] { BrowsableAttribute.Yes }))
                    {
                        Console.WriteLine("  [" + property.Category + "] " + property.Name + " = " + property.GetValue(properties));
                        Console.WriteLine("    " + property.Description);
                    }

                    plugin.GenerateReport(new ReportInformation(args[0], args[1]));
                }
            }
            catch (Exception exc)
            {
                Console.Error.WriteLine(exc.Message);
                return 1;
            }
            return 0;
        }
    }
}
