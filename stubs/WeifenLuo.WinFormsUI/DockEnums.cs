// Plain stand-in for the DockPanel Suite 1.x docking library so the project's code runs here:
// the states, areas and styles the project names, and the callback LoadFromXml hands persist strings to.
using System;

namespace WeifenLuo.WinFormsUI
{
    public enum DockState
    {
        Document,
        DockRightAutoHide
    }

    [Flags]
    public enum DockAreas
    {
        Float = 1,
        DockLeft = 2,
        DockRight = 4,
        Document = 8
    }

    public enum DocumentStyles
    {
        DockingWindow
    }

    public delegate DockContent DeserializeDockContent(string persistString);
}
