/*
 * Wraps an XmlDocument loaded from a file path or a reader, adding and removing children of its
 * root, running XPath queries and saving. The instance keeps the path only when built from one, so
 * saveDoc can write back to that file. A reader-built instance has no path and can only be written
 * out through saveEncryptedDoc.
 */
using System;
using System.Xml;
using System.IO;

namespace EnvironmentVariables.XML
{
    public class DOMParser
    {
        private readonly XmlDocument doc;
        private readonly string xmlFile;

        public DOMParser(string file)
        {
            xmlFile = file;

            StreamReader xmlStream = null;

            // Any error is written to the console and rethrown, so a file that can't be opened
            // or parsed fails here rather than leaving a null or empty document.
            try
            {
                xmlStream = new StreamReader(xmlFile);
                doc = new XmlDocument();
                doc.Load(xmlStream);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                throw;
            }
            finally
            {
                if (xmlStream != null)
                    xmlStream.Close();
            }
        }

        /// <summary>
        /// This constructor takes ownership of the reader and closes it. A load error is only
        /// printed, not rethrown, so the object is still created, and the document may then have no
        /// root element.
        /// </summary>
        public DOMParser(StreamReader reader)
        {
            try
            {
                doc = new XmlDocument();
                doc.Load(reader);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        public XmlDocument getDoc()
        {
            return this.doc;
        }

        /// <summary>
        /// The document must have a root element, and the node must come from this document.
        /// </summary>
        public void appendNode(XmlNode node)
        {
            if (node != null)
                this.doc.DocumentElement.AppendChild(node);
        }

        public void removeNode(XmlNode node)
        {
            if (node != null)
                this.doc.DocumentElement.RemoveChild(node);
        }

        /// <summary>
        /// The identifier is an XPath expression; a null identifier returns null instead of
        /// querying.
        /// </summary>
        public XmlNodeList fetchNodeList(string identifier)
        {
            if (identifier != null)
            {
                return this.doc.SelectNodes(identifier);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// SelectSingleNode returns null when nothing matches.
        /// </summary>
        public XmlNode fetchSingleNode(string identifier)
        {
            return this.doc.SelectSingleNode(identifier);
        }

        /// <summary>
        /// Does nothing for instances built from a reader, because they have no path.
        /// </summary>
        public void saveDoc()
        {
            if (xmlFile != null)
            {
                doc.Save(xmlFile);
            }
        }

        /// <summary>
        /// The caller owns the writer; it is written to but not closed here.
        /// </summary>
        public void saveEncryptedDoc(TextWriter stream)
        {
            if ((stream != null) && (this.doc != null))
            {
                doc.Save(stream);
            }
        }
    }
}
