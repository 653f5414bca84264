// Stand-in for AutoCAD's runtime (Autodesk.AutoCAD.Runtime): command and plug-in attributes,
// run-time classes and overrules, as far as the plug-ins call them. Not AutoCAD.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public class RXObject : IDisposable
    {
        static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();

        public static RXClass GetClass(Type type)
        {
            if (!classes.TryGetValue(type, out RXClass c)) classes[type] = c = new RXClass(type);
            return c;
        }

        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Only sets the flag here, whereas in AutoCAD disposing also releases the unmanaged object
        /// behind the wrapper.
        /// </summary>
        public void Dispose() { IsDisposed = true; }
    }

    /// <summary>A run-time class: the managed type and its DXF name.</summary>
    public class RXClass : RXObject
    {
        static readonly Dictionary<string, string> dxfNames = new Dictionary<string, string>
        {
            { "Polyline", "LWPOLYLINE" }, { "BlockReference", "INSERT" }, { "Line", "LINE" }, { "Circle", "CIRCLE" }
        };
        internal RXClass(Type type) { Type = type; }
        internal Type Type { get; }
        public string DxfName => dxfNames.TryGetValue(Type.Name, out string n) ? n : Type.Name.ToUpperInvariant();
    }

    public abstract class Overrule : RXObject
    {
        static readonly List<KeyValuePair<RXClass, Overrule>> registered = new List<KeyValuePair<RXClass, Overrule>>();

        /// <summary>
        /// Nothing in this stub reads this flag or calls a registered overrule, whereas in AutoCAD
        /// registered overrules act only while it is true.
        /// </summary>
        public static bool Overruling { get; set; }

        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtLast)
        {
            var entry = new KeyValuePair<RXClass, Overrule>(targetClass, overrule);
            if (addAtLast) registered.Add(entry); else registered.Insert(0, entry);
        }

        public static void RemoveOverrule(RXClass targetClass, Overrule overrule)
        {
            registered.Remove(new KeyValuePair<RXClass, Overrule>(targetClass, overrule));
        }

        /// <summary>Whether an overrule of the class overruleClass is registered for the subject's class.</summary>
        public static bool HasOverrule(RXObject overruledSubject, RXClass overruleClass)
        {
            return registered.Exists(e => e.Key == overruledSubject && overruleClass.Type.IsInstanceOfType(e.Value));
        }
    }
}
