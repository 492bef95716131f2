using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MessageLoggerNS;
using ReportableInterface;
using ReportManager.ReportAttributes;
using Telerik.WinControls.UI;

namespace ReportManager.GUIElements
{
    /// <summary>
    /// An advanced filter (report process) in the row filter tree; its children are the
    /// parameters of the process's constructor.
    /// </summary>
    public class ProcessNode : RadTreeNode, IEnumerable<ParameterNode>
    {
        public ProcessNode(ReportableFilter meta, IReportableProcess process)
        {
            this.Meta = meta;
            this.Process = process;
            this.Text = meta.getFilterName();
            this.ToolTipText = meta.getReportableToolTip();
            this.Checked = process.Active;
        }

        public ReportableFilter Meta { get; private set; }

        public IReportableProcess Process { get; private set; }

        /// <summary>
        /// Builds the process again from the parameter values now in the tree, active as the node
        /// is checked. The old process stays when the values do not fit its constructor.
        /// </summary>
        public void modifyProcess()
        {
            try
            {
                object[] args = this.Select(p => (object)p.ParameterValue).ToArray();
                IReportableProcess process = (IReportableProcess)Process.getProcessType().GetConstructors()[0].Invoke(args);
                process.Active = Checked;
                Process = process;
            }
            catch (Exception e)
            {
                MessageLogger.getInstance().logLine("Report process " + Process.getProcessId() + ": " + e.Message, ErrorLevel.WARNING, MessageType.DEBUG, e);
            }
        }

        public IEnumerator<ParameterNode> GetEnumerator()
        {
            return Nodes.Cast<ParameterNode>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
