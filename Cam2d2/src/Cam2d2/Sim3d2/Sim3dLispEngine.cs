/*
 * Loads a head definition script into a Lisp engine and fills the given HeadUni from it. The
 * constructor first binds named integer constants and registers the script functions, then loads
 * the file, so the script can call them while it runs. The functions are static and reach the head
 * by casting the engine back to Sim3dLispEngine. One function adds a colored HeadUnit, and seven
 * write an origin and unit direction into matching head axis fields. After loading, a head without
 * a major or minor axis is rejected.
 */
using System;
using DORROTRA.ILISP;
using System.IO;
using System.Windows.Forms;
using devDept.Geometry;
using System.Drawing;

namespace Cam2d2.Sim3d2
{
    public class Sim3dLispEngine : DALVEREX.DORROTRA.CoreLisp
    {
        private HeadUni Head;

        public Sim3dLispEngine(HeadUni head, string headDirectory, string headName)
            : base()
        {
            this.Head = head;

            // NOTE: if these grow, use a CONSTS switch
            // constants for BDEF.DALVEREX file
            this[ad.ajm.vas()] = 0;
            this[ad.ajm.vat()] = 1;
            this[ad.ajm.vau()] = 2;
            this[ad.ajm.vav()] = 4;
            this[ad.ajm.vaw()] = 8;

            this[ad.ajm.vax()] = 2;
            this[ad.ajm.vay()] = 2;
            this[ad.ajm.vaz()] = 2;

            // constants for state file
            this[ad.ajm.vba()] = 0x400;//CUTON;
            this[ad.ajm.vbb()] = 0x80;//NOCOLLISION;
            this[ad.ajm.vbc()] = 0x100;//POSROT
            this[ad.ajm.vbd()] = 0x200;//DEVSUBMINOR3

            this.Defun(ad.ajm.vbe(), LispUNIT);

            this.Defun(ad.ajm.vbf(), LispMAJAX);
            this.Defun(ad.ajm.vbg(), LispMINAX);
            this.Defun(ad.ajm.vbh(), LispMINAX2);
            this.Defun(ad.ajm.vbi(), LispMINAX3);
            this.Defun(ad.ajm.vbj(), LispMINAX4);
            this.Defun(ad.ajm.vbk(), LispMINAX5);
            this.Defun(ad.ajm.vbl(), LispMINAX6);

            // load bdef file
            if (!Directory.Exists(headDirectory))
            {
                throw new Exception(ad.ajm.vbm());
            }
            // Setting the process-wide current directory makes the relative file name resolve
            // inside the head directory, and the change stays in effect after the constructor
            // returns.
            Environment.CurrentDirectory = headDirectory;
            this.Load(headName + ad.ajm.fhb());
            
            // error checking
            if (this.Head.MajorAxis == null)
            {
                throw new Exception(ad.ajm.vbn() + headName + ad.ajm.vbo());
            }
            if (this.Head.MinorAxis == null)
            {
                throw new Exception(ad.ajm.vbn() + headName + ad.ajm.vbp());
            }
        }

        /// <summary>
        /// Reads the next argument; a null argument gives null, otherwise it must be a list of
        /// exactly three numbers, and CheckArgSentinel rejects a longer list, so (1 2 3) becomes
        /// Point3D(1,2,3).
        /// </summary>
        private static Point3D Get3dPoint(LispEngine L, ref Cons args)
        {
            object o = null;

            L.GetArg(ref args, ref o, true);
            if (o == null)
            {
                return null;
            }

            Cons list = o as Cons;
            if (list == null)
            {
                Errors.BadArgumentType(L, ad.ajm.vbq(), o);
            }

            double x = 0.0;
            double y = 0.0;
            double z = 0.0;

            L.GetNumberArg(ref list, ref x);
            L.GetNumberArg(ref list, ref y);
            L.GetNumberArg(ref list, ref z);
            L.CheckArgSentinel(list);

            Point3D p = new Point3D(x, y, z);

            return p;
        }

        /// <summary>
        /// Same parsing as Get3dPoint, then scaled to length one, so (0 0 2) becomes (0,0,1); null
        /// passes through as null.
        /// </summary>
        private static Vector3D Get3dUnitVector(LispEngine L, ref Cons args)
        {
            Point3D p = Get3dPoint(L, ref args);

            if (p == null)
            {
                return null;
            }

            Vector3D v = new Vector3D(p.X, p.Y, p.Z);
            v.Normalize();

            return v;
        }

        /// <summary>
        /// Sets up a head unit and adds it to the head.
        /// 
        /// (UNIT name flags (x y z) (r g b)) ; rotation position only when flags hold POSROT
        /// </summary>
        private static object LispUNIT(LispEngine L, Cons args)
        {
            string name = null;
            L.GetStringArg(ref args, ref name);

            int f = 0;
            L.GetIntArg(ref args, ref f);
            UnitFlags flags = (UnitFlags)f;
            // The rotation position is read only when the flags hold PosRot, so without that bit
            // the next list is taken as the color and rotpos stays at the origin.
            Point3D rotpos = Point3D.Origin;
            if (flags.HasFlag(UnitFlags.PosRot))
                rotpos = Get3dPoint(L, ref args);

            Point3D rgb = Get3dPoint(L, ref args);

            // color components are given between 0 and 1 and clamped to 0..255
            int red = (int)Math.Max(Math.Min(rgb.X * 255.0, 255.0), 0.0);
            int green = (int)Math.Max(Math.Min(rgb.Y * 255.0, 255.0), 0.0);
            int blue = (int)Math.Max(Math.Min(rgb.Z * 255.0, 255.0), 0.0);

            // Alpha is fixed at 255; rgb (0.5 1.2 -0.1) gives 127, 255 and 0, since 127.5 is
            // truncated by the int cast.
            Color c = Color.FromArgb(255, red, green, blue);

            HeadUnit hu = new HeadUnit(name, flags, rotpos, c);

            (L as Sim3dLispEngine).Head.Units.Add(hu);

            // The new unit is also returned, so the script expression evaluates to it.
            return hu;
        }

        /// <summary>
        /// Writes through the ref parameters straight into the head's fields; the call form is
        /// (origin-list direction-list), extra arguments are rejected, and the script sees null as
        /// the result.
        /// </summary>
        private static object ReadAxisHelper(LispEngine L, Cons args, ref Point3D org, ref Vector3D axis)
        {
            org = Get3dPoint(L, ref args);
            axis = Get3dUnitVector(L, ref args);
            L.CheckArgSentinel(args);
            return null;
        }

        /// <summary>
        /// Each axis function passes a different origin and direction field pair to the same
        /// helper, so calling one twice keeps only the last values.
        /// </summary>
        private static object LispMAJAX(LispEngine L, Cons args)
        
		{
            return ReadAxisHelper(L, args, ref (L as Sim3dLispEngine).Head.MajorOrg, ref (L as Sim3dLispEngine).Head.MajorAxis);
        }

        private static object LispMINAX(LispEngine L, Cons args)
        {
            return ReadAxisHelper(L, args, ref (L as Sim3dLispEngine).Head.MinorOrg, ref (L as Sim3dLispEngine).Head.MinorAxis);
        }

        private static object LispMINAX2(LispEngine L, Cons args)
        {
            return ReadAxisHelper(L, args, ref (L as Sim3dLispEngine).Head.MinorOrg2, ref (L as Sim3dLispEngine).Head.MinorAxis2);
        }

        private static object LispMINAX3(LispEngine L, Cons args)
        {
            return ReadAxisHelper(L, args, ref (L as Sim3dLispEngine).Head.MinorOrg3, ref (L as Sim3dLispEngine).Head.MinorAxis3);
        }

        private static object LispMINAX4(LispEngine L, Cons args)
        {
            return ReadAxisHelper(L, args, ref (L as Sim3dLispEngine).Head.MinorOrg4, ref (L as Sim3dLispEngine).Head.MinorAxis4);
        }

        private static object LispMINAX5(LispEngine L, Cons args)
        {
            return ReadAxisHelper(L, args, ref (L as Sim3dLispEngine).Head.MinorOrg5, ref (L as Sim3dLispEngine).Head.MinorAxis5);
        }

        private static object LispMINAX6(LispEngine L, Cons args)
        {
            return ReadAxisHelper(L, args, ref (L as Sim3dLispEngine).Head.MinorOrg6, ref (L as Sim3dLispEngine).Head.MinorAxis6);
        }
    }
}
