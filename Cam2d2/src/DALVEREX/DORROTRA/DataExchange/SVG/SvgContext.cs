/*
 * Tracks the state needed while rendering an SVG document: the root viewport metrics computed at
 * construction, the DPI used for unit conversion, the text data, and a stack of scopes with the
 * innermost scope first. Push and Pop must be paired on the same target: Push applies an object's
 * transform and clip path to the target and records in an SvgContextScope which ones it applied,
 * and Pop undoes exactly those, clip first, then removes the scope. Attribute lookups walk the
 * stack from the innermost object to the outermost, so a value set on an ancestor is inherited by
 * its children. ToPixels converts lengths to pixels and ToRadians converts angles.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    /// <summary>
    /// Current Context of rendering, to resolve things like viewport sizes,
    /// transformation matrices etc.
    /// </summary>
    public class SvgContext
    {
        /// <summary>
        /// Root viewport size and mapping, filled in by ComputeSvgMetrics in the constructor;
        /// ToPixels takes percentages from ViewBox.
        /// </summary>
        public double Width, Height;
        public Extents2d ViewBox;
        public Matrix2d ViewportTransform;
        /// <summary>
        /// Replaced by the constructor argument; ToPixels reads it for absolute units.
        /// </summary>
        public double DPI = 96;
        public readonly SvgDocument Document;
        /// <summary>
        /// Execution stack, to track current transformation matrices.
        /// </summary>
        private LinkedList<SvgContextScope> execStack = new LinkedList<SvgContextScope>();
        /// <summary>
        /// Replaced by the constructor argument.
        /// </summary>
        public SvgTextData TextData = new SvgTextData();
        public readonly bool FlipY;
        public readonly SvgTarget Target;

        /// <summary>
        /// A context for drawing the document into the drawing: y flipped to point up.
        /// </summary>
        public SvgContext(SvgDocument doc, SvgTarget target, double pixelsPerInch, SvgTextData textData)
            : this(doc, target, true, pixelsPerInch, textData)
        {
        }

        /// <summary>
        /// DPI is assigned before ComputeSvgMetrics runs, because the width and height it resolves
        /// pass through ToPixels, which reads DPI for units such as mm or in.
        /// </summary>
        public SvgContext(SvgDocument doc, SvgTarget target, bool flipy, double dpi, SvgTextData textData)
        {
            this.Document = doc;
            this.DPI = dpi;
            this.FlipY = flipy;
            this.Target = target;
            this.TextData = textData;
            ComputeSvgMetrics(doc, flipy, false,out this.ViewportTransform, out this.ViewBox, out this.Width, out this.Height);
        }

        public static void NewSubContext(SvgContext parent)
        {
            var ctx = new SvgContext(parent.Document, parent.Target, false, parent.DPI, parent.TextData);
        }

        /// <summary>
        /// For symbol and svg objects, what is the aspect ratio and view?
        /// </summary>
        /// <param name="svgobj">SVG element</param>
        /// <param name="flipy">Apply a flip to the transform.</param>
        /// <param name="usexy">Apply the x and y offsets of the element.</param>
        /// <param name="vptransform">Viewport Transform</param>
        /// <param name="viewbox">View Box</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public void ComputeSvgMetrics(SvgObject svgobj, bool flipy, bool usexy, 
            out Matrix2d vptransform, out Extents2d viewbox, out double width, out double height)
        {
            var doc = svgobj.Document;
            // The object is pushed as a temporary scope so that the width, height, x and y lookups
            // below resolve from it and from the enclosing scopes; it is removed again before the
            // sizes are worked out.
            execStack.AddFirst(new SvgContextScope(svgobj, false, false));
            // The viewBox is read only from this object's own attributes and is not inherited
            // through the stack.
            bool hasviewbox = doc.TryGetViewBox(svgobj, out viewbox);
            // A missing width or height gives false and 0, through the double.MinValue sentinel
            // used in SvgDocument.
            bool haswidth = doc.TryGetWidth(this, "width", out width);
            bool hasheight = doc.TryGetHeight(this, "height", out height);
            double x = 0, y = 0;
            if (usexy)
            {
                doc.TryGetWidth(this, "x", out x);
                doc.TryGetHeight(this, "y", out y);
            }
            execStack.RemoveFirst();

            // Supply default values if width or height is not given.
            if (!haswidth || !hasheight)
            {
                // With width or height missing and no viewBox, there is nothing to size the
                // viewport from, so this throws. Otherwise the missing side takes the viewBox
                // size: viewBox "0 0 100 50" with width 200 and no height gives height 50.
                if (!hasviewbox)
                {
                    throw new Exception("if height or width parameter is missing, a viewbox is required");
                }
                else
                {
                    if (!haswidth)
                        width = viewbox.Width;
                    if (!hasheight)
                        height = viewbox.Height;
                }
            }
            else
            {
                // Assume a unit transform, if there's no viewbox
                if (!hasviewbox)
                    viewbox = new Extents2d(0, 0, width, height);
            }

            // Force-fit the SVG data into the viewport
            vptransform = Matrix2d.CreateTranslation(-viewbox.Left, -viewbox.Bottom)
                * Matrix2d.CreateScaling(width / viewbox.Width, height / viewbox.Height);
            // The scale factors map the viewBox onto the viewport; a width of 200 over a viewBox
            // width of 100 gives 2 on x. The flip mirrors y and shifts by height, so the viewport
            // still spans 0 to height with y pointing the other way.
            if (flipy)
            {
                // flip the y axis
                vptransform = vptransform * Matrix2d.CreateScaling(1, -1) * Matrix2d.CreateTranslation(0, height);
            }
            // x and y, which are resolved only when usexy is set, shift the fitted viewport as the
            // last step.
            if (usexy)
            {
                vptransform = vptransform * Matrix2d.CreateTranslation(x, y);
            }
        }

        /// <summary>
        /// Applies obj's transform and clip path to the target and pushes a scope for obj; every
        /// call must be followed by a Pop on the same target. SvgDocument and SvgGroup pass
        /// applyClipPath as false when they compute bounding boxes.
        /// </summary>
        public void Push(SvgObject obj, SvgTarget target, bool applyClipPath = true)
        {
            var backtrans = target.Transform;

            SvgPathGeometry clip = null;
            bool poptrans = false;

            // Check if this object has a transformation matrix
            // the transformation matrix has an effect on anything inside this group.
            string transformstr;
            if (obj.Attributes.TryGetValue("transform", out transformstr))
            {
                var matx = SvgObjectParser.ParseTransform(transformstr);
                // poptrans records that Pop must undo this push.
                target.PushTransform(matx, true);
                poptrans = true;
            }

            // Check if this object has a clip-path attribute
            // the clip path is not inheritable, so is only applied to the object's children,
            // which is like a new context.
            if (!(target is SvgTargetCollector) && applyClipPath)
            {
                // Collector targets skip clipping entirely. This also keeps the bounding-box
                // render below from entering this branch again, since that render draws into an
                // SvgTargetCollector.
                string clippathstr;
                if (obj.Attributes.TryGetValue("clip-path", out clippathstr))
                {
                    // "none" turns clipping off; any other value must name an SvgClipPath, for
                    // example "url(#c1)" or "#c1", or this throws.
                    if (clippathstr != "none")
                    {
                        SvgObject clippathobj;
                        if (!this.Document.TryGetNamedObject(clippathstr, out clippathobj) || !(clippathobj is SvgClipPath clippath))
                        {
                            throw new Exception("Bad (non existent?) ClipPath object specified in clip-path attribute");
                        }
                        else
                        {
                            // The clip path's outline is gathered as path geometry in a fresh,
                            // unflipped context instead of being drawn onto the real target.
                            var targetcollector = new SvgTargetCollector(SvgCollectFlags.Path);
                            clippath.ForceRender(targetcollector, new SvgContext(this.Document, target, false, this.DPI, this.TextData));
                            clip = targetcollector.Path;

                            // Transform the clip path by the appropriate coordinates for clipPathUnits
                            if (clippath.Attributes.TryGetValue("clipPathUnits", out string clippathunits))
                            {
                                // Any value other than userSpaceOnUse scales the collected path
                                // to the object's bounding box; an empty bounding box leaves it
                                // unchanged.
                                var userspace = clippathunits == "userSpaceOnUse";
                                if (!userspace)
                                {
                                    var box = new SvgTargetCollector(SvgCollectFlags.BoundingBox);
                                    // obj itself is rendered into a bounding-box collector to get
                                    // the box that the clip coordinates are scaled to.
                                    obj.Render(box, new SvgContext(this.Document, this.Target, false, this.DPI, TextData));
                                    var extents = box.Box;
                                    if (extents.Valid)
                                    {
                                        clip = clip.GetTransformed(Matrix2d.CreateScaling(extents.Width, extents.Height) * Matrix2d.CreateTranslation(extents.Left, extents.Bottom));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Add the scope
            var scope = new SvgContextScope(obj, poptrans, clip != null);
            // The scope's flags tell Pop what to undo: the clip, if any, and then the transform,
            // in the reverse of the order in which they were pushed.
            execStack.AddFirst(scope);
            if (clip != null)
            {
                target.PushClip(clip);
            }
        }

        /// <summary>
        /// Needs a scope on the stack from Push or PushScope. It undoes only what the top scope's
        /// flags record, popping the clip before the transform.
        /// </summary>
        public void Pop(SvgTarget target)
        {
            if (execStack.First.Value.PopClip)
            {
                target.PopClip();
            }
            if (execStack.First.Value.PopTransform)
            {
                target.PopTransform();
            }
            execStack.RemoveFirst();
        }

        /// <summary>
        /// Walks the scopes innermost first and returns the first match, so a child's own attribute
        /// wins over an ancestor's. A missing key returns _default, or throws when _default is
        /// null; with a default of "", a missing attribute and an empty one look the same to
        /// callers.
        /// </summary>
        public string ResolveString(string key, string _default = null)
        {
            foreach (var item in this.execStack)
            {
                if (item.TryGetAttrib(key, out string val))
                {
                    return val;
                }
            }
            if (_default != null)
                return _default;
            throw new Exception("required attribute unresolved: " + key);
        }

        /// <summary>
        /// Splits a value at its last digit, '-' or '.': "12.5mm" gives 12.5 and "mm", "50%" gives
        /// 50 and "%", and "1e3" gives 1000 with no unit. Returns false when the key is missing or
        /// empty, when the value has none of those characters, or when the number part does not
        /// parse.
        /// </summary>
        private bool ResolveNumberUnits(string key, out double num, out string units)
        {
            num = 0;
            units = "";
            var valUnits = ResolveString(key, "");
            if (valUnits == "")
            {
                return false;
            }
            var brk = valUnits.LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '-', '.' });
            if (brk >= 0)
            {
                var valn = valUnits.Substring(0, brk + 1);
                units = valUnits.Substring(brk + 1);
                if (!double.TryParse(valn, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
                {
                    return false;
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// A missing or empty attribute gives _default; a value that is present but is not a plain
        /// number, such as one with a unit, throws.
        /// </summary>
        public double ResolveNumber(string key, double _default)
        {
            var value = ResolveString(key, "");
            if (value == "")
                return _default;
            else if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            else
            {
                throw new Exception("failed to parse numeric value for: " + key);
            }
        }

        /// <summary>
        /// Percentages are taken from the ViewBox width. A missing or unparsable value returns
        /// _default, or throws when no default is given.
        /// </summary>
        public double ResolveXCoord(string key, double? _default = null)
        {
            if (!ResolveNumberUnits(key, out double num, out string unit))
            {
                if (_default.HasValue)
                    return _default.Value;
                else
                    throw new Exception("required attribute unresolved: " + key);
            }
            return this.ToPixels(num,unit, UnitDirection.Horizontal, null);
        }
        /// <summary>
        /// Same as ResolveXCoord, except that percentages are taken from the ViewBox height.
        /// </summary>
        public double ResolveYCoord(string key, double? _default = null)
        {
            if (!ResolveNumberUnits(key, out double num, out string unit))
            {
                if (_default.HasValue)
                    return _default.Value;
                else
                    throw new Exception("required attribute unresolved: " + key);
            }
            return this.ToPixels(num, unit, UnitDirection.Vertical, null);
        }

        /// <summary>
        /// Percentages use lengthForPercent when it is given, and otherwise the larger side of the
        /// ViewBox.
        /// </summary>
        public double ResolveLength(string key, double? _default = null, double? lengthForPercent = null)
        {
            if (!ResolveNumberUnits(key, out double num, out string unit))
            {
                if (_default.HasValue)
                    return _default.Value;
                else
                    throw new Exception("required attribute unresolved: " + key);
            }
            return this.ToPixels(num, unit, UnitDirection.Any, lengthForPercent);
        }

        /// <summary>
        /// Unlike the overload with a default, a missing attribute throws inside ResolveString, and
        /// an unparsable one throws here.
        /// </summary>
        public double ResolveNumber(string key)
        {
            var value = ResolveString(key, null);
            if (value == null)
                throw new Exception("required attribute unresolved: " + key);
            else if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            else
            {
                throw new Exception("failed to parse numeric value for: " + key);
            }
        }

        /// <summary>
        /// Unitless numbers and "px" are returned as-is, while "in" is multiplied by DPI, e.g. "2mm" at 96
        /// DPI gives 2 / 25.4 * 96 ≈ 7.56.
        /// </summary>
        public double ToPixels(double value, string valueUnit, UnitDirection unidir, double? lengthForPercent)
        {
            switch (valueUnit)
            {
                case "":
                case "px":
                    return value;
                case "in":
                    return value * DPI;
                case "mm":
                    return value / 25.4 * DPI;
                case "cm":
                    return value / 2.54 * DPI;
                // An inch holds 72 points or 6 picas, so 12pt at 96 DPI gives 16.
                case "pt":
                    return value * DPI / 72.0;
                case "pc":
                    return value * DPI / 6.0;
                case "em":
                    throw new Exception("ems not supported");
                // ex is rejected with the same message as em.
                case "ex":
                    throw new Exception("ems not supported");
                case "%":
                    // An explicit reference length takes precedence. Otherwise 50% in the
                    // horizontal direction with a ViewBox width of 200 gives 100, and direction
                    // Any uses the larger side.
                    if (lengthForPercent.HasValue)
                    {
                        return lengthForPercent.Value * (value / 100.0);
                    }
                    else
                    {
                        if (unidir == UnitDirection.Horizontal)
                            return ViewBox.Width * (value / 100.0);
                        else if (unidir == UnitDirection.Vertical)
                            return ViewBox.Height * (value / 100.0);
                        else
                            return Math.Max(ViewBox.Width, ViewBox.Height) * (value/100.0);
                    }
                        
                // Any other unit throws, including upper-case spellings, since the matching is
                // case-sensitive.
                default:
                    throw new Exception(valueUnit + " is not supported");
            }
        }
        /// <summary>
        /// Unitless values are degrees; 90, 100grad and 0.25turn all give π/2. Other units throw.
        /// </summary>
        public double ToRadians(double value, string valueUnit)
        {
            switch (valueUnit)
            {
                case "":
                case "deg":
                    return value * Math.PI / 180.0;
                case "rad":
                    return value;
                case "grad":
                    return value * Math.PI / 200.0;
                case "turn":
                    return Math.PI * 2 * value;
                 default:
                    throw new Exception(valueUnit + " cannot be converted to radians");
            }
        }

        /// <summary>
        /// Adds a scope without touching the target, so the later Pop undoes only what the scope's
        /// flags record.
        /// </summary>
        internal void PushScope(SvgContextScope scope)
        {
            execStack.AddFirst(scope);
        }
    }

    /// <summary>
    /// One entry of the SvgContext stack: the object whose attributes are visible at this level,
    /// and the flags that tell Pop whether to pop a transform and a clip from the target.
    /// </summary>
    public class SvgContextScope
    {
        public readonly SvgObject Obj;
        public bool PopTransform, PopClip;

        public SvgContextScope(SvgObject node, bool popTrans, bool popClip)
        {
            this.Obj = node;
            this.PopTransform = popTrans;
            this.PopClip = popClip;
        }

        /// <summary>
        /// Looks only at this object's own attributes; inheritance comes from
        /// SvgContext.ResolveString walking several scopes.
        /// </summary>
        public bool TryGetAttrib(string key, out string value)
        {
            return Obj.Attributes.TryGetValue(key, out value);
        }
    }
}
