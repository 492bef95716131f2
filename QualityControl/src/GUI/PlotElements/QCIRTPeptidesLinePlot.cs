/*
 * Restricts the peptide line plot to a fixed table of 14 peptide sequences and gives each one a
 * fixed color and a short legend label. The static constructor fills the table once for all
 * instances. Each measurement id is reduced to a bare sequence by taking the text before the first
 * '.' and removing underscores, and that form is looked up in the table. The filter keeps only ids
 * found in the table, and the color and legend overrides use the table entry for those ids. For
 * example, "_LGGNEQVTR_.2" becomes "LGGNEQVTR", which is drawn with colors[0] and labeled "iRT-pep
 * a".
 */
using ChartLib.Coloring;
using ChartLib.Elements;
using ChartLib.XYScatter;
using GuiTemplates;
using QualityControl.QCReaderNS;
using QualityControl.QcPanels;
using System;
using System.Collections.Generic;
using System.Drawing;
using PelbeRex.Stats;

namespace QualityControl.GUI.PlotElements
{
    public class QCIRTPeptidesLinePlot : QCRunBasedPeptideLinePlot
    {
        #region constructors
        protected QCIRTPeptidesLinePlot() : base() { }
        public QCIRTPeptidesLinePlot(Enum yValue, 
            string yLabel, 
            bool normalize = false, 
            bool logScale = false, DataMode[] supportedDataModes = null,
            PlotFilter.PlotQcAssayValueFilter[] variableFilters = null,
            Dictionary<string, string> kitMetaFilter = null) : base(yValue, yLabel, normalize, logScale, supportedDataModes, variableFilters, kitMetaFilter) { }
        #endregion

        /// <summary>
        /// Pairs the legend label with the line color for one table peptide; both fields are
        /// readonly and are set only by the constructor.
        /// </summary>
        private class iRTKitQCPlotMeta
        {
            public readonly Color Color;
            public readonly string Label;

            public iRTKitQCPlotMeta(string label, Color color)
            {
                this.Color = color;
                this.Label = label;
            }
        }
        /// <summary>
        /// Keyed by the stripped sequence that cmidToStripped produces, not by the full measurement
        /// id. The table is static, so every plot instance shares it.
        /// </summary>
        private static Dictionary<string, iRTKitQCPlotMeta> irtKitPlottingMeta = new Dictionary<string, iRTKitQCPlotMeta>();

        static QCIRTPeptidesLinePlot()
        {
            ColorGenerator generator = new ColorGenerator();
            // Exactly 14 colors are generated, one for each table entry at indices 0 to 13. A new
            // entry needs this count raised, or colors[14] would throw IndexOutOfRangeException.
            Color[] colors = generator.getColors(14, 255);
            
            irtKitPlottingMeta["LGGNEQVTR"] = new iRTKitQCPlotMeta("iRT-pep a", colors[0]);
            irtKitPlottingMeta["GAGSSEPVTGLDAK"] = new iRTKitQCPlotMeta("iRT-pep b", colors[1]);
            irtKitPlottingMeta["VEATFGVDESNAK"] = new iRTKitQCPlotMeta("iRT-pep c", colors[2]);

            irtKitPlottingMeta["IHQLIDDAVK"] = new iRTKitQCPlotMeta("HRM-pep 1", colors[3]);
            irtKitPlottingMeta["NFQELHQLTK"] = new iRTKitQCPlotMeta("HRM-pep 2", colors[4]);

            irtKitPlottingMeta["YILAGVENSK"] = new iRTKitQCPlotMeta("iRT-pep d", colors[5]);

            irtKitPlottingMeta["ISFTSYKPGEVK"] = new iRTKitQCPlotMeta("HRM-pep 3", colors[6]);

            irtKitPlottingMeta["TPVISGGPYEYR"] = new iRTKitQCPlotMeta("iRT-pep e", colors[7]);
            irtKitPlottingMeta["TPVITGAPYEYR"] = new iRTKitQCPlotMeta("iRT-pep f", colors[8]);

            irtKitPlottingMeta["DGLDAASYYAPVR"] = new iRTKitQCPlotMeta("iRT-pep g", colors[9]);

            irtKitPlottingMeta["ADVTPADFSEWSK"] = new iRTKitQCPlotMeta("iRT-pep h", colors[10]);

            irtKitPlottingMeta["GTFIIDPGGVIR"] = new iRTKitQCPlotMeta("iRT-pep i", colors[11]);
            irtKitPlottingMeta["GTFIIDPAAVIR"] = new iRTKitQCPlotMeta("iRT-pep k", colors[12]);

            irtKitPlottingMeta["LFLQFGAQGSPFLK"] = new iRTKitQCPlotMeta("iRT-pep l", colors[13]);            
        }

        #region necessary overrides
        public override string getName()
        {
            return "iRT-Kit Peptide Line Plot: " + PlotTitle;
        }
        #endregion

        #region optional overrides
        /// <summary>
        /// The result is all-or-nothing: table colors are returned only if every id matches. If
        /// even one id is unknown, the whole palette comes from the base class, so the lines never
        /// mix table and generated colors. In doBuild this runs after filter has removed unknown
        /// ids, so the table branch is the one taken there.
        /// </summary>
        protected override Dictionary<string, Color> getPeptideColors(HashSet<string> cmids)
        {
            Dictionary<string, Color> ret = new Dictionary<string, Color>();
            foreach (string cmid in cmids)
            {
                string stripped = cmidToStripped(cmid);
                if (irtKitPlottingMeta.ContainsKey(stripped))
                {
                    ret[cmid] = irtKitPlottingMeta[stripped].Color;
                }
            }

            if (ret.Count == cmids.Count)
            {
                return ret;
            }
            return base.getPeptideColors(cmids);
        }

        /// <summary>
        /// Keeps an id only when its stripped sequence is a table key. doBuild calls this after the
        /// values are collected, so peptides outside the table are read but not drawn.
        /// </summary>
        protected override HashSet<string> filter(HashSet<string> allCmids)
        {
            HashSet<string> ret = new HashSet<string>();
            foreach (string cmid in allCmids)
            {
                string stripped = cmidToStripped(cmid);

                if (irtKitPlottingMeta.ContainsKey(stripped))
                {
                    ret.Add(cmid);
                }                
            }
            return ret;
        }

        /// <summary>
        /// Example: "_GTFIIDPGGVIR_.3" splits on '.' to "_GTFIIDPGGVIR_", and removing the
        /// underscores gives "GTFIIDPGGVIR".
        /// </summary>
        private string cmidToStripped(string cmid)
        {
            string strippedString = cmid.Split('.')[0];
            strippedString = strippedString.Replace("_", "");
            return strippedString;
        }

        /// <summary>
        /// Uses the same stripping as cmidToStripped, so the legend key matches the filter and
        /// color lookups. Ids not in the table fall back to the base label, which is the id itself.
        /// </summary>
        protected override string getPeptideLegendName(string id)
        {
            string strippedString = id.Split('.')[0];
            strippedString = strippedString.Replace("_", "");
            if (irtKitPlottingMeta.ContainsKey(strippedString))
            {
                return irtKitPlottingMeta[strippedString].Label;
            }
            else
            {
                return base.getPeptideLegendName(id);
            }
        }
        #endregion
    }
}
