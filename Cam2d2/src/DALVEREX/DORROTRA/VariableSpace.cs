using System;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A common ancestor to drawing, layer, and shape descriptions that allows assignment of simple properties
    /// and remembers if those properties were set. Simple properties are string, double, int, bool, enum and Point2d
    /// </summary>
    public class VariableSpace
    {
        Dictionary<string, Object> vars;   // contents
        protected Drawing drawing;
        public VariableSpace(Drawing owner) { vars = new Dictionary<string, object>(); drawing = owner; }

        /// <summary>
        /// Use this to create undo records with UndoableSetProperty, e.g. RecordPropertyChange("Drawing.CurrentLayer", layer0, layer1);
        /// Consult drawing for the actual property call (to undo or redo)
        /// </summary>
        /// <param name="propertyname">A long property path, including global name, e.g. "Drawing.o.history.active". 
        ///     only getter and setter are used, so it might as well not include the actual object)</param>
        /// <param name="oldvalue">A boxed old value</param>
        /// <param name="newvalue">A boxed new value. Only one of the values is set, the other is already set by the caller.</param>
        protected void RecordPropertyChange(string propertyname, object oldvalue, object newvalue)
        {
            // A value equal to the previous one records no undo step. A null old value is always
            // recorded.
            if (oldvalue != null && oldvalue.Equals(newvalue))
                return;
            // A null drawing means no undo is recorded; RawSetProperty uses this to suppress undo.
            if (drawing != null)
            {
                UndoableSetProperty u = new UndoableSetProperty(this, propertyname, oldvalue, newvalue);
                drawing.RecordUndo(u);
            }
        }

        /// <summary>
        /// Sets a property of this object bypassing undo recordings.
        /// </summary>
        /// <param name="propname">The name of an existing property.</param>
        /// <param name="val">Its new value.</param>
        protected internal void RawSetProperty(String propname, Object val)
        {
            Drawing tmp = drawing;
            // Clearing drawing makes any RecordPropertyChange in the setter a no-op. It is
            // restored on both the success and the failure path.
            drawing = null;
            try
            {
                Type ths = this.GetType();
                // An unknown property name is silently ignored.
                PropertyInfo ptyPI = ths.GetProperty(propname);
                if(ptyPI != null)
                    ptyPI.SetValue(this, val, null);
            }
            catch (Exception e)
            {
                drawing = tmp;
                // This rethrow resets the exception's stack trace to this frame.
                throw e;
            }
            drawing = tmp;
        }

        public virtual void WriteToXml(DIGWriterData wd, out XmlNode where, string varspacename)
        {
            Type t = this.GetType().UnderlyingSystemType;
            PropertyInfo[] pis = t.GetProperties();
            where = wd.Document.CreateElement(varspacename);
            wd.Root.AppendChild(where);
            foreach (PropertyInfo pi in pis)
            {
                object o = pi.GetValue(this, null);
                if (o is double) wd.WriteReal(where, pi.Name, (double)o);
                else if (o is int || o is Enum) wd.WriteInteger(where, pi.Name, (int)o);
                else if (o is bool) wd.WriteBool(where, pi.Name, (bool)o);
                else if (o is Point2d)
                {
                    double[] wr = new double[2];
                    wr[0] = ((Point2d)o).x; wr[1] = ((Point2d)o).y;
                    wd.WriteRealArray(where, pi.Name, wr);

                }
                else if (o is string) wd.WriteString(where, pi.Name, (string)o);
                else if (o != null) // object references
                {
                    // Warning: ANYONE who creates a type that has a 'DescriptionReference' property that is NOT a pointer to a VariableSpace is in big trouble
                    int objid = 0;
                    // References are written as ids from ObjectCache, so the referenced objects
                    // must be cached before this object is written. The DescriptionReference
                    // fallback maps an object to the id of what it points to.
                    if (wd.ObjectCache.ContainsKey(o))
                        objid = wd.ObjectCache[o];
                    else
                    {
                        PropertyInfo objpi = o.GetType().UnderlyingSystemType.GetProperty("DescriptionReference");
                        if (objpi != null)
                        {
                            object ptr = objpi.GetValue(o,null);
                            if (wd.ObjectCache.ContainsKey(ptr))
                                objid = wd.ObjectCache[ptr];
                        }
                    }
                    // Id 0 or an uncached reference writes nothing, so on reading the property
                    // keeps its current value.
                    if (objid > 0)
                        wd.WriteInteger(where,pi.Name,objid);
                }
            }
        }

        public virtual void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            if (where == null) return;
            Type t = this.GetType().UnderlyingSystemType;
            // Only properties present as child elements are set, and names not found on the type
            // are skipped.
            foreach (XmlNode prop in where.ChildNodes)
            {
                PropertyInfo pi = t.GetProperty(prop.Name);
                if (pi != null)
                {
                    if (pi.PropertyType == typeof(double))
                    {
                        double o = rd.ReadReal(where, prop.Name);
                        pi.SetValue(this, o, null);
                    }
                    else if (pi.PropertyType == typeof(int) || pi.PropertyType.BaseType == typeof(Enum))
                    {
                        int o = rd.ReadInteger(where, prop.Name);
                        pi.SetValue(this, o, null);
                    }
                    else if (pi.PropertyType == typeof(bool))
                    {
                        bool o = rd.ReadBool(where, prop.Name);
                        pi.SetValue(this, o, null);
                    }
                    else if (pi.PropertyType == typeof(Point2d))
                    {
                        double[] d = rd.ReadRealArray(where, prop.Name);
                        // Point values with other than two entries are ignored.
                        if (d != null && d.Length == 2)
                            pi.SetValue(this, new Point2d(d[0], d[1]), null);
                    }
                    else if (pi.PropertyType == typeof(string))
                    {
                        string o = rd.ReadString(where, prop.Name, null);
                        if (o != null)
                            pi.SetValue(this, o, null);
                    }
                    else 
                    {
                        // Any type not handled above is read as an object id, which must already
                        // be in rd.ObjectCache, so referenced objects must be read first.
                        int id = rd.ReadInteger(where, prop.Name);
                        if (rd.ObjectCache.ContainsKey(id))
                        {
                            object o = rd.ObjectCache[id];
                            pi.SetValue(this, o, null);
                        }
                        else
                            CoreAPI.EchoLine("DORROTRA WARNING: Property '" + prop.Name + "' in drawing has bad type. Dont know what this is.");
                    }
                }
            }

            
        }
    }
}
