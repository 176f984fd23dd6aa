using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The estimate of a processed cut order, as its simulation gives it: the time, the piercings
	/// and the costs that the machine and material define.
	/// </summary>
	public class CostEstimateForm : System.Windows.Forms.Form
	{
		public CostEstimateForm(List<SimNode> nodes, List<Entity> parts, EntityCutOrder cutorder)
		{
			SimNodeInfo sim = new SimNodeInfo(nodes, 0);
			Text = "Cost estimate";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(360, 260);
			System.Windows.Forms.ListView list = new System.Windows.Forms.ListView()
			{
				Dock = System.Windows.Forms.DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true
			};
			list.Columns.Add(LTF.Name, 180);
			list.Columns.Add(LTF.Value, 160);
			Add(list, LTF.Time, TimeSpan.FromSeconds(Math.Round(sim.TotalTime * 0.001)).ToString());
			Add(list, LTF.Parts, (parts == null ? 0 : parts.OfType<EntityPart>().Distinct().Count()).ToString());
			Add(list, "Piercings", sim.PierceCount.ToString());
			Add(list, "Machine", Cost(sim.CostMac));
			Add(list, "Material", Cost(sim.CostMat));
			Add(list, "Tool", Cost(sim.CostTool));
			Add(list, "Abrasive", Cost(sim.CostAbrasive));
			Add(list, "Distance", Cost(sim.CostDist));
			Add(list, "Piercing", Cost(sim.CostPiercing));
			Controls.Add(list);
		}

		static string Cost(double? value)
		{
			return value.HasValue ? Format.RealToString(value.Value, 2, false) : "-";
		}

		static void Add(System.Windows.Forms.ListView list, string name, string value)
		{
			list.Items.Add(new System.Windows.Forms.ListViewItem(new[] { name, value }));
		}

		/// <summary>
		/// The cost report of a processed cut order, made without asking: into the machine's cost
		/// template (in the shared report folder), saved as reportfile, printed when print is set.
		/// </summary>
		public static void RunAutoReport(List<SimNode> nodes, EntityCutOrder co, string reportfile, string ncfile, bool print)
		{
			RunReport(nodes, co, reportfile, null, ncfile, print);
		}

		/// <summary>
		/// The cost report of a processed cut order: the job, its parts and tools merged into
		/// template (the machine's cost template when empty), saved as reportfile (or beside the NC
		/// file).
		/// </summary>
		public static void RunReport(List<SimNode> nodes, EntityCutOrder co, string reportfile, string template, string ncfile, bool print)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			if (string.IsNullOrEmpty(template))
				template = CoreAPI.PathShared + Param.REPORT_FOLDER + mac.ReportCostTemplate;
			if (!CoreAPI.FileExists(template, 3000))
			{
				System.Windows.Forms.MessageBox.Show(Param.CANNOT_FIND_REPORT_ + template);
				return;
			}
			SimNodeInfo info = new SimNodeInfo(nodes, 0);
			Dictionary<string, Dictionary<string, DALVEREX.DORROTRA.Report3.MergeFieldFormat>> formats;
			System.Data.DataSet ds = DALVEREX.DORROTRA.Report3.RunReport3.CreateDataset(out formats);
			DALVEREX.DORROTRA.Report3.RunReport3.RegisterReport(ds, null);
			DALVEREX.DORROTRA.Report3.RunReport3.RegisterMaterial(ds);
			DALVEREX.DORROTRA.Report3.RunReport3.RegisterMachine(ds);
			DALVEREX.DORROTRA.Report3.RunReport3.AddJob(ds, info, co);
			DALVEREX.DORROTRA.Report3.RunReport3.AddParts(ds, new List<SimNodePartInfo>(info.Parts.Values));
			DALVEREX.DORROTRA.Report3.RunReport3.AddTools(ds, info);
			// Without a report file the report goes beside the NC file when the machine says so.
			if (reportfile == null && mac.ReportSameAsNCCost && CoreAPI.FileExists(ncfile, 1000))
				reportfile = System.IO.Path.ChangeExtension(ncfile, Param.EXT_PDF_DOT);
			bool save = reportfile != null;
			DALVEREX.DORROTRA.Report3.RunReport3.RunReport(UserConfig.KEY_REPORT_PATHS, template, reportfile, ds, formats, save, print, save);
		}
	}
}
