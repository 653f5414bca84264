using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using System;

namespace SymeTec
{
    /// <summary>
    /// Registers the "Okvir" snap mode on load. The static helpers switch that mode and the snap
    /// overrule at run time.
    /// </summary>
    public class CustomOSnapApp : IExtensionApplication
    {
        // record our CustomObjectSnapModes for unregistering later
        CustomObjectSnapMode _mode;
        CustomObjectSnapMode _emode;

        ExtentsOsnapInfo _info = new ExtentsOsnapInfo();
        ExtentsGlyph _glyph = new ExtentsGlyph();

        ExtentsOsnapInfo _einfo = new ExtentsOsnapInfo();
        ExtentsGlyph _eglyph = new ExtentsGlyph();

        // We need just a single overrule instance for all the operations

        public void Initialize() // custom OSnap
        {
            // only creates the mode and registers it
            _emode = new CustomObjectSnapMode("Okvir", // this is used to activate the Osnap
                    "Okvir", // this is used in OSNAP dialog options
                    "Okvir objekta",
                    _eglyph); // specify the glyph class

            // add the info – points calculated from the geometric extents
            _emode.ApplyToEntityType(RXObject.GetClass(typeof(Polyline)),
                new AddObjectSnapInfo(_einfo.SnapInfoPolyline));
        }
        /// <summary>
        /// Checks the current state first, so turning on an active mode or turning off an inactive
        /// one does nothing.
        /// </summary>
        public static void Turn(bool onoff)
        {
            if (onoff)
            {
                if (!CustomObjectSnapMode.IsActive("_Okvir"))
                    CustomObjectSnapMode.Activate("_Okvir");
            }
            else
            {
                if (CustomObjectSnapMode.IsActive("_Okvir"))
                    CustomObjectSnapMode.Deactivate("_Okvir");
            }
        }

        public void Terminate()
        {
            // deregister (but no need to dispose() )
            CustomObjectSnapMode.Deactivate("_Okvir");
        }

        const string regAppName = "ObveRo";

        // only one overrule for all operations
        static OSOverrule _osOverrule;

        /// <summary>
        /// Keeps at most one overrule instance. Repeated "on" calls reuse it and register it only
        /// once. The "off" call removes it by the class passed in, so pass the same type both
        /// times.
        /// </summary>
        public static void ToggleOverruling(bool on, Type tip)
        {
            if (on)
            {
                if (_osOverrule == null)
                { // and add the overrule instance
                    _osOverrule = new OSOverrule();
                    Overrule.AddOverrule(RXObject.GetClass(tip),
                        _osOverrule, false);
                }
                // and turn it on
                Overrule.Overruling = true;
            }
            else
            {
                // remove and dispose the overrule
                if (_osOverrule != null)
                {
                    Overrule.RemoveOverrule(RXObject.GetClass(tip),
                                             _osOverrule);
                    // Disposing and clearing the field lets a later "on" call create and register
                    // a new instance.
                    _osOverrule.Dispose();
                    _osOverrule = null;
                }
            }
        }

        // an overrule class for object snaps which inherits
        // from OsnapOverrule class
        public class OSOverrule : OsnapOverrule
        {
            public OSOverrule() : base() { }

            /// <summary>
            /// Adding no points here means entities of the overruled type give no snap points while
            /// overruling is on.
            /// </summary>
            public override void GetObjectSnapPoints(Entity ent,
                ObjectSnapModes mode,
                IntPtr gsm,
                Point3d pick,
                Point3d last,
                Matrix3d view,
                Point3dCollection snap,
                IntegerCollection geomIds)
            {
            }

            public override void GetObjectSnapPoints(Entity ent,
               ObjectSnapModes mode,
               IntPtr gsm,
               Point3d pick,
               Point3d last,
               Matrix3d view,
               Point3dCollection snaps,
               IntegerCollection geomIds,
               Matrix3d insertion)
            {
            }

            /// <summary>
            /// Returning false keeps snapping from reaching into the entity's contents.
            /// </summary>
            public override bool IsContentSnappable(Entity entity)
            {
                return false;
            }
        }
    }
}
