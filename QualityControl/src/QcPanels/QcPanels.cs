/*
 * Declares what a QC panel exposes: class names, each class's members, whether it is a depletion
 * panel, and the depletion classes.
 */
using QualityControl.Enums;
using System;
using System.Collections.Generic;

namespace QualityControl.QcPanels
{
    public interface IQcPanel
    {
        HashSet<String> getClassNames();
        Dictionary<String, List<String>> getClassMembers();
        bool isDepletionPanel();
    }

    public enum QcDepletionClasses
    {
        Depleted,
        Control
    }
}
