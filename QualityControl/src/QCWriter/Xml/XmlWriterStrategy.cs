/*
 * Writes XML through an XmlWriter into a gzip-compressed file, a stream writer from CryptoWriter,
 * or a StringBuilder. openNewElement and closeCurrentElement push and pop a stack of element
 * names, which lets closeAllOpenElements end whatever is still open.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.IO.Compression;

using System.Security.Cryptography;

namespace QualityControl.QCWriter.Xml
{
    public class XmlWriterStrategy : IXmlWriteStrategy
    {
        private XmlWriter writer;
        private StreamWriter baseStream;
        /// <summary>
        /// Stays in step with the writer only while elements are opened and closed through this
        /// class.
        /// </summary>
        private Stack<String> elementStack = new Stack<string>();

        public XmlWriterStrategy(String path, String fileName, bool encrypted)
        {
            string fullPath = path + "/" + fileName;
            if (encrypted)
            {
                baseStream = CryptoStream_NS.CryptoWriter.getCryptoStreamWriter(QcWriter.SEED1, QcWriter.SEED2, fullPath); 
            }
            else
            {
      // FileMode.Create overwrites an existing file, and with leaveOpen false, closing the gzip
      // stream also closes the file.
      var gzipStream = new GZipStream(new FileStream(fullPath, FileMode.Create,
          FileAccess.Write, FileShare.None), CompressionLevel.Fastest, leaveOpen: false);
                baseStream = new StreamWriter(gzipStream);
            }
            writer = new XmlTextWriter(baseStream);
            ((XmlTextWriter)writer).Formatting = Formatting.Indented;
            ((XmlTextWriter)writer).Indentation = 4;
        }


        /// <summary>
        /// This form leaves baseStream null and uses default writer settings, so output is not
        /// indented and close skips the final-block step.
        /// </summary>
        public XmlWriterStrategy(StringBuilder builder)
        {
            writer = XmlWriter.Create(builder);
        }


        public void startDocument()
        {
            writer.WriteStartDocument();
        }

        public void writeValue(string value)
        {
            writer.WriteString(value);
        }

        public void openNewElement(string elementName)
        {
            this.writer.WriteStartElement(elementName);
            this.elementStack.Push(elementName);
        }

        public void writeAttribute(string attributeName, string attributeValue)
        {
            this.writer.WriteAttributeString(attributeName, attributeValue);
        }

        /// <summary>
        /// With no element open this call throws, so each call must match an earlier
        /// openNewElement.
        /// </summary>
        public void closeCurrentElement()
        {
            this.writer.WriteEndElement();
            this.elementStack.Pop();
        }

        public void closeAllOpenElements()
        {
            while (this.elementStack.Count > 0)
            {
                this.writer.WriteEndElement();
                this.elementStack.Pop();
            }
        }

        /// <summary>
        /// WriteEndDocument closes any open elements but leaves elementStack untouched, so call
        /// closeAllOpenElements before this, not after it.
        /// </summary>
        public void endDocument()
        {
            writer.WriteEndDocument();
        }

        public void close()
        {
            this.writer.Flush();
            this.writer.Close();
            // HasFlushedFinalBlock guards against a second FlushFinalBlock, which throws.
            if (this.baseStream != null && this.baseStream.BaseStream != null
                && this.baseStream.BaseStream is CryptoStream
                && !((CryptoStream)this.baseStream.BaseStream).HasFlushedFinalBlock)
            {
                ((CryptoStream)this.baseStream.BaseStream).FlushFinalBlock();
                ((CryptoStream)this.baseStream.BaseStream).Close();
                this.baseStream = null;
            }
        }
    }
}
