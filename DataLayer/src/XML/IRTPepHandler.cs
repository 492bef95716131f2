/*
 * Reads and edits an XML list of retention-time reference peptides and exposes them as IRTPeptide
 * objects. Each public read or write loads the file afresh through DOMParser. The add methods
 * append rtpeptide elements, each with an index attribute and sequence, irt and endogenous
 * children (the children the reader expects), then save. The delete method removes peptides
 * matched by sequence and saves. Every peptide read is given the kit name passed to the
 * constructor, since the file does not store it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Xml;
using EnvironmentVariables.XML;

namespace DataLayer.XML
{
    public class IRTPepHandler
    {
        private readonly string irtXMLFile;
        private readonly string kitName;
        private const string fileNotFoundMsg = "rtpeptides.xml not found or is inaccessible. Please check file parameters!";

        public IRTPepHandler(string kitName, string irtXMLFile)
        {
            this.kitName = kitName;
            this.irtXMLFile = irtXMLFile;
        }
        /// <summary>
        /// Reads in the iRT peptide XML file using the DOM Parser and its file path
        /// </summary>
        /// <returns>A list of the iRT peptides in the file, or null if the file cannot be read.</returns>
        public List<IRTPeptide> readIRTPeptideXML()
        {
            var iRTPeptideList = new List<IRTPeptide>();
            try
            {
                var reader = new DOMParser(irtXMLFile);
                foreach (XmlNode rtpeptide in reader.fetchNodeList("/rtpeptides/rtpeptide"))
                {
                    // Every rtpeptide needs sequence, irt and endogenous children; a missing child
                    // causes a NullReferenceException that is not caught here.
                    var sequence = rtpeptide.SelectSingleNode("./sequence");
                    var seq = sequence.InnerText;
                    var iRTNode = rtpeptide.SelectSingleNode("./irt");
                    var irt = EnvironmentVariables.Util.SafeParse(iRTNode.InnerText);
                    var endogenousNode = rtpeptide.SelectSingleNode("./endogenous");
                    // bool.Parse accepts "true" or "false" in any case, with surrounding
                    // whitespace, and throws FormatException otherwise; that exception also
                    // escapes the IOException catch.
                    var endogenous = bool.Parse(endogenousNode.InnerText);
                    var irtPep = new IRTPeptide(seq, kitName, irt, endogenous);
                    iRTPeptideList.Add(irtPep);
                }

            }
            catch (IOException e)
            {
                // Only IOException produces null; other parse failures propagate to the caller.
                return null;
            }

            return iRTPeptideList;
        }

        public Dictionary<string, IRTPeptide> getIRTDict()
        {
            var peptides = readIRTPeptideXML();
            var dict = new Dictionary<string, IRTPeptide>();
            foreach (var peptide in peptides)
            {
                // When sequences repeat, the first peptide in file order is kept and later ones
                // are skipped.
                if (!dict.ContainsKey(peptide.Sequence))
                {
                    dict.Add(peptide.Sequence, peptide);
                }
            }
            return dict;
        }

        public List<IRTPeptide> getIRTList()
        {
            // Re-reads the file on every call, so changes saved by the add and delete methods
            // appear.
            return readIRTPeptideXML();
        }

        /// <summary>
        /// Adds a list of peptides, indexes, and irts to the file.
        /// </summary>
        /// <param name="rtPeptideList">A nested list of a peptide sequence, iRT, index, and endogenous flag.</param>
        public void addRTPeptides(List<List<string>> rtPeptideList)
        {
            try
            {
                // Nothing is written until saveDoc after the loop, so all peptides in the list are
                // saved together.
                var writer = new DOMParser(irtXMLFile);
                foreach (var pepDetails in rtPeptideList)
                {
                    // Each inner list must hold at least four strings, in the order sequence, iRT,
                    // index, endogenous. A shorter list throws ArgumentOutOfRangeException, which
                    // is not caught. Values are written as given, so the irt and endogenous text
                    // must parse when readIRTPeptideXML loads them back.
                    var sequence = pepDetails[0];
                    var irt = pepDetails[1];
                    var index = pepDetails[2];
                    var endogenous = pepDetails[3];

                    var pepDoc = writer.getDoc();
                    // If the file has no /rtpeptides root, rtRoot is null and AppendChild throws
                    // NullReferenceException.
                    var rtRoot = pepDoc.SelectSingleNode("/rtpeptides");
                    var newRTPeptide = pepDoc.CreateNode(XmlNodeType.Element, "rtpeptide", null);
                    var newIndex = pepDoc.CreateAttribute("index");
                    newIndex.Value = index;
                    newRTPeptide.Attributes.Append(newIndex);
                    var newSeq = pepDoc.CreateElement("sequence");
                    newSeq.InnerText = sequence;
                    var newIrt = pepDoc.CreateElement("irt");
                    newIrt.InnerText = irt;
                    var newEndo = pepDoc.CreateElement("endogenous");
                    newEndo.InnerText = endogenous;
                    newRTPeptide.AppendChild(newSeq);
                    newRTPeptide.AppendChild(newIrt);
                    newRTPeptide.AppendChild(newEndo);
                    rtRoot.AppendChild(newRTPeptide);
                }
                writer.saveDoc();
            }
            catch (IOException e)
            { }
        }

        /// <summary>
        /// Single-peptide form of addRTPeptides, saving right away; the default "false" is one of
        /// the two values bool.Parse accepts when the file is read back.
        /// </summary>
        public void addRTPeptide(string sequence, string irt, string index, string endogenous = "false")
        {
            try
            {
                var writer = new DOMParser(irtXMLFile);
                var pepDoc = writer.getDoc();
                var rtRoot = pepDoc.SelectSingleNode("/rtpeptides");
                var newRTPeptide = pepDoc.CreateNode(XmlNodeType.Element, "rtpeptide", null);
                var newIndex = pepDoc.CreateAttribute("index");
                newIndex.Value = index;
                newRTPeptide.Attributes.Append(newIndex);
                var newSeq = pepDoc.CreateElement("sequence");
                newSeq.InnerText = sequence;
                var newIrt = pepDoc.CreateElement("irt");
                newIrt.InnerText = irt;
                var newEndo = pepDoc.CreateElement("endogenous");
                newEndo.InnerText = endogenous;
                newRTPeptide.AppendChild(newSeq);
                newRTPeptide.AppendChild(newIrt);
                newRTPeptide.AppendChild(newEndo);
                rtRoot.AppendChild(newRTPeptide);
                writer.saveDoc();
            }
            catch (IOException e)
            { }
        }

        public void deleteIRTPeptide(string deleteSequence)
        {
            try
            {
                var writer = new DOMParser(irtXMLFile);
                var rtPeps = writer.fetchNodeList("/rtpeptides/rtpeptide");
                foreach (XmlNode rtpep in rtPeps)
                {
                    var sequence = rtpep.SelectSingleNode("./sequence");
                    var sequenceStr = sequence.InnerText;
                    // Exact, case-sensitive comparison, so a sequence differing in case or
                    // surrounding whitespace does not match.
                    if (sequenceStr.Equals(deleteSequence))
                    {
                        writer.removeNode(rtpep);
                    }
                }
                // The file is saved even when no peptide matched.
                writer.saveDoc();
            }
            catch (IOException e)
            { }
        }

    }

    public class IRTPeptide : IComparable<IRTPeptide>
    {
        private string sequence;
        private string kitName;
        private double irt;
        private bool endogenous;

        public IRTPeptide(string sequence, string kitName, double irt, bool endogenous)
        {
            this.sequence = sequence;
            this.irt = irt;
            this.endogenous = endogenous;
            this.kitName = kitName;
        }

        public int CompareTo(IRTPeptide other)
        {
            // Orders by iRT ascending, so sorting a list puts the peptide with the lowest iRT
            // first.
            return iRT.CompareTo(other.iRT);
        }

        public double iRT
        {
            get { return irt; }
        }

        [Browsable(false)]
        public string KitName
        {
            get { return kitName; }
        }

        public string Sequence
        {
            get { return sequence; }
        }

        public bool Endogenous
        {
            get { return endogenous; }
            // The only property with a setter; changes stay in memory and are not written back to
            // the file.
            set { endogenous = value; }
        }
    }

}
