/*
 * Holds one camera's calibration: a grid of XPoints by YPoints spanning XLength by YLength in
 * world units. MappedPoints gives each grid point's pixel position in the raw image. It also
 * stores the jig thickness and lens distance that Camera's thickness correction uses. The class
 * reads and writes the binary calibration file and exposes the ID as an IPv4 address when it is
 * one.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace CaldeRo
{
    public class CameraCalibration
    {
        public string ID;
        public int XPoints;
        public int YPoints;
        public double XLength;
        public double YLength;
        public double JigThickness;  
        public double LensDistance;
        /// <summary>
        /// WorldPoints is stored and saved alongside MappedPoints, but Camera's resampling reads
        /// only MappedPoints.
        /// </summary>
        public System.Drawing.PointF[,] WorldPoints;
        public System.Drawing.PointF[,] MappedPoints;
        /// <summary>
        /// False until the grid has been filled. While it is false, Camera refuses calibrated
        /// snapshots and Save writes zeros for every point.
        /// </summary>
        public bool HaveValidPoints;
        public string DisplayName;
        /// <summary>
        /// Name a camera gives first in its reply to a discovery broadcast ("name,ip"); the same
        /// name the legacy find message carries (FIND-DORROTRA-CAM in Camera).
        /// </summary>
        public static readonly string mfgName = "DORROTRA";

        public CameraCalibration(string camid,string displayName,int xcount,int ycount,double xlength,double ylength,double jigthickness,double lensDistance)
        {
            ID = camid;
            DisplayName = displayName;
            XPoints = xcount;
            YPoints = ycount;
            XLength = xlength;
            YLength = ylength;
            JigThickness = jigthickness;
            LensDistance = lensDistance;
            HaveValidPoints = false;          
            WorldPoints = new System.Drawing.PointF[XPoints,YPoints];
            MappedPoints = new System.Drawing.PointF[XPoints,YPoints];
        }

        /// <summary>
        /// Spacing between grid columns in world units: XLength 200 with XPoints 11 gives 20.
        /// </summary>
        public double DX { get { return XLength/(XPoints-1); } }

        public double DY { get { return YLength/(YPoints-1); } }

        /// <summary>
        /// Returns IPAddress.None when ID is not a dotted IPv4 string. Save stores that value and
        /// Load ignores it, so the saved ID is kept.
        /// </summary>
        public IPAddress IPAddress
        {
            get {
                if (!Camera.StringIsValidIP(ID))
                    return IPAddress.None;
                return IPAddress.Parse(ID);
            }
        }

        /// <summary>
        /// Maps unit-square coordinates bilinearly onto a quadrilateral, with x holding uv. The
        /// corner weights are (1-u)(1-v), u(1-v), (1-u)v and uv. For u 0.25 and v 0.5 they are
        /// 0.375, 0.125, 0.375 and 0.125. When u and v are both 0 the result is exactly lowLeft.
        /// </summary>
        public static System.Drawing.PointF UVMapQuad(float u, float v, System.Drawing.PointF lowLeft, System.Drawing.PointF lowRight, System.Drawing.PointF topLeft, System.Drawing.PointF topRight)
        {
            float x = v * u;
            float px = x * topRight.X + (v - x) * topLeft.X + (u - x) * lowRight.X + (x - v - u + 1) * lowLeft.X;
            float py = x * topRight.Y + (v - x) * topLeft.Y + (u - x) * lowRight.Y + (x - v - u + 1) * lowLeft.Y;

            return new System.Drawing.PointF(px, py);
        }

        /// <summary>
        /// File layout: ASCII "ICAM", Int32 version 3, length-prefixed ID and DisplayName, the grid
        /// counts, four doubles and the validity flag. Then come four doubles per point (world X,
        /// Y, mapped X, Y), x varying fastest within each y. Last are four IPv4 address bytes.
        /// </summary>
        public void Save(string filename)
        {
            System.IO.BinaryWriter fw = new System.IO.BinaryWriter(File.OpenWrite(filename));
            fw.Write(Encoding.ASCII.GetBytes("ICAM"));
            fw.Write(3); //Version
            fw.Write(ID);
            fw.Write(DisplayName);
            fw.Write(XPoints);
            fw.Write(YPoints);
            fw.Write(XLength);
            fw.Write(YLength);
            fw.Write(JigThickness);
            fw.Write(LensDistance);
            fw.Write(HaveValidPoints);
            
            for (int y=0;y<YPoints;y++)
                for (int x = 0; x < XPoints; x++)
                {
                    if (HaveValidPoints)
                    {
                        fw.Write((double)WorldPoints[x, y].X);
                        fw.Write((double)WorldPoints[x, y].Y);
                        fw.Write((double)MappedPoints[x, y].X);
                        fw.Write((double)MappedPoints[x, y].Y);
                    }
                    else
                    {
                        fw.Write(0.0);
                        fw.Write(0.0);
                        fw.Write(0.0);
                        fw.Write(0.0);
                    }           
                }

            // IPAddress gives either a parsed IPv4 address or None, and both are four bytes.
            byte[] ipadd = IPAddress.GetAddressBytes();
            if (ipadd.Length != 4)
                throw new Exception("Only IPv4 addresses supported");
            fw.Write(ipadd);
            fw.Close();
        }
        /// <summary>
        /// Rejects files below version 2. Version 2 files end after the grid, and version 3 adds
        /// the address bytes. Points are read as doubles and narrowed to float.
        /// </summary>
        public static CameraCalibration Load(string filename)
        {
            var fs = File.OpenRead(filename);
            System.IO.BinaryReader fr = new System.IO.BinaryReader(fs);
            try
            {
                string sign = Encoding.ASCII.GetString(fr.ReadBytes(4));
                int version = 0;
                if (sign == "ICAM")
                    version = fr.ReadInt32();
                else
                {
                    // Without the header the version stays 0, so the check below rejects the file.
                    fs.Seek(0, System.IO.SeekOrigin.Begin);
                    fr = new System.IO.BinaryReader(fs);
                }
                
                if (version < 2)
                    throw new Exception("Calibration file version must be above 2 version of this file is " + version.ToString());

                string camid = fr.ReadString();
                string displayName = fr.ReadString();
                int xcount = fr.ReadInt32();
                int ycount = fr.ReadInt32();
                double xlength = fr.ReadDouble();
                double ylength = fr.ReadDouble();
                double jigthickness = fr.ReadDouble();
                double lensDistance = fr.ReadDouble();
                bool haveValidPoints = fr.ReadBoolean();

                //Each grid point is stored as four doubles
                if (xcount < 0 || ycount < 0 || (long)xcount * ycount * 4 * sizeof(double) > fs.Length - fs.Position)
                    throw new Exception("Calibration file grid size " + xcount.ToString() + "x" + ycount.ToString() + " does not match the file length");

                CameraCalibration cc =  new CameraCalibration(camid,displayName,xcount,ycount,xlength,ylength,jigthickness,lensDistance);
                cc.HaveValidPoints = haveValidPoints;
                cc.WorldPoints = new System.Drawing.PointF[cc.XPoints, cc.YPoints];
                cc.MappedPoints = new System.Drawing.PointF[cc.XPoints, cc.YPoints];
                for (int y = 0; y < cc.YPoints; y++)
                    for (int x = 0; x < cc.XPoints; x++)
                    {

                        System.Drawing.PointF wp = new System.Drawing.PointF((float)fr.ReadDouble(), (float)fr.ReadDouble());
                        System.Drawing.PointF mp = new System.Drawing.PointF((float)fr.ReadDouble(), (float)fr.ReadDouble());
                        cc.WorldPoints[x,y] = wp;
                        cc.MappedPoints[x,y] = mp;
                    }

                if (version >= 3) //Read IP-address also
                {
                    IPAddress a = new IPAddress(fr.ReadBytes(4));
                    // An address of None means the ID was not an IP when saved, so the ID string
                    // read earlier is kept.
                    if (!a.Equals(IPAddress.None))
                        cc.ID = a.ToString();
                }

                return cc;
            }
            finally {
                fr.Close();
            }
        }


        /// <summary>
        /// Gives "Name (ID: id)", or " (ID: id)" with its leading space when there is no display
        /// name.
        /// </summary>
        public override string ToString()
        {
            string t = " (ID: " + ID + ")";
            if (string.IsNullOrWhiteSpace(DisplayName)) return t;
            return DisplayName + t;
        }
    }

}
