/*
 * Serialises a list of QcKitPeptide objects into an XML string: one QCPeptides element holding a
 * QcPeptide element per peptide, with PeptideId, Selected and each user column written as
 * attributes. QcPeptideParser sends strings starting with '<' to QCReader.getQcPeptides, which
 * reads this shape back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QualityControl.QCWriter.Xml;

namespace QualityControl.QcPanels
{
    public class QcPeptideCompiler
    {
        private static readonly string QcPeptideGroupNode = "QCPeptides";
        private static readonly string QcPeptideNode = "QcPeptide";

        public QcPeptideCompiler()
        {  
        }

        //currently set "PeptideId" as known attribute name for Seqeunce and charge
        public string export(List<QcKitPeptide> qcPeptideList)
        {
            StringBuilder b = new StringBuilder();
            IXmlWriteStrategy writer = new XmlWriterStrategy(b);
            writer.startDocument();
            writer.openNewElement(QcPeptideGroupNode);
            foreach (QcKitPeptide qcPeptide in qcPeptideList)
            {
                writer.openNewElement(QcPeptideNode);
                writer.writeAttribute(QcKitPeptide.CMID_CHARGE_ATTRIBUTE_KEY, qcPeptide[QcKitPeptide.CMID_CHARGE_ATTRIBUTE_KEY].ToString());
                // bool.ToString gives "True" or "False", which the reader's bool.TryParse accepts.
                writer.writeAttribute(QcKitPeptide.SELECTED_ATTRIBUTE_KEY, qcPeptide[QcKitPeptide.SELECTED_ATTRIBUTE_KEY].ToString());
                foreach( String key in qcPeptide.getUserColumns() )
                {
                    writer.writeAttribute(key, qcPeptide[key].ToString());    
                }
                writer.closeCurrentElement();
            }
            writer.closeCurrentElement();
            writer.endDocument();
            writer.close();
            return b.ToString();
        }
    }
}
