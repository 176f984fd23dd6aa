/*
 * Captures a camera frame and, on request, resamples it through a calibration grid into a
 * rectified image. TakeSnapshot gets a bitmap in one of two ways: over HTTP from a path-like ID,
 * or from a TCP image server. The server's address comes from the ID itself or from UDP discovery.
 * GetCalibratedImageAndDispose converts the bitmap to a CameraPicture, disposes it, and may hand
 * the picture to GetCalibratedImageFromRawImage. That method scales the mapped grid for sheet
 * thickness, sizes the output from the grid's pixel span, and builds each output pixel by locating
 * its grid cell, mapping it with UVMapQuad and blending four source pixels with RGBLerp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace CaldeRo
{
    public static class Camera
    {
        /// <summary>
        /// On any fetch failure it shows a message box and returns null. The scale factors come
        /// back as world units per output pixel and stay 1 when do_calibrate is false. The finally
        /// block restores the default cursor on every return path.
        /// </summary>
        public static CameraPicture TakeSnapshot(CameraCalibration caliber, System.Drawing.PointF inspos,double sheetThickness, bool do_calibrate, out double scalefactorx, out double scalefactory)
        {
            try
            {
                string id = caliber.ID;
                scalefactorx = scalefactory = 1;

                System.Net.IPEndPoint target;
                System.Drawing.Bitmap bmp = null;

                if (id.Contains("/") || id.Contains("\\")) //Fetch directly from given path
                {
                    try
                    {
                        WebClient wc = new WebClient();
                        var image_bin = wc.DownloadData("http://" + id);
                        var sr = new MemoryStream(image_bin);
                        var loaded = System.Drawing.Image.FromStream(sr) as System.Drawing.Bitmap;
                        if (loaded == null)
                            throw new Exception("No valid bitmap data fetched from camera");
                        // Copying into a new Bitmap detaches the image from the MemoryStream,
                        // because a GDI+ image loaded from a stream needs that stream for its
                        // lifetime. Only after the copy can both be disposed.
                        bmp = new System.Drawing.Bitmap(loaded);
                        loaded.Dispose();
                        sr.Dispose();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error fetching from camera " + id + " : "+ex.Message);
                        return null;
                    }
                }
                else 
                {
                    if (StringIsValidIP(id))
                    {
                        var ip = System.Net.IPAddress.Parse(id);
                        // RequestImage ignores this endpoint's port. It uses only the address and
                        // always connects to port 1646.
                        target = new IPEndPoint(ip, 1645);

                    }
                    else
                    {
                        // The ID is not a dotted IPv4 string, so it is resolved by network
                        // discovery. Null means no camera answered in time.
                        target = FindCameraIPFromUUID(id);
                        if (target == null)
                        {
                            MessageBox.Show("Unable to locate camera");
                            return null;
                        }
                    }

                    // The command string goes to the server unchanged. The reply is the encoded
                    // image followed by a terminator.
                    bmp = RequestImage(target, "/opt/vc/bin/raspistill -t 1 -o -");
                    if (bmp == null) return null;
                }

                // These are reset before the call because the calibrated path overwrites them
                // through its out parameters, while the uncalibrated path leaves them as passed.
                scalefactorx = 1;
                scalefactory = 1;
                return GetCalibratedImageAndDispose(caliber, bmp, ref inspos, sheetThickness, do_calibrate, ref scalefactorx, ref scalefactory);
            }
            finally { Cursor.Current = Cursors.Default; }
            
        }

        public static bool StringIsValidIP(string strIP)
        {
            if (string.IsNullOrWhiteSpace(strIP)) return false;
            if (!char.IsNumber(strIP[0])) return false;
            string[] octets = strIP.Split('.');
            if (octets.Length != 4) return false;
            short MaxValueFor8Bits = 255;
            foreach (string octet in octets)
            {
                if (octet.Length > 3) return false;
                int val;
                if (!int.TryParse(octet, out val)) return false;
                if (val > MaxValueFor8Bits) return false;
            }
            return true;
        }

        internal static IPEndPoint FindCameraIPFromUUID(string uuid) //Send limited broadcast with the id, individual cameras listen to it and response if it matches
        {
            
            try
            {
                if (!uuid.Contains("@")) //We may have given the full legacy name of the camera, using new autoconfig only uuid is assumed (legacy tolerance)
                {
                    UdpClient udpc = new UdpClient() { Client = { ReceiveTimeout = 5000 } };
                    var ep = new IPEndPoint(IPAddress.Broadcast, 1645);
                    byte[] find_msg;
                    // An empty ID sends a generic find message that any camera may answer, so the
                    // first responder wins.
                    if (string.IsNullOrEmpty(uuid))
                        find_msg = Encoding.ASCII.GetBytes("FIND-DORROTRA-CAM");
                    else
                        find_msg = Encoding.ASCII.GetBytes("FIND-CAM-" + uuid);
                    udpc.Send(find_msg, find_msg.Length, ep);
                    // Receive overwrites ep with the replying sender's address and port, and that
                    // is the value returned. The reply content is ignored.
                    udpc.Receive(ref ep);
                    udpc.Close();
                    return ep;
                }
                var result = SendBroadcast("FIND-CAM-" + uuid);
                if (result.Count <= 0) return null;
                // Dictionary enumeration order is unspecified, so with several responders this
                // code does not define which endpoint is returned.
                foreach (var k in result) return k.Value;
                return null;
            }
            catch (System.Net.Sockets.SocketException)
            {              
                return null;
            }
        }

        public static UdpClient GetUdpMulticastClient(out IPEndPoint remoteep)
        {
            var client = new UdpClient();
            IPAddress multicastaddress = IPAddress.Parse("225.25.25.25");
            client.JoinMulticastGroup(multicastaddress);
            remoteep = new IPEndPoint(multicastaddress, 2525);
            client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 5);
            var nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach(var nic in nics)
            {
                var prop = nic.GetIPProperties();
                bool is_multicast = prop.MulticastAddresses.Any();
                bool is_multicast_supported = nic.SupportsMulticast;
                var ipprops = nic.GetIPProperties();
                bool connected = OperationalStatus.Up == nic.OperationalStatus;
                if(is_multicast && is_multicast_supported && connected)
                {
                    var ipv4 = ipprops.GetIPv4Properties();
                    if (ipv4 != null)
                    {
                        // The interface index is passed in network byte order, which is the form
                        // the option takes when given an index instead of an address.
                        client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.HostToNetworkOrder(ipv4.Index));
                        break;
                    }
                }
            }

            return client;
        }

        /// <summary>
        /// Connects to port 1646 on the target's address and writes the ASCII command. It then
        /// polls the stream, appending whatever is available, until the collected bytes end with
        /// the seven-byte "DATAEND" marker. Any failure, including 5 seconds without new data,
        /// shows a message box and returns null.
        /// </summary>
        public static System.Drawing.Bitmap RequestImage(System.Net.IPEndPoint target, string data)
        {
            try
            {
                TcpClient tc = new TcpClient();
                tc.Connect(target.Address, 1646);
                Stopwatch sw = new Stopwatch();
                sw.Start();
                if (!tc.Connected)
                    throw new Exception("Failed to connect to camera with TCP");

                var ns = tc.GetStream();
                tc.Client.ReceiveTimeout = 5000;
                
                var msg = Encoding.ASCII.GetBytes(data);
                ns.Write(msg, 0, msg.Length);
                var imagebytes = new List<byte>();
                byte[] read_buf = new byte[1024];
                // lastread records when the latest chunk arrived, so the timeout measures silence
                // rather than total transfer time. A slow but steady image never times out.
                long lastread = sw.ElapsedMilliseconds;
                int count;
                do
                {               
                    if (ns.DataAvailable)
                    {
                        int readb = ns.Read(read_buf, 0, read_buf.Length);
                        for (int i=0;i< readb;i++)
                            imagebytes.Add(read_buf[i]);
                        lastread = sw.ElapsedMilliseconds;
                    }
                    if (sw.ElapsedMilliseconds - lastread > 5000)
                        throw new Exception("Timeout getting image");
                    count = imagebytes.Count;
                } while (count<7 || imagebytes[count-7] != 'D' || imagebytes[count-6] != 'A' || imagebytes[count-5] != 'T' || imagebytes[count-4] != 'A' || imagebytes[count-3] != 'E' || imagebytes[count-2] != 'N' || imagebytes[count-1] != 'D');
                imagebytes.RemoveRange(count - 7, 7); //Remove "DATAEND" from the end

                tc.Close();
                var sr = new MemoryStream(imagebytes.ToArray());
                // An image that is not a Bitmap becomes null through the cast, and TakeSnapshot
                // treats that as a failure without showing a message.
                return System.Drawing.Image.FromStream(sr) as System.Drawing.Bitmap;
            }
            catch(Exception ex) { System.Windows.Forms.MessageBox.Show("Failed to fetch image: "+ex.Message.ToString()); return null; }
        }

        /// <summary>
        /// Owns bmp and disposes it after converting. Without calibration it returns the raw
        /// picture, resets inspos to the origin and leaves the scale factors untouched. With
        /// calibration the grid must be valid; otherwise the user is told and null is returned.
        /// </summary>
        private static CameraPicture GetCalibratedImageAndDispose(CameraCalibration caliber, System.Drawing.Bitmap bmp, ref System.Drawing.PointF inspos, double sheetThickness, bool do_calibrate, ref double scalefactorx, ref double scalefactory)
        {
            if (!do_calibrate)
            {
                inspos = new System.Drawing.PointF(0, 0);
                CameraPicture pp = CameraPicture.FromBitmap(bmp);
                bmp.Dispose();
                return pp;
            }

            if (!caliber.HaveValidPoints)
            {
                MessageBox.Show("Not possible: no calibration points given in calibration file");
                return null;
            }

            var srcpic = CameraPicture.FromBitmap(bmp);
            bmp.Dispose();
            return GetCalibratedImageFromRawImage(caliber, srcpic, sheetThickness, out scalefactorx, out scalefactory);
        }

        /// <summary>
        /// Produces an image whose pixels are evenly spaced in world units over XLength by YLength.
        /// The output size comes from the unscaled mapped grid, while sampling uses the grid scaled
        /// for sheet thickness about the source image centre.
        /// </summary>
        public static CameraPicture GetCalibratedImageFromRawImage(CameraCalibration caliber, CameraPicture srcpic, double sheetThickness, out double scalefactorx, out double scalefactory)
        {
            //MappedPoints[i,j] is coordinates of grid point that is worldspace at (XLength*i/(XPoints-1),(YLength*j/(YPoint-1))

            //Get thickness scalefactor  to adjust the mapped points according to current working sheet thickness

            double thicknesscalibscale = GetThicknessCalibrationScale(caliber.JigThickness, sheetThickness, caliber.LensDistance);
            // Scaling about the source centre means grid points near the centre barely move, while
            // those near the edges move the most.
            System.Drawing.PointF scalingcenter = new System.Drawing.PointF(srcpic.Width / 2f, srcpic.Height / 2f);

            var transformedpoints = CopyMappedPointsWithScale(thicknesscalibscale, scalingcenter, caliber.MappedPoints);

            //Compute scaling factor for x,y in calibration grid
            ComputeImageSize(caliber, out int resuX, out int resuY);

            //Allocate the output image
            CameraPicture p = new CameraPicture(resuX, resuY);
          
            // Example: XLength 200 with resuX 800 gives 0.25 world units per pixel.
            scalefactorx = caliber.XLength/resuX;
            scalefactory = caliber.YLength/resuY;

            for (int y = 0; y < resuY; y++)
            {
                for (int x = 0; x < resuX; x++)
                {
                    //Compute the square(4 points) the current pixel is in
                    int ii = (int)(scalefactorx*x / caliber.DX);
                    // Continuing the example with XPoints 11 (DX 20): output x 100 is world
                    // position 25, which falls in cell ii 1.
                    int jj = (int)(scalefactory*y / caliber.DY);

                    // Clamping keeps positions at or beyond the grid's far edge on the last grid
                    // index.
                    if (ii >= caliber.XPoints) ii = caliber.XPoints - 1;
                    if (jj >= caliber.YPoints) jj = caliber.YPoints - 1;
                    if (ii < 0) ii = 0;
                    if (jj < 0) jj = 0;

                    System.Drawing.PointF p00 = transformedpoints[ii, jj];
                    System.Drawing.PointF p10 = transformedpoints[ii + 1, jj];
                    System.Drawing.PointF p11 = transformedpoints[ii + 1, jj + 1];
                    System.Drawing.PointF p01 = transformedpoints[ii, jj + 1];

                    //Compute UV-mapping inside the points
                    double pu = ((x*scalefactorx) - (ii * caliber.DX)) / caliber.DX;
                    // pu and pv give the fractional position inside the cell, 0 at its low corner
                    // and 1 at its high one. In the example, pu is (25 - 20) / 20 = 0.25.
                    double pv = ((y*scalefactory) - (jj * caliber.DY)) / caliber.DY;

                    // The corners are passed as low-left, low-right, top-left, top-right, matching
                    // UVMapQuad's parameter order. The result is the source pixel position this
                    // output pixel samples.
                    System.Drawing.PointF uvmappoint = CameraCalibration.UVMapQuad((float)pu, (float)pv, p00, p10, p01, p11);

                    //Get nearest integer points for further bilinear interpolation
                    int x1 = (int)uvmappoint.X;
                    int x2 = x1 + 1;
                    int y1 = (int)uvmappoint.Y;
                    int y2 = y1 + 1;

                    // Clamping the upper neighbour keeps samples on the last row or column inside
                    // the image. GetPixel still returns 0 for other outside coordinates, so those
                    // read as black.
                    if (x2 >= srcpic.Width) x2 = srcpic.Width - 1;
                    if (y2 >= srcpic.Height) y2 = srcpic.Height - 1;

                    //Bilinear interpolation

                    double tx = uvmappoint.X - x1;
                    // tx and ty are the fractional parts of the source position. For example, X
                    // 412.3 gives x1 412, x2 413 and tx of about 0.3.
                    double ty = uvmappoint.Y - y1;

                    int c11 = RGBLerp(tx, srcpic.GetPixel(x1, y1), srcpic.GetPixel(x2, y1));
                    int c12 = RGBLerp(tx, srcpic.GetPixel(x1, y2), srcpic.GetPixel(x2, y2));
                    // Blends horizontally along both rows first, then vertically between the two
                    // results.
                    int c1 = RGBLerp(ty, c11, c12);

                    //Compute the colorname(32bit integer)to pixel poition p
                    p.UnsafeSetPixel(x, y, c1);
                }
            }

            

            return p;
        }

        /// <summary>
        /// Interpolates each 8-bit channel of packed 0xRRGGBB colours and drops the alpha byte.
        /// With t 0.5 from 0x000000 to 0xFF0000, red becomes (int)(0.5 * 255) = 127, giving
        /// 0x7F0000. Results are truncated, not rounded.
        /// </summary>
        private static int RGBLerp(double t, int a,int b)
        {
            int ar = (0xFF0000 & a)>>16;
            int ag = (0xFF00 & a)>>8;
            int ab = (0xFF & a);
            
            int br = (0xFF0000 & b)>>16;
            int bg = (0xFF00 & b)>>8;
            int bb = (0xFF & b);

            int cr = (int)(ar + t * (br-ar));
            int cg = (int)(ag + t * (bg-ag));
            int cb = (int)(ab + t * (bb-ab));

            return (cr<<16) | (cg<<8) | cb;
        }

        /// <summary>
        /// Returns the lens-to-jig distance divided by the lens-to-sheet distance, which enlarges
        /// or shrinks the mapped grid. Example: lens 300, jig 5, sheet 10 gives a 295, b 5 and a
        /// scale of 295 / 290 ≈ 1.017. A sheet as thick as the jig gives b 0 and a scale of 1.
        /// </summary>
        private static double GetThicknessCalibrationScale(double jigThickness, double sheetThickness, double lensHeight)
        {
            //Alloy sheets are different thicknesses, so we need to consider a laser opening that is above the alloy sheet-- (between 0mm and lens height)
            //The calmap we download has height 0, so we must adjust the calibmap according to the laser path
            double littlean = lensHeight - jigThickness;//Length from the lens to the calibration jig
            double littleb = sheetThickness - jigThickness; //Length from the tip of the laser opening to the calibration jig
            // Guards the zero denominator, which occurs when the sheet top is at lens height, by
            // returning 1.
            if (Math.Abs(littlean - littleb) < 0.000001) return 1.0f;
            return littlean / (littlean - littleb);
        }

        /// <summary>
        /// Fills a new array, so the calibration's MappedPoints stay unchanged. Each point is
        /// scaled uniformly by scale about scaleOrigin.
        /// </summary>
        private static System.Drawing.PointF[,] CopyMappedPointsWithScale(double scale, System.Drawing.PointF scaleOrigin, System.Drawing.PointF[,] orgmap)
        {
            int xpoints = orgmap.GetLength(0);
            int ypoints = orgmap.GetLength(1);
            System.Drawing.PointF[,] scaledmap = new System.Drawing.PointF[xpoints,ypoints];
            for(int y=0;y<ypoints;y++)
                for(int x=0;x<xpoints;x++)
                {
                    System.Drawing.PointF pt = new System.Drawing.PointF(orgmap[x,y].X, orgmap[x, y].Y);
                    ScalePoint(ref pt, (float)scale, (float)scale, scaleOrigin);
                    scaledmap[x,y] = pt;
                }
            return scaledmap;
        }

        /// <summary>
        /// Scales each axis independently about scale_center. For example, with centre (400,300)
        /// and factor 2, the point (500,300) moves to (600,300).
        /// </summary>
        public static void ScalePoint( ref System.Drawing.PointF pt, float facx, float facy, System.Drawing.PointF scale_center)
        {
            pt.X = (pt.X - scale_center.X) * facx + scale_center.X;
            pt.Y = (pt.Y - scale_center.Y) * facy + scale_center.Y;
        }

        /// <summary>
        /// The output resolution is the pixel length of the grid's first row and first column in
        /// the raw image, truncated. This keeps roughly the camera's own pixel density. For
        /// example, corners (100,50) and (900,60) are 800.06 apart, giving width 800.
        /// </summary>
        private static void ComputeImageSize(CameraCalibration caliber, out int xres, out int yres)
        {
            //MappedPoints[i,j] is coordinates of grid point that is worldspace at (XLength*i/(XPoints-1),(YLength*j/(YPoint-1))

            int w = caliber.MappedPoints.GetLength(0);
            int h = caliber.MappedPoints.GetLength(1);
            double r1 = PointDist(caliber.MappedPoints[0, 0], caliber.MappedPoints[w - 1, 0]);//Horizontal distance bottom left to bottom right
            double r2 = PointDist(caliber.MappedPoints[0, 0], caliber.MappedPoints[0, h - 1]);//Vertical distance bottom left to top left

            xres = (int)r1;
            yres = (int)r2;
        }

        private static double PointDist(System.Drawing.PointF p1, System.Drawing.PointF p2)
        {
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static Dictionary<string, IPEndPoint> SendBroadcast(string message)
        {
            Dictionary<string, IPEndPoint> arriveddata = new Dictionary<string, IPEndPoint>();
            byte[] message_bytes = Encoding.ASCII.GetBytes(message);
            var ipep = new IPEndPoint(IPAddress.Parse("225.25.25.25"), 2525);
            var nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var nic in nics)
            {
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Ethernet && nic.NetworkInterfaceType != NetworkInterfaceType.Wireless80211) continue;
                if (nic.OperationalStatus != OperationalStatus.Up) continue;
                if(! nic.Supports(NetworkInterfaceComponent.IPv4)) continue;
                try
                {
                    foreach (var uniaddr in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (uniaddr.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                        var sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                        sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                        sock.ReceiveTimeout = 200; //Don't receive on this socket for very long, just catch immediately arriving packets
                        // Binding to each local address in turn sends the query out through that
                        // address's interface. Replies to port 45000 then arrive on the same
                        // socket.
                        var dg = new IPEndPoint(uniaddr.Address, 45000);
                        sock.Bind(dg);
                        sock.SendTo(message_bytes, ipep);
                        byte[] iddata = new byte[1024];

                        do
                        {
                            try
                            {
                                EndPoint fromep = new IPEndPoint(IPAddress.Parse("0.0.0.0"), 1645);

                                int received = sock.ReceiveFrom(iddata, ref fromep);
                                // At most 1024 bytes are decoded as UTF-8, with NUL padding
                                // stripped.
                                string str = Encoding.UTF8.GetString(iddata, 0, received).Trim('\0');
                                arriveddata[str] = fromep as IPEndPoint;
                            }
                            catch { break; }
                        } while (sock.ReceiveTimeout != 0);
                        sock.Close();
                    }
                }
                catch { continue; }

            }
            return arriveddata;
        }

    }
}
