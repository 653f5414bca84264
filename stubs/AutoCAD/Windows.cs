// Stand-ins for the parts of AutoCAD's API that the plug-ins only touch: the palette set (a WPF
// host, not shown here), Internal.Utils and the Colors namespace. Not AutoCAD.
using System.Drawing;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Windows
{
    public enum DockSides { None = 0 }

    /// <summary>Holds its settings; a WPF palette can't be shown on these machines.</summary>
    public class PaletteSet
    {
        public PaletteSet(string name) { Name = name; }
        public string Name { get; }
        public Size Size { get; set; }
        public bool Visible { get; set; }
        public DockSides DockEnabled { get; set; }
        public void AddVisual(string name, object control) { }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>The entity appended last to the drawing.</summary>
        public static ObjectId EntLast() => HostApplicationServices.WorkingDatabase.LastEntity;
        public static void SetFocusToDwgView() { }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>Stands for the namespace that the plug-ins name in using directives; nothing calls it.</summary>
    public sealed class Color { }
}
