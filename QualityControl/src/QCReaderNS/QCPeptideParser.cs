/*
 * Turns a stored peptide list string into QcKitPeptide objects, choosing the format by its first
 * character: text starting with '<' goes to QCReader.getQcPeptides as XML, and anything else is
 * read as the older pipe-separated list. Both paths fill the same list, which is returned. An
 * empty input gives an empty list.
 */
using QualityControl.QcPanels;
using System;
using System.Collections.Generic;

//
// QCReader allows the importation of the new QCHistory Files
//Legacy support
//for backwards compatibility.
//

namespace QualityControl.QCReaderNS
{

    public class QcPeptideParser
    {
        public static List<QcKitPeptide> getQcPeptides(string encodedPeptides)
        {
            List<QcKitPeptide> qcList = new List<QcKitPeptide>();
            if (!encodedPeptides.StartsWith("<"))
            {
                //this is v1 file
                getQcPeptidesV1(encodedPeptides, ref qcList);
            }
            else
            {
                //new QC Kit in xml format!
                getQcPeptidesV2(encodedPeptides, ref qcList);
            }
            return qcList;
        }
 
        private static void getQcPeptidesV1(string peptidesString, ref List<QcKitPeptide> qcList)
        {
            if (!String.IsNullOrEmpty(peptidesString))
            {
                // Example: "PEPA.2|PEPB.3" yields two peptides with those ids, each marked
                // selected. This format carries no other attributes.
                string[] peptides = peptidesString.Split('|');
                QcKitPeptide p;
                foreach (string s in peptides)
                {
                    p = new QcKitPeptide(s, true);
                    qcList.Add(p);
                }
            }
        }

        private static void getQcPeptidesV2(string peptideString, ref List<QcKitPeptide> qcList)
        {
            if (!String.IsNullOrEmpty(peptideString))
            {
                QCReader reader = new QCReader();
                qcList.AddRange(reader.getQcPeptides(peptideString));
            }
        }
       
    }
}
