/*
 * An immutable set of enabled tools, held as a bit mask together with a spacing and a direction.
 * Bit i of Mask enables tool i, and CreateFromTools builds a mask covering the first n tools.
 * ComputeToolDeltas turns the mask and Distance into offsets measured from the first enabled tool.
 * ComputeGhostTransforms then turns each offset into a translation along the axis and in the sign
 * chosen by Dir. There are two equality tests: Equals compares every field, while IsEqual skips
 * Distance when both configs use tool 0 alone.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cam2d2 {
    public class ToolConfig {
        /// <summary>
        /// Count, FirstTool, LastTool, ComputeToolDeltas and ToString loop over this many bits,
        /// while IsToolOn tests bits 0 to 11 through fixed cases.
        /// </summary>
        internal static int MaxTools = 12;
        /// <summary>
        /// This is tool 0 only, with spacing 1, left to right. The fields are readonly, so Default
        /// hands this one instance to every caller.
        /// </summary>
        private static ToolConfig defaultConfig = new ToolConfig(1, 1, ToolDirection.LeftToRight);

        public readonly int Mask;
        public readonly double Distance;
        public readonly ToolDirection Dir;

        public ToolConfig(int mask, double distance, ToolDirection dir) {
            this.Mask = mask;
            this.Distance = distance;
            this.Dir = dir;
        }

        /// <summary>
        /// Distance is compared with Calc.Equals after mask and direction. It is skipped when both
        /// sides use only tool 0, since ComputeToolDeltas then yields a single 0 whatever the
        /// spacing.
        /// </summary>
        public bool IsEqual(ToolConfig t) {
            if (Mask != t.Mask) {
                return false;
            }
            if (Dir != t.Dir) {
                return false;
            }
            if (FirstToolOnly() && t.FirstToolOnly()) {
                return true;
            }
            if (!Calc.Equals(Distance, t.Distance)) {
                return false;
            }
            return true;
        }

        public ToolConfig(ToolConfig t) {
            this.Mask = t.Mask;
            this.Distance = t.Distance;
            this.Dir = t.Dir;
        }

        public static ToolConfig CreateFromTools(int tools, double distance, ToolDirection dir) {
            // This sets the lowest n bits. For example, 3 tools gives 2^3 - 1 = 7, enabling tools
            // 0, 1 and 2, while 0 tools gives an empty mask.
            int mask = (int)(Math.Pow(2, tools) - 1);
            return new ToolConfig(mask, distance, dir);
        }

        public static ToolConfig Default {
            get {
                return defaultConfig;
            }
        }

        /// <summary>
        /// Any index outside the range 0 to 11 returns false.
        /// </summary>
        public bool IsToolOn(int index) {
            switch (index) {
                case 0: return (Mask & 1) != 0;
                case 1: return (Mask & 2) != 0;
                case 2: return (Mask & 4) != 0;
                case 3: return (Mask & 8) != 0;
                case 4: return (Mask & 16) != 0;
                case 5: return (Mask & 32) != 0;
                case 6: return (Mask & 64) != 0;
                case 7: return (Mask & 128) != 0;
                case 8: return (Mask & 256) != 0;
                case 9: return (Mask & 512) != 0;
                case 10: return (Mask & 1024) != 0;
                case 11: return (Mask & 2048) != 0;
                default: return false;
            }
        }

        public bool FirstToolOnly() {
            return Count == 1 && IsToolOn(0);
        }

        /// <summary>
        /// Bits at MaxTools and above are not counted.
        /// </summary>
        public int Count {
            get {
                int count = 0;
                int tel = 1;
                for (int i = 0; i < MaxTools; i++) {
                    count = count + (((Mask & tel) != 0) ? 1 : 0);
                    tel <<= 1;
                }
                return count;
            }
        }

        /// <summary>
        /// This returns 0 when no tool is on, the same value as when tool 0 is first, so check
        /// Count where that difference matters.
        /// </summary>
        public int FirstTool {
            get {
                for (int i = 0; i < MaxTools; i++) {
                    if (IsToolOn(i)) {
                        return i;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// As with FirstTool, an empty mask gives 0 here.
        /// </summary>
        public int LastTool {
            get {
                for (int i = MaxTools - 1; i >= 0; i--) {
                    if (IsToolOn(i)) {
                        return i;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Offsets start at 0 on the first enabled bit and grow by Distance at every later
        /// position, whether that bit is enabled or not. For example, Mask 10 (bits 1 and 3) with
        /// Distance 50 gives 0 at bit 1, then 50 and 100, so the result is [0, 100]. The array
        /// always has Count entries.
        /// </summary>
        public double[] ComputeToolDeltas() {
            List<double> deltas = new List<double>();
            bool found = false;
            int tel = 1;
            double pos = 0.0;
            for (int i = 0; i < MaxTools; i++) {
                if (((Mask & tel) != 0)) {
                    found = true;
                    deltas.Add(pos);
                }
                if (found) {
                    pos += Distance;
                }
                tel <<= 1;
            }
            return deltas.ToArray();
        }

        public List<Matrix2d> ComputeGhostTransforms() {
            return new List<Matrix2d>(
                from delta in ComputeToolDeltas()
                select ComputeTransform(delta)
            );
        }

        /// <summary>
        /// Any Dir other than the four handled here gives a zero translation.
        /// </summary>
        private Matrix2d ComputeTransform(double delta) {
            double x = 0, y = 0;
            if (Dir == ToolDirection.LeftToRight) {
                x = delta;
            }
            if (Dir == ToolDirection.RightToLeft) {
                x = -delta;
            }
            if (Dir == ToolDirection.BottomToTop) {
                y = delta;
            }
            if (Dir == ToolDirection.TopToBottom) {
                y = -delta;
            }
            return Matrix2d.CreateTranslation(x, y);
        }

        /// <summary>
        /// Distance must agree within 0.000001, and an argument that is not a ToolConfig falls back
        /// to base.Equals.
        /// </summary>
        public override bool Equals(object obj) {

            ToolConfig t = obj as ToolConfig;
            if (t == null) {
                return base.Equals(obj);
            }
            if (Math.Abs(t.Distance - Distance) > 0.000001) {
                return false;
            }
            if (Mask != t.Mask) {
                return false;
            }
            if (Dir != t.Dir) {
                return false;
            }
            return true;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// This starts from the string returned by CAM.ap.tcv() and appends 1-based tool numbers,
        /// adding a dot once str no longer equals that prefix. So Mask 5 gives the prefix followed
        /// by 1.3.
        /// </summary>
        public override string ToString() {
            int tel = 1;
            string str = CAM.ap.tcv();
            for (int i = 0; i < MaxTools; i++) {
                if (((Mask & tel) != 0)) {
                    if (str != CAM.ap.tcv()) {
                        str += ".";
                    }
                    str += (i + 1).ToString();
                }
                tel <<= 1;
            }
            return str;
        }
    }

}
