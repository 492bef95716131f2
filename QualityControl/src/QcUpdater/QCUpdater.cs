/*
 * Rewrites a saved QC file in place with a new user tag. The constructor picks a reader by
 * extension: qc through CryptoReader with QcWriter's seeds, qcc through GZip, and anything else as
 * plain text. It then parses the whole file. updateUserTag edits the parsed document, and close
 * writes it back in the same format, so the file does not change until close is called.
 */
namespace QualityControl.QcUpdater
{
    using System;
    using EnvironmentVariables.XML;
    using System.Xml;
    using System.IO;
    using QualityControl.QCReaderNS;
    using QualityControl.QCWriter;
    using CryptoStream_NS;
    using System.IO.Compression;

    public class QcUpdater
    {
        private DOMParser parser;

        private bool encrypted;
        private string file;

        public QcUpdater(string file)
        {
            this.file = file;
            StreamReader str = null;
            if(file.EndsWith(QCXMLTags.ENCRYPTED_QC_FILE_EXTENSION))
            {
                encrypted = true;
                str = CryptoReader.getCryptoStreamReader(QualityControl.QCWriter.QcWriter.SEED1, QualityControl.QCWriter.QcWriter.SEED2, new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read), true);
            }
            else if(file.EndsWith(QCXMLTags.COMPRESSED_QC_FILE_EXTENSION))
            {
                str = new StreamReader(new GZipStream(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read), CompressionMode.Decompress));
            }
            else
            {
                str = new StreamReader(file);
            }
            parser = new DOMParser(str);
        }

        public void updateUserTag(string tag)
        {
            // The node is looked up at /Run/usertag, so the document's root element must be named
            // Run.
            XmlNode tagNode = parser.fetchSingleNode("/Run/usertag");
            tagNode.InnerText = tag;
        }

        public void close()
        {
            StreamWriter writer = null;
            // encrypted is set only in the constructor, so a qc file is written back encrypted
            // with the same seeds.
            if(encrypted)
            {
                writer = CryptoWriter.getCryptoStreamWriter(QcWriter.SEED1, QcWriter.SEED2, file);
            }
            else if(file.EndsWith(QCXMLTags.COMPRESSED_QC_FILE_EXTENSION))
            {
                // Create truncates, so no bytes past the new compressed length stay
                // at the end of the file.
                writer = new StreamWriter(new GZipStream(new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None), CompressionLevel.Fastest));
            }
            else
            {
                writer = new StreamWriter(file);
            }
            parser.getDoc().Save(writer);
            writer.Close();
        }
    }
}
