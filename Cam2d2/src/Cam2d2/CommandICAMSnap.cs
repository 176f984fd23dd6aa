/*
 * Captures a camera image into the drawing and holds the network helpers around the camera.
 * Execute takes the active height from the material thickness, or from a prompt when Ctrl is held.
 * It then asks for an insertion point remembered in the user config, erases earlier camera images
 * and calls TakeSnapshot. TakeSnapshot resolves a camera name or address to an ID through the
 * calibration files, loads that calibration, and gets the picture and scale from Camera. It wraps
 * the picture in an EntityImage tagged with a SOURCE attribute, the tag RemoveOldCameraImages
 * later looks for. RequestImage fetches an image over TCP, and the two FindAllCameras methods
 * discover cameras from broadcast replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System.Net;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using CaldeRo;
using System.Net.NetworkInformation;
using System.Diagnostics;


namespace Cam2d2
{
    /// <summary>
    /// Take a picture with the camera
    /// </summary>
    public class CommandICAMSnap : IUserCommand
    {
        public void GetCommandInfo(
            out string name,
            out string unique_id,
            ref ShortCutEx shortkey)
        {
            name = LTF.CameraSnapshot;
            unique_id = "D2572897-41E7-43D7-B007-7315E26493B1";
        }

        public void Execute()
        {
            Machine2 mach;
            Material2 mat;
            if (!CamAPI.GetMatMac(out mat, out mach))
                return;

            // Default height for the snapshot. Holding Ctrl lets the user type a value between 0
            // and 1000 instead, and cancelling that prompt ends the command.
            double thickness = mat.Thickness;

            if (CoreAPI.IsControlDown())
                if (CoreAPI.GetDouble(
                    ref thickness,
                    "Active Point Height (mm):",
                    new double?(0.0),
                    new double?(1000.0),
                    "Key") != InputResult.OK)
                    return;

            // The last insertion point is read back as the prompt default and saved again once a
            // point is picked, so the next snapshot starts where this one was placed.
            double defaultX = 0.0;
            double defaultY = 0.0;
            using (UserConfig user_config = new UserConfig(CmdGroupID.Biskob, false, false))
            {
                defaultX = user_config.Real("snapshot_insertion_point_lastX", 0.0);
                defaultY = user_config.Real("snapshot_insertion_point_lastY", 0.0);
            }

            Point2d insertPos;
            if (CoreAPI.GetPoint(
                out insertPos,
                new Point2d(defaultX, defaultY),
                LTF.SpecifyPoint,
                null, null,
                GetPointFlags.SetLastPoint) == InputResult.Cancel)
                return;

            using (UserConfig user_config = new UserConfig(CmdGroupID.Biskob, false, false))
            {
                user_config["snapshot_insertion_point_lastX"] = insertPos.X;
                user_config["snapshot_insertion_point_lastY"] = insertPos.Y;
            }

            RemoveOldCameraImages(CoreAPI.CurrentDrawing);

            // The camera name given here is not blank, so ResolveCameraUUID looks it up in the
            // calibration files rather than using the saved default.
            TakeSnapshot("Key", insertPos, thickness, true);
        }

        /// <summary>
        /// Erases every image entity in model space whose SOURCE attribute carries the tag
        /// TakeSnapshot sets, and keeps all other images. A null drawing does nothing.
        /// </summary>
        internal static void RemoveOldCameraImages(DALVEREX.DORROTRA.Drawing drw)
        {
            if (drw == null)
                return;
            LinkListNode<DALVEREX.DORROTRA.Entity> en = drw.ModelSpace.Data.Entities.First;
            while (en != null)
            {
                if (en.Data is EntityImage &&
                    (en.Data.GetAttribute("SOURCE") as string) == "d4d95616-498b-43a7-9431-000e06824690")
                {
                    // Next is read before EraseEntity so the walk goes on from a node that is
                    // still in the list.
                    LinkListNode<DALVEREX.DORROTRA.Entity> nextEnt = en.Next;
                    drw.EraseEntity(en);
                    en = nextEnt;
                }
                else
                    en = en.Next;
            }
        }

        /// <summary>
        /// Returns true with an ID in uuid, or false with a message for the user in uuid. A blank
        /// name uses the saved default camera. Otherwise the first calibration file whose
        /// DisplayName or ID equals the name wins, and files that fail to load are reported and
        /// skipped.
        /// </summary>
        public static bool ResolveCameraUUID(string nameid, out string uuid)
        {
            if (string.IsNullOrWhiteSpace(nameid))
            {
                // Query saved choices:
                using (UserConfig user_config = new UserConfig(CmdGroupID.Biskob, false, false))
                {
                    uuid = user_config.String("default_camera", "Key");
                    if (string.IsNullOrWhiteSpace(uuid))
                    {
                        uuid = "No default camera is known, and no camera was selected to use via the command line.";
                        return false;
                    }
                    return true;
                }
            }
            else
            {
                // Search camera calibration files for either the IP or ID

                foreach (string filename in Directory.GetFiles(CoreAPI.PathShared, "camera_calibration*.txt", SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        CameraCalibration c = CameraCalibration.Load(filename);
                        if (c.DisplayName == nameid || c.ID == nameid)
                        {
                            uuid = c.ID;
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        CoreAPI.WriteLine("Error parsing calibration file: " + filename + ": " + ex.Message);
                    }
                }
                uuid = "Could not find a camera calibration for name or IP: " + nameid + ". You'll need to selected one manually, and then use this command again if you want the default method.";
                return false;
            }
        }

        /// <summary>
        /// Returns the image node, or null when the check fails, the camera cannot be resolved or
        /// no picture comes back. The finally block resets the wait cursor on every exit, including
        /// exceptions from loading the calibration file, which are not caught here.
        /// </summary>
        public static LinkListNode<DALVEREX.DORROTRA.Entity> TakeSnapshot(string camera_nameid_or_ip, Point2d inspos, double sheetThickness, bool do_calibrate, bool addImageToDrawing=true)
        {
            if (!CoreAPI.clu("d4d95616-498b-43a7-9431-000e06824690"))
                return null;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                string uuid;
                if (!ResolveCameraUUID(camera_nameid_or_ip, out uuid))
                {
                    // At this point uuid holds the error text from ResolveCameraUUID.
                    System.Windows.Forms.MessageBox.Show(uuid);
                    return null;
                }

                double scale_u = 1.0;
                double scale_v = 1.0;

                CameraCalibration cam = CameraCalibration.Load(CommandICAMCalibrate.SuggestedCalibrationFileName(uuid));
                CameraPicture pic = null;

                // The scale values are passed as out and filled in by the camera call; they become
                // the image scale below.
                pic = Camera.TakeSnapshot(cam,
                    new System.Drawing.PointF((float)inspos.X, (float)inspos.Y),
                    sheetThickness,
                    do_calibrate, out scale_u, out scale_v);
                
                if (pic == null)
                    return null;


                Turtle.Picture pic2;
                // The raw pixels become a display picture through a painter that is disposed
                // straight after.
                using (Turtle.Painter painter = CoreAPI.GFX.CreateDisplayPainter())
                {
                    pic2 = painter.CreatePictureFromSoftPicture(new Turtle.SoftPicture(pic.Width, pic.Height, pic.Pixels));
                }

                EntityImage img = new EntityImage(
                    pic2,
                    inspos.x, inspos.y,
                    0.0,
                    scale_u, scale_v);
                img.Z = -10; // temporary so that it will show below other entities


                LinkListNode<DALVEREX.DORROTRA.Entity> node;
                // With addImageToDrawing false the node is built detached and never added to the
                // drawing, but it still gets the tag, and the caller keeps it.
                if (addImageToDrawing)
                {
                    node = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, img);
                }
                else
                {
                    node = new LinkListNode<DALVEREX.DORROTRA.Entity>();
                    node.Data = img;
                }
                node.Data.SetAttribute("SOURCE", "d4d95616-498b-43a7-9431-000e06824690");
                return node;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Pixel shift for a point at pos along one picture axis. Its distance from the picture
        /// centre is scaled by thickness over camera distance, then turned into pixels by pixels
        /// per mm. For example, pos 150, picsize_mm 200, thickness 10, camera_distance 500 and
        /// picsize_pixels 1000 give 50 * 10 / 500 * 5 = 5.
        /// </summary>
        private static double HeightCorrectionDelta(double pos, double camera_distance, double picsize_mm, double picsize_pixels, double thickness)
        {// Parameters in milimeters
            return (pos - picsize_mm * 0.5) * thickness / camera_distance * (picsize_pixels / picsize_mm);
        }

        /// <summary>
        /// Send a tcp request to a specific machine.
        /// </summary>
        public static Bitmap RequestImage(IPEndPoint target, string data)
        {
            // Only the target's address is used; the port is fixed at 1646. Any failure along the
            // way, the timeout included, shows a message box and returns null.
            try
            {
                // The reply ends with this seven byte marker, and the loop stops once the received
                // bytes end with it.
                byte[] terminationSequence = { 68, 65, 84, 65, 69, 78, 68 };

                TcpClient client = new TcpClient();
                client.Connect(target.Address, 1646);
                Stopwatch sw = new Stopwatch();
                sw.Start();
                if (!client.Connected)
                    throw new Exception("Failed to connect to host");

                NetworkStream stream = client.GetStream();
                client.Client.ReceiveTimeout = 5000;

                byte[] wrdata = System.Text.Encoding.ASCII.GetBytes(data);
                stream.Write(wrdata, 0, wrdata.Length);

                List<byte> bytes = new List<byte>();

                byte[] rddata = new byte[1024];
                long lastRead = sw.ElapsedMilliseconds;

                int read;
                int l;

                // Polls without blocking: it reads whatever is available into the buffer, and
                // throws once 5000 ms pass without new bytes since the last read.
                while (true)
                {
                    if (stream.DataAvailable)
                    {
                        read = stream.Read(rddata, 0, rddata.Length);
                        for (int i = 0; i < read; i++)
                        {
                            bytes.Add(rddata[i]);
                        }
                        lastRead = sw.ElapsedMilliseconds;
                    }

                    if (sw.ElapsedMilliseconds - lastRead > 5000)
                        throw new Exception("Connection timed out.");

                    // Compares the last seven bytes with the marker on every pass, even when
                    // nothing new arrived.
                    l = bytes.Count;
                    if (l >= terminationSequence.Length &&
                        bytes[l - terminationSequence.Length] == terminationSequence[0] &&
                        bytes[l - terminationSequence.Length + 1] == terminationSequence[1] &&
                        bytes[l - terminationSequence.Length + 2] == terminationSequence[2] &&
                        bytes[l - terminationSequence.Length + 3] == terminationSequence[3] &&
                        bytes[l - terminationSequence.Length + 4] == terminationSequence[4] &&
                        bytes[l - terminationSequence.Length + 5] == terminationSequence[5] &&
                        bytes[l - terminationSequence.Length + 6] == terminationSequence[6])
                        break;
                }

                // Strips the marker so only the image bytes remain; with 10 bytes received,
                // RemoveRange(3, 7) keeps the first 3, which Bitmap.FromStream then decodes.
                bytes.RemoveRange(l - terminationSequence.Length, terminationSequence.Length);
                client.Close();

                return Bitmap.FromStream(new MemoryStream(bytes.ToArray())) as Bitmap;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to receive camera image over network: Reason: " + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Broadcasts a query on UDP port 1645 and listens for timeout milliseconds. It keeps the
        /// address field of each reply whose first field equals CameraCalibration.mfgName. It
        /// returns null on a SocketException; other exceptions propagate.
        /// </summary>
        public static List<string> FindAllCamerasOldStyle(long timeout = 3000)
        {
            List<IPEndPoint> brodcasts = new List<IPEndPoint>();
            List<string> camera_ips = new List<string>();
            List<string> traffic = new List<string>();

            try
            {
                UdpClient sock = new UdpClient();
                sock.Client.ReceiveTimeout = 5000;
                sock.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 5);

                // Figure out which address we should be using:
                foreach (NetworkInterface nif in NetworkInterface.GetAllNetworkInterfaces())
                {
                    IPInterfaceProperties ipprops = nif.GetIPProperties();
                    // Only the first interface that is up, supports multicast, has multicast
                    // addresses and has IPv4 properties is chosen, and its index sets the
                    // multicast interface option.
                    if (ipprops.MulticastAddresses.Any() &&
                        nif.SupportsMulticast &&
                        OperationalStatus.Up == nif.OperationalStatus)
                    {
                        // Sending:

                        IPv4InterfaceProperties adapterProperties = nif.GetIPProperties().GetIPv4Properties();
                        if (adapterProperties != null)
                        {
                            // Write out the interface to use if there is more than one available  
                            sock.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.HostToNetworkOrder(adapterProperties.Index));

                            break;// the first of these is the one I want
                        }

                    }
                }

                IPEndPoint targetEP = new IPEndPoint(IPAddress.Broadcast, 1645);

                byte[] datain = System.Text.Encoding.ASCII.GetBytes("Where are you?");
                sock.Send(datain, datain.Length, targetEP);

                System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                watch.Start();
                // Polls Available instead of blocking so the loop ends on time, and pumps UI
                // messages with DoEvents while waiting.
                while (watch.ElapsedMilliseconds < timeout)
                {
                    if (sock.Available > 0)
                    {
                        // Receive overwrites targetEP with the sender of this reply. Replies are
                        // split at commas and colons, so for a reply of the form name,address the
                        // second field is the address kept.
                        byte[] data = sock.Receive(ref targetEP);
                        string[] hostname_and_ip = System.Text.Encoding.ASCII.GetString(data).Split(new char[] { ',', ':' });
                        if (hostname_and_ip[0] == CameraCalibration.mfgName)
                        {
                            camera_ips.Add(hostname_and_ip[1]);
                        }
                        traffic.Add(targetEP.ToString());

                    }
                    System.Windows.Forms.Application.DoEvents();
                }

                sock.Close();
            }
            catch (SocketException )
            {
                return null;
            }
            return camera_ips;
        }

        /// <summary>
        /// Same filtering as FindAllCamerasOldStyle, applied to the reply texts that
        /// Camera.SendBroadcast returns as dictionary keys; the endpoints are not used.
        /// </summary>
        public static List<string> FindAllCamerasNewStyle()
        {
            Dictionary<string, IPEndPoint> dict = Camera.SendBroadcast("Where are you?");
            List<string> camera_ips = new List<string>();
            foreach (var kvp in dict)
            {
                string[] hostname_and_ip = kvp.Key.Split(new char[] { ',', ':' });
                if (hostname_and_ip[0] == CameraCalibration.mfgName)
                {
                    camera_ips.Add(hostname_and_ip[1]);
                }
            }
            return camera_ips;
        }

    }
}
