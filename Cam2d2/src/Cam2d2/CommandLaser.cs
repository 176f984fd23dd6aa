/*
 * Turns the selected drawing entities into an HP-GL/2 job inside a PJL header and sends it to a
 * fixed address over TCP. Execute groups the selection by layer into regions, then joins and
 * flattens each region into polylines tagged with their layer. It orders the polylines with
 * LevSort.SortFromInToOut2 and passes them to CreateHPGL. CreateHPGL writes a pen line from
 * GetPenId for each polyline, then its start point and every segment end scaled by HPGL. After a
 * Yes in the confirmation dialog, SendProgramToLaser writes the text to port 9100 and the outcome
 * is shown in a message box.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;

namespace Cam2d2 {
    public class CommandLaser : DALVEREX.DORROTRA.IUserCommand {
        /// <summary>
        /// Registers the command id with CommandCustom while reporting the name; the shortcut is
        /// left unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref DALVEREX.DORROTRA.ShortCutEx shortkey) {
            name = ad.ajm.saz();
            unique_id = ad.ajm.sba();
            DALVEREX.DORROTRA.CommandCustom.Add(unique_id, true);
        }

        public void Execute() {
            DALVEREX.DORROTRA.InputSelect inputobject = new DALVEREX.DORROTRA.InputSelect(DALVEREX.DORROTRA.LTF.SelectObjects, null, DALVEREX.DORROTRA.InputSelectStyle.UseExisting);
            if (inputobject.Activate() != DALVEREX.DORROTRA.InputResult.OK) {
                return;
            }


			// Layer objects are the keys, so all entities on one layer merge into a single region,
			// whatever their order in the selection.
			Dictionary<DALVEREX.DORROTRA.Layer, DALVEREX.Genamo.Region2d> regions = new Dictionary<DALVEREX.DORROTRA.Layer, DALVEREX.Genamo.Region2d>();

			foreach (var n in inputobject.SelectedEntites) {
				DALVEREX.DORROTRA.Layer l =n.Data.Layer.Data;				
				if(!regions.ContainsKey(l)) {
					regions[l] = new DALVEREX.Genamo.Region2d();
				}
				regions[l].Add(n.Data.ToRegion());

			}
			List<DALVEREX.Genamo.Poly2d> polys=new List<DALVEREX.Genamo.Poly2d>();

			foreach (var n in regions) {
				DALVEREX.Genamo.Region2d r = n.Value;
				DALVEREX.Genamo.Join2d j = new DALVEREX.Genamo.Join2d();
				j.Add(r);
				// Joining and chord-flattening at a 0.01 tolerance leave only straight segments.
				// The layer goes into Tag because CreateHPGL reads it back to pick the pen.
				foreach (var n2 in j.Compute(0.01)) {
					DALVEREX.Genamo.Poly2d p=n2.Flatten(0.01,DALVEREX.Genamo.FlattenMode.Chord);
					p.Tag = n.Key;
					polys.Add(p);
				}
			}

			List<DALVEREX.Genamo.Poly2d> sortedPoly = LevSort.SortFromInToOut2(polys);
			string hpgl = CreateHPGL(sortedPoly);

			string ip = ad.ajm.rxl();
			int port = 9100;

			// The number shown is the character count of the job. With ASCII encoding it equals
			// the bytes sent, not counting the trailing zero byte.
			if (MessageBox.Show(ad.ajm.sbb()+hpgl.Length.ToString()+ad.ajm.sbc()+ip + ad.ajm.dki() + port.ToString() + ad.ajm.sbd(), ad.ajm.sbe(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes) {
				if(!SendProgramToLaser(hpgl,ip,port)) {
					MessageBox.Show(ad.ajm.sbf(), ad.ajm.dkb(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;

				}
				MessageBox.Show(ad.ajm.sbg());
			}
		}

		/// <summary>
		/// Returns false on any exception, such as an address IPAddress.Parse rejects or a refused
		/// connection. The text goes out as ASCII, where a non-ASCII character becomes '?',
		/// followed by one zero byte.
		/// </summary>
		private bool SendProgramToLaser(string prog, string ip, int port) {
			try {
				IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);

				Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

				clientSocket.Connect(ipEndPoint);

				using (NetworkStream nwStream = new NetworkStream(clientSocket)) {
					byte[] bytesToSend = ASCIIEncoding.ASCII.GetBytes(prog);

					nwStream.Write(bytesToSend, 0, bytesToSend.Length);
					nwStream.WriteByte(0);

					nwStream.Close();
				}

			} catch {
				return false;
			}
			return true;


		}

		private string CreateHPGL(List<DALVEREX.Genamo.Poly2d> polys) {
			StringBuilder sb = new StringBuilder();
			// PJL header that switches the device to HP-GL/2; IN then initialises the plotter
			// state.
			sb.AppendLine("\u001B%-12345X@PJL JOB");
			sb.AppendLine("@PJL ENTER LANGUAGE = HP-GL/2 DEFAULT_HPGL_PEN = P1");
			sb.AppendLine("IN");
			foreach (var p in polys) {
				DALVEREX.DORROTRA.Layer l = p.Tag as DALVEREX.DORROTRA.Layer;
				// For each polyline: a line with the layer's pen id, a line with the start point,
				// then one line per segment end point.
				sb.AppendLine(ad.ajm.sbk() + GetPenId(l) + ad.ajm.ejy());
				sb.AppendLine(ad.ajm.sbl() + HPGL(p.Start.x) + ad.ajm.dne() + HPGL(p.Start.y) + ad.ajm.ejy());
				foreach (var a in p) {
					sb.AppendLine(ad.ajm.sbm() + HPGL(a.End.x) + ad.ajm.dne() + HPGL(a.End.y) + ad.ajm.ejy());
				}
			}
			sb.AppendLine(ad.ajm.sbn());

			return sb.ToString();
		}
		/// <summary>
		/// Scales by 40 and formats with the invariant culture, so the decimal separator does not
		/// depend on the machine locale; 2.5 becomes 100 before formatting.
		/// </summary>
		private string HPGL(double y) {
			return (y * 40).ToString(ad.ajm.ecf(), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Takes the upper-case layer name and checks the prefix. On a match it drops the first
		/// three characters and parses the text up to the first space, so a remainder of "12 OUTER"
		/// gives "12". A missing prefix, an empty remainder or a non-numeric first word all give
		/// the default id.
		/// </summary>
		private string GetPenId(DALVEREX.DORROTRA.Layer l) {
			string ln = l.Name.ToUpper();
			if (!ln.StartsWith(ad.ajm.sbo())) 
				return ad.ajm.dmx();
			
			ln = ln.Substring(3);
			if (ln.Length <= 0) 
				return ad.ajm.dmx();
			
			int id;
			if (!int.TryParse(ln.Split(' ')[0], out id)) 
				return ad.ajm.dmx();
			
			return id.ToString();
		}
	}
}
