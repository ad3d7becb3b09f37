/*
 * Reads text templates embedded in the executing assembly and serves them through a single shared
 * instance as a read-only map from template name to contents. The first read of Instance runs the
 * private constructor, which loads every template once. Later reads return the same object. Only
 * resource entries whose key contains the template prefix are kept.
 */
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections;

namespace FourteenOneEngine.Resources
{
    public class ExportTemplates
    {
        private const string RESOURCE_NAME_PREFIX = "exporttemplates/";
        private static ExportTemplates _instance;
        public static ExportTemplates Instance
        {
            get
            {
                // The instance is built on first access, so the resources are parsed once and then
                // reused.
                if (_instance == null)
                {
                    _instance = new ExportTemplates();
                }
                return _instance;
            }
        }

        public IReadOnlyDictionary<string,string> ExportTemplateContents { get;private set;}

        private ExportTemplates() 
        {
            ExportTemplateContents = LoadExportTemplates();
            
        }

        private Dictionary<string,string> LoadExportTemplates()
        {
            var dict = new Dictionary<string,string>();
            var names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            // Only the first manifest resource name is opened, and its stream is read as a
            // resource set holding the template entries.
            var resourcesStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(names[0]);
            
            var resourceSet = new ResourceSet(resourcesStream);
            resourceSet.GetDefaultReader();
            foreach (DictionaryEntry entry in resourceSet)
            {
                if (entry.Key is string && ((string)entry.Key).Contains(RESOURCE_NAME_PREFIX))
                {
                    using (var stream = (UnmanagedMemoryStream)entry.Value)
                    {
                        using (var streamReader = new StreamReader(stream))
                        {
                            // Cuts at the last dot, then skips the prefix length, e.g.
                            // "exporttemplates/summary.html" becomes "summary".
                            var templateName = ((string)entry.Key).Substring(0,((string)entry.Key).LastIndexOf('.')).Substring(RESOURCE_NAME_PREFIX.Length);
                            var templateContents = streamReader.ReadToEnd();
                            // Add throws if two entries reduce to the same template name.
                            dict.Add(templateName, templateContents);
                        }
                    }
                }
            }
            return dict;
        }
    }
}
