/*
 * Reads and writes a config XML file through DOMParser. loadConfigParams builds a Configuration
 * that holds the default search engine name, and updateDefaultSearchEngine writes an engine's text
 * back into the same file. Each call parses the file again, so the two share nothing but the path.
 */
using System;
using System.IO;
using ProteomicsTools.Data;
using System.Xml;
using EnvironmentVariables.XML;
namespace DataLayer.XML
{
    public class ConfigParamHandler
    {
        private string configXMLFile;

        public ConfigParamHandler(string configFile)
        {
            configXMLFile = configFile;
        }

        /// <summary>
        /// Only the "SearchEngine" param is read. A missing or non-numeric index attribute throws,
        /// and only IOException is caught.
        /// </summary>
        public Configuration loadConfigParams()
        {
            var configParams = new Configuration();
            try
            {
                var reader = new DOMParser(configXMLFile);
                XmlNodeList configNodes = reader.fetchNodeList("/config/param");
                foreach (XmlNode config in configNodes)
                {
                    // The index is parsed for every param, not only SearchEngine, so any param
                    // without a numeric index stops the whole load.
                    int index = int.Parse(config.Attributes["index"].Value);
                    string param = config.SelectSingleNode("@name").Value;

                    if (param.Equals("SearchEngine"))
                    {
                        XmlNode valueNode = config.SelectSingleNode("./defaultSearchEngine");
                        // A SearchEngine param with no defaultSearchEngine child gives an empty
                        // string. A file with no SearchEngine param leaves the property null.
                        configParams.DefaultSearchEngine = valueNode == null ? string.Empty : valueNode.InnerText;
                    }
                }


            }

           catch(IOException e)
            {

            }

            // After a caught IOException this still returns the new Configuration, with
            // DefaultSearchEngine unset.
            return configParams;
        }

        public void updateDefaultSearchEngine(SearchEngine engine)
        {
            try
            {
                var writer = new DOMParser(configXMLFile);
                var doc = writer.getDoc();
                // Changes only the first defaultSearchEngine node. The document is saved even when
                // none is found, and every failure is swallowed.
                XmlNodeList valueNode = writer.fetchNodeList("/config/param/defaultSearchEngine");
                if (valueNode != null && valueNode.Count > 0)
                {
                    // Writes engine.ToString(), which is the text loadConfigParams later reads
                    // back.
                    valueNode[0].InnerText = engine.ToString();
                }
                writer.saveDoc();
            }
            catch (IOException e) { }
            catch {  }
        }
    }


    public class Configuration
    {
        public Configuration() { }
        public string DefaultSearchEngine
        {
            get;
            set;
        }



    }
}
