/*
 * Turns a part's prepared operations into NC Lisp text for cutting, marking, drilling and
 * pre-piercing, and widens the caller's feed, slope and Z ranges along the way. CalcCutting drives
 * the passes, with CollectCutting, CollectDrilling and the Is* classifiers choosing which
 * operations each pass sees. The passes share procSet.CurrentOperations and procSet.PrePiercing
 * with WriteLispData, and keep a list index-aligned with preps so pierce data captured while
 * cutting can be reused by the drilling and pre-piercing passes. WritePart, WToolSet and WPart
 * write a command only when it differs from the one remembered in lastmode, lasttoolset or
 * lastwpart. GetOps orders the optional operation kinds, MergeSpeedupOperations folds speedup-lead
 * cuts into the cut before them, and the remaining helpers detect tube-axis cuts, set up tile
 * cutting and gather heightfields.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.IO;
using System.Globalization;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public partial class NCLisp2 : DORROTRALispEngine
	{
		/// <summary>
		/// Runs a cutting pass, then optional marking, drilling and pre-piercing passes, storing
		/// each pass's text on cpd. The ref values only widen: maxfeed and the Z maximum only rise,
		/// minfeed and the Z minimum only fall, and global_maxslope only rises. The caller
		/// therefore seeds them and can carry them across several parts.
		/// </summary>
		void CalcCutting(CutPartData cpd, List<PrepBase> preps, EntityCutOrder cutorder, bool hasmarking, bool hasdrilling, bool hasprepiercing, ref double maxfeed, ref double minfeed, ref double global_maxslope, ref double maxz3d5x, ref double minz3d5x, ref bool has3d5x,DALVEREX.Genamo.Point2d tpos,bool istilecut)
		{
			// The cut order's zero point is subtracted from the part matrix so output coordinates
			// are relative to it.
			double nox = cutorder.ZeroPoint.x, noy = cutorder.ZeroPoint.y;
			// pds gets one slot per entry of preps so later passes can look up an operation's
			// pierce data with preps.IndexOf.
			List<PrePiercingData> pds = new List<PrePiercingData>();
			foreach (PrepBase pb in preps)
			{
				pds.Add(null);
			}
			List<PrepBase> cutfreecp = CollectCutting(preps, hasmarking, hasdrilling);
			procSet.CurrentOperations = cutfreecp;
			using (StringWriter sw = new StringWriter())
			{
				foreach (PrepBase _op in procSet.CurrentOperations)
				{
					// && binds tighter than ||, so this reads as hasprepiercing or (a drill or
					// drill-pierce operation while drilling has its own pass); only then does
					// WriteLispData get an object to fill.
					if (hasprepiercing || (IsDrilling(_op) || IsDrillPiercing(_op)) && hasdrilling)
					{
						procSet.PrePiercing = new PrePiercingData();
					}
					else
					{
						procSet.PrePiercing = null;
					}
					this.MeasureByPrep(sw, cpd.Part, _op, cutorder);
					// Each operation gets its own writer so its text can be stored separately in
					// cpd.NoOpt.
					StringWriter sw2 = new StringWriter();
					// A pause command goes before the operation unless it is a PrepCut4 or
					// PrepCut4Slave.
					if (_op.Stop && !(_op is PrepCut4) && !(_op is PrepCut4Slave))
					{
						ProcessForm2.WriteCommand(sw2, 1, NCMessage.LOCSTR__PAUSEMESSAGE, true, 1, _op.ConditionalStop, _op.StopMessage ?? "");
					}
					DALVEREX.Genamo.Matrix2d m = cpd.Part.Matrix * Matrix2d.CreateTranslation(-nox, -noy);
					// For tile cuts, a plain translation to tpos replaces the part-and-zero-point
					// transform.
					if (procSet.IsTileCut)
					{
						m = Matrix2d.CreateTranslation(tpos.x, tpos.y);
					}
					double tmp;
					// The out value is the operation's slope, folded into global_maxslope further
					// down.
					_op.WriteLispData(sw2, 1, mac, mat, out tmp, procSet, m);
					// The first number in each NoOpt pair tags the operation kind: 0x01 drilling,
					// 0x02 normal marking, 0x07 a PrepCut4 with a measure point, 0x04 everything
					// else.
					if (IsDrilling(_op))
					{
						cpd.NoOpt.Add(new Pair<int, string>(0x01, sw2.ToString()));
					}
					else if (IsNormalMarking(_op))
					{
						cpd.NoOpt.Add(new Pair<int, string>(0x02, sw2.ToString()));
					}
					else if (_op is PrepCut4 && ((_op as PrepCut4).MeasurePoint != null))
					{
						cpd.NoOpt.Add(new Pair<int, string>(0x07, sw2.ToString()));
					}
					else
					{
						cpd.NoOpt.Add(new Pair<int, string>(0x04, sw2.ToString()));
					}
					// These checks run in sequence, so for a PrepCut4 or PrepCut4Slave the
					// HasCutting checks below decide the final slot value, overriding this one.
					if (_op is PrepCut)
					{
						pds[preps.IndexOf(_op)] = procSet.PrePiercing;
					}
					else
					{
						pds[preps.IndexOf(_op)] = null;
					}
					if (_op is PrepCut4 && (_op as PrepCut4).HasCutting)
					{
						pds[preps.IndexOf(_op)] = procSet.PrePiercing;
					}
					if (_op is PrepCut4 && !(_op as PrepCut4).HasCutting)
					{
						pds[preps.IndexOf(_op)] = null;
					}
					if (_op is PrepCut4Slave && (_op as PrepCut4Slave).HasCutting)
					{
						pds[preps.IndexOf(_op)] = procSet.PrePiercing;
					}
					if (_op is PrepCut4Slave && !(_op as PrepCut4Slave).HasCutting)
					{
						pds[preps.IndexOf(_op)] = null;
					}
					if (_op is PrepCut4)
					{
						has3d5x = true;
						if ((_op as PrepCut4).MaxFeed > maxfeed)
						{
							maxfeed = (_op as PrepCut4).MaxFeed;
						}
						if ((_op as PrepCut4).MinFeed < minfeed)
						{
							minfeed = (_op as PrepCut4).MinFeed;
						}
						if ((_op as PrepCut4).MaxZ > maxz3d5x)
						{
							maxz3d5x = (_op as PrepCut4).MaxZ;
						}
						if ((_op as PrepCut4).MinZ < minz3d5x)
						{
							minz3d5x = (_op as PrepCut4).MinZ;
						}
					}
					global_maxslope = Math.Max(global_maxslope, tmp);
					if (_op is PrepCut)
					{
						if ((_op as PrepCut).MaxFeed > maxfeed)
						{
							maxfeed = (_op as PrepCut).MaxFeed;
						}
						if ((_op as PrepCut).MinFeed < minfeed)
						{
							minfeed = (_op as PrepCut).MinFeed;
						}
					}
				}
				// Only MeasureByPrep output is collected in sw; the per-operation WriteLispData
				// text went to NoOpt.
				cpd.Cutting = sw.ToString();
				if (hasmarking)
				{
					// The marking pass walks all of preps and filters with IsNormalMarking, and it
					// uses the untiled part transform.
					List<PrepBase> marking = preps;
					procSet.CurrentOperations = marking;
					using (StringWriter sw3 = new StringWriter())
					{
						foreach(PrepBase _op in procSet.CurrentOperations)
						{
							if (IsNormalMarking(_op))
							{
								this.MeasureByPrep(sw3, cpd.Part, _op, cutorder);
								if (_op.Stop && !(_op is PrepCut4) && !(_op is PrepCut4Slave))
								{
									ProcessForm2.WriteCommand(sw3, 1, NCMessage.LOCSTR__PAUSEMESSAGE, true, 1, _op.ConditionalStop, _op.StopMessage ?? "");
								}
								double tmp2;
								_op.WriteLispData(sw3, 1, mac, mat, out tmp2, procSet, cpd.Part.Matrix * Matrix2d.CreateTranslation(-nox, -noy));
							}
						}
						cpd.Marking = sw3.ToString();
					}
				}
				if (hasdrilling)
				{
					// Drilling: operations with no recorded pierce data are written here with
					// fresh data, and the result becomes a DrillData entry. Recorded data flagged
					// Drill produces a drill command from the stored coordinates. Recorded data
					// without Drill produces nothing in this pass.
					List<PrepBase> drilling = CollectDrilling(preps);
					procSet.CurrentOperations = drilling;
					using (StringWriter sw4 = new StringWriter())
					{
						foreach (PrepBase _op in procSet.CurrentOperations)
						{
							PrePiercingData pd = pds[preps.IndexOf(_op)];
							if (pd == null)
							{
								procSet.PrePiercing = new PrePiercingData();
								this.MeasureByPrep(sw4, cpd.Part, _op, cutorder);
								double tmp2;
								_op.WriteLispData(sw4, 1, mac, mat, out tmp2, procSet, cpd.Part.Matrix * Matrix2d.CreateTranslation(-nox, -noy));
								pd = procSet.PrePiercing;
								cpd.DrillData.Add(new DrillData(pd.X, pd.Y, pd.Z, pd.Diameter, pd.Attribute, pd.DrillDepth, null, -1, pd.TPToolSet, pd.ABC));
							}
							else if (pd != null && pd.Drill)
							{
								// The Z measurement command is written only when all three machine
								// settings match.
								if (mac.ZAxisOption == 3)
								{
									if (mac.ZMeasure)
									{
										if (mac.ZMeasureType == 2)
										{
											ProcessForm2.WriteCommand(sw4, 1, NCMessage.LOCSTR__ZIPMESSAGE, new Point2d(pd.X, pd.Y), 1);
										}
									}
								}
								// A null ABC is written as the zero vector, both here and in the
								// DrillData entry.
								ProcessForm2.WriteCommand(sw4, 1, NCMessage.LOCSTR__DRILLINGMESSAGE, new Point3d(pd.X, pd.Y, pd.Z), pd.ABC == null ? new Vector3d(0, 0, 0) : pd.ABC, pd.Diameter, pd.Attribute, pd.DrillDepth);
								cpd.DrillData.Add(new DrillData(pd.X, pd.Y, pd.Z, pd.Diameter, pd.Attribute, pd.DrillDepth, null, -1, pd.TPToolSet, pd.ABC == null ? new Vector3d(0, 0, 0) : pd.ABC));
							}
						}
						cpd.Drilling = sw4.ToString();
					}
				}
				// Pre-piercing output follows the order of preps and covers only non-null entries
				// that are not drills.
				if (hasprepiercing)
				{
					using (StringWriter sw5 = new StringWriter())
					{
						foreach (PrePiercingData pd in pds)
						{
							if (pd != null && !pd.Drill)
							{
								if (mac.ZAxisOption == 3)
								{
									if (mac.ZMeasure)
									{
										if (mac.ZMeasureType == 2)
										{
											ProcessForm2.WriteCommand(sw5, 1, NCMessage.LOCSTR__ZIPMESSAGE, new Point2d(pd.X, pd.Y), 1);
										}
									}
								}
								// The stored tool-set line is written only when it differs from
								// LOCSTR__EMPTY.
								if (pd.TPToolSet != NCMessage.LOCSTR__EMPTY)
								{
									sw5.WriteLine(pd.TPToolSet);
								}
								// A null ABC is boxed as the integer 0 for this command.
								ProcessForm2.WriteCommand(sw5, 1, NCMessage.LOCSTR__PREPIERCINGMESSAGE, new Point3d(pd.X, pd.Y, pd.Z), pd.Ptype, pd.Leadname, pd.Nodename, pd.Cutdir, pd.Flag, pd.Leadplane, pd.ABC == null ? (object)0 : pd.ABC, pd.Attribute);
							}
						}
						cpd.PrePiercing = sw5.ToString();
					}
				}
			}
		}

	/// <summary>
	/// Normal markings are excluded only when marking has its own pass, and drillings only when
	/// drilling has one. Special markings are always excluded. For example, with hasmarking false,
	/// a normal PrepText stays in the cutting list.
	/// </summary>
	List<PrepBase> CollectCutting(List<PrepBase> preps, bool hasmarking, bool hasdrilling)
	{
		List<PrepBase> cutting = new List<PrepBase>();
		foreach (PrepBase pb in preps)
		{
			if (!(IsNormalMarking(pb) && hasmarking) && !IsSpecialMarking(pb) && !(IsDrilling(pb) && hasdrilling))
				cutting.Add(pb);
		}
		return cutting;
	}

	/// <summary>
	/// Besides drilling points, this also picks up cuts whose lead pierces by drilling.
	/// </summary>
	List<PrepBase> CollectDrilling(List<PrepBase> preps)
	{
		List<PrepBase> drilling = new List<PrepBase>();
		foreach (PrepBase pb in preps)
		{
			if (IsDrilling(pb) || IsDrillPiercing(pb))
				drilling.Add(pb);
		}
		return drilling;
	}

	/// <summary>
	/// Writes the part header, tool set and mode change for a part entity, or only the mode change
	/// when partent is null. The pdefs and pinst indexers throw if the part definition or instance
	/// was not registered.
	/// </summary>
	void WritePart(StringWriter sw, int cidx, ref int partidx, EntityPart partent, double cox, double coy, int mode, Dictionary<PartID, int> pdefs, Dictionary<PartInstance, int> pinst,int flag)
	{
		if (partent != null)
		{
			int pdidx = pdefs[partent.Part.Part.Partid];
			int piidx = pinst[partent.Part];
			PartInstance pi = partent.Part;
			Extents2d xy = pi.Extents;
			// Extents are shifted into the part's zero-point frame to match the position computed
			// below.
			xy.Translate(-pi.Part.ZeroPoint.x, -pi.Part.ZeroPoint.y);
			Vector2d angle = new Vector2d(Vector2d.XAxis);
			var pos = new Point2d(0, 0);
			// Transforming the origin and the X axis by (zero-point translation × entity matrix)
			// yields the placed position and rotation angle; x and y are then reported relative to
			// cox and coy.
			Matrix2d m = Matrix2d.CreateTranslation(partent.Part.Part.ZeroPoint.x, partent.Part.Part.ZeroPoint.y) * partent.Matrix;
			angle.Transform(m);
			pos.Transform(m);

			WPart(sw, 1, pi.Part.Name, pi.Part.Customer, pi.Part.Date.ToString(CultureInfo.InvariantCulture), pi.Part.Quantity, pi.Part.VoidPart,
				  xy, pos.X - cox, pos.Y - coy, angle.Angle, pdidx, piidx, cidx, partent.Is3D5XMaxZ(),flag,pi.Part.PartColorRGB);
			partidx = cidx;
			if (partent != null)
			{
				if (mode == 1)
				{
					if (!mac.DrillingOnFirst)
						WToolSet(sw, 1, partent.Tools.Mask, partent.Tools.Distance, partent.Tools.Dir);
					else
					{
						// Builds a single-bit mask for the drilling tool; for example,
						// DrillingOnTool 3 gives 2^2 = 4.
						int dcd = (int)Math.Pow(2, mac.DrillingOnTool - 1);
						WToolSet(sw, 1, dcd, partent.Tools.Distance, partent.Tools.Dir);
					}
				}
				else
				{
					WToolSet(sw, 1, partent.Tools.Mask, partent.Tools.Distance, partent.Tools.Dir);
				}
			}
			// The mode command is emitted only on a change, and lastmode is updated in both
			// branches.
			if (mode != lastmode)
				ProcessForm2.WriteCommand(sw, 1, NCMessage.LOCSTR__TOOLSETMESSAGE_M, mode);
		} else
		{
			if ( mode != lastmode)
				ProcessForm2.WriteCommand(sw, 1, NCMessage.LOCSTR__TOOLSETMESSAGE_M, mode);
		}
		lastmode = mode;
	}

	/// <summary>
	/// Returns the tool-set line it wrote, or LOCSTR__EMPTY when the settings match the previous
	/// ones. When sw is null, the state still advances and the line is only returned.
	/// </summary>
	string WToolSet(StringWriter sw, int indent, int mask, double distance, ToolDirection dir)
	{
		// A single tool (mask 1) with zero distance falls back to the machine's tool distance.
		if (mask == 1 && distance == 0.00)
		{
			distance = mac.ToolDistance;
		}
		// The comparison text leaves out toolsetcnt, so the counter alone never makes two
		// identical settings look different.
		string r = ProcessForm2.WriteCommand(null, indent, NCMessage.LOCSTR__TOOLSETMESSAGE, mask, distance, dir);

		if (r != lasttoolset)
		{
			lasttoolset = r;
			// The counter increases only when a new tool-set line is produced.
			r = ProcessForm2.WriteCommand(null, indent, NCMessage.LOCSTR__TOOLSETMESSAGE, mask, distance, dir, toolsetcnt++);
			if (sw != null)
				sw.WriteLine(r);
			return r;
		}
		return NCMessage.LOCSTR__EMPTY;
	}
	/// <summary>
	/// Change detection uses the text without flag and rgb. A part that differs from the last one
	/// only in those two values is not written again, but when something else changes, the written
	/// line includes them.
	/// </summary>
	string WPart(StringWriter sw, int indent, string name, string customer, string date, int quantity, bool voidPart,
				 Extents2d partext, double x, double y, double angle, int pdidx, int piidx, int cidx, object is3d5x,int flag,int rgb)
	{
		string r = ProcessForm2.WriteCommand(null, indent, NCMessage.LOCSTR__WPARTMESSAGE, name, customer, date, quantity, voidPart, partext, x, y, angle, pdidx, piidx, cidx, is3d5x);
		string r2 = ProcessForm2.WriteCommand(null, indent, NCMessage.LOCSTR__WPARTMESSAGE, name, customer, date, quantity, voidPart, partext, x, y, angle, pdidx, piidx, cidx, is3d5x, flag,rgb);
		if (r != lastwpart)
		{
			if (sw != null)
				sw.WriteLine(r2);
			lastwpart = r;
			return r2;
		}
		return NCMessage.LOCSTR__EMPTY;
	}

	bool IsSpecialMarking(PrepBase pb)
	{
		if (pb is PrepMark && (pb as PrepMark).IsSpecial)
			return true;
		if (pb is PrepText && (pb as PrepText).SpecialMarking)
			return true;
		return false;
	}

	/// <summary>
	/// The special-text check must stay ahead of the general PrepText case. PrepCut4Slave defers to
	/// its master's Marking flag.
	/// </summary>
	bool IsNormalMarking(PrepBase pb)
	{
		if (pb is PrepMark)
		{
			return (pb as PrepMark).IsNormalMarking;
		}
		if (pb is PrepPoint)
		{
			return (pb as PrepPoint).Type == PointType.Marking;
		}
		if (pb is PrepText && (pb as PrepText).SpecialMarking)
			return false;
		if (pb is PrepText)
			return true;
		if (pb is PrepCut4 && (pb as PrepCut4).Marking)
			return true;
		if (pb is PrepCut4Slave && (pb as PrepCut4Slave).Master.Marking)
			return true;
		return false;
	}

	bool IsDrilling(PrepBase pb)
	{
		return pb is PrepPoint && (pb as PrepPoint).Type == PointType.Drilling;
	}

	/// <summary>
	/// Slaves inherit the piercing type of their master.
	/// </summary>
	bool IsDrillPiercing(PrepBase pb)
	{
		if (pb is PrepCut)
			return (pb as PrepCut).Lead.Piercing == PiercingType.Drilling;
		if (pb is PrepCut4)
			return (pb as PrepCut4).piercing == PiercingType.Drilling;
		if (pb is PrepCut4Slave)
			return (pb as PrepCut4Slave).Master.piercing == PiercingType.Drilling;
		return false;
	}

	/// <summary>
	/// PiercingAlways wins over the material thickness setting; otherwise pre-piercing is skipped
	/// only when piercing pressure is set by the machine.
	/// </summary>
	bool UsePrePiercing(Material2 mat, Machine2 mac)
	{
		if (procSet.PiercingAlways)
			return true;
		if (mat.SelectedThickness.AWJPiercingPressureByMachine)
			return false;
		return true;
	}

	/// <summary>
	/// With ForceNoOpt set, all three flags stay false and each list only gains the trailing
	/// LOCSTR__TAK entry.
	/// </summary>
	void GetOps(List<Pair<string,int>> opsbysheet, List<Pair<string, int>> opsbypart, out bool hasprepiercing, out bool hasmarking,out bool hasdrilling,bool ForceNoOpt)
	{
		hasprepiercing = false;
		hasmarking = false;
		hasdrilling = false;

		if (!ForceNoOpt)
		{
			if (mac.MarkingByType == DrillMarkType.ByPart)
			{
				opsbypart.Add(new Pair<string,int>(NCMessage.LOCSTR__ADVHMARKPRIM,mac.MarkingPriority));
				hasmarking = true;
			}
			else if (mac.MarkingByType == DrillMarkType.BySheet)
			{
				opsbysheet.Add(new Pair<string,int>(NCMessage.LOCSTR__ADVHMARKPRIM,mac.MarkingPriority));
				hasmarking = true;
			}

			if (mac.DrillByType == DrillMarkType.ByPart)
			{
				opsbypart.Add(new Pair<string,int>(NCMessage.LOCSTR__DRILLPRIM, mac.DrillPriority));
				hasdrilling = true;
			}
			else if (mac.DrillByType == DrillMarkType.BySheet)
			{
				opsbysheet.Add(new Pair<string,int>(NCMessage.LOCSTR__DRILLPRIM, mac.DrillPriority));
				hasdrilling = true;
			}

			if (mac.PiercingByType == DrillMarkType.ByPart && UsePrePiercing(mat, mac))
			{
				hasprepiercing = true;
				opsbypart.Add(new Pair<string,int>(NCMessage.CAM_FORM2_NCLISP_5, mac.PiercingPriority));
			}
			else if (mac.PiercingByType == DrillMarkType.BySheet && UsePrePiercing(mat, mac))
			{
				hasprepiercing = true;
				opsbysheet.Add(new Pair<string,int>(NCMessage.CAM_FORM2_NCLISP_5, mac.PiercingPriority));
			}
		}

		// The lists are sorted by ascending priority. On equal priority, drilling comes before
		// marking, and marking comes before other entries.
		opsbysheet.Sort(delegate(Pair<string,int> o1, Pair<string,int> o2)
		{
			if (o1.Second != o2.Second)
				return o1.Second.CompareTo(o2.Second);
			if (o1.First.StartsWith(NCMessage.LOCSTR__DRILLPRIM))
				return -1;
			if (o2.First.StartsWith(NCMessage.LOCSTR__DRILLPRIM))
				return 1;
			if (o1.First.StartsWith(NCMessage.LOCSTR__ADVHMARKPRIM))
				return -1;
			if (o2.First.StartsWith(NCMessage.LOCSTR__ADVHMARKPRIM))
				return 1;
			return -1;
		});
		opsbypart.Sort(delegate(Pair<string,int> o1, Pair<string,int> o2)
		{
			if (o1.Second != o2.Second)
				return o1.Second.CompareTo(o2.Second);
			if (o1.First.StartsWith(NCMessage.LOCSTR__DRILLPRIM))
				return -1;
			if (o2.First.StartsWith(NCMessage.LOCSTR__DRILLPRIM))
				return 1;
			if (o1.First.StartsWith(NCMessage.LOCSTR__ADVHMARKPRIM))
				return -1;
			if (o2.First.StartsWith(NCMessage.LOCSTR__ADVHMARKPRIM))
				return 1;
			return -1;
		});

		// LOCSTR__TAK is appended after sorting, so it ends each list whatever its priority of 5.
		opsbysheet.Add(new Pair<string,int>(NCMessage.LOCSTR__TAK,5));
		opsbypart.Add(new Pair<string,int>(NCMessage.LOCSTR__TAK,5));
	}

	/// <summary>
	/// Returns false only when the Lisp run reports cancellation. A missing LOCSTR__INIT function
	/// shows a message and still returns true, and a failed run or a run that never sets
	/// IsInitialized throws.
	/// </summary>
	bool CallInit(bool editMode)
	{
		if (this[NCMessage.LOCSTR__INIT] == null)
		{
			System.Windows.Forms.MessageBox.Show(NCMessage.CAM_FORM2_NESTPARTSLIST_60);
		}
		else
		{
			// "(load t)" is passed only when no process settings are cached yet.
			bool first = ProcessForm2.CachedProcessSettings == null;
			IsInitialized = false;

			object rkk;
			bool usebevel = CutorderContainsBevel(cutorder, null);

			if (!DoLispStringWithEditor("(load " + (first ? "t" : "nil") + ")" +
							"(setq *PROCESSINFOLIB* "+(usebevel ? "t" : "nil")+")" +
							"(setq *EDITING* " + (editMode ? "t" : "nil") + ")" +
							NCMessage.CAM_FORM2_NCLISP_6,
				CommonLSPFile, out rkk))
			{
				throw new Exception(NCMessage.CAM_FORM2_NESTPARTSLIST_61);
			}

			if (rkk == null) // Operation cancelled
				return false;

			if (!IsInitialized)
				throw new Exception(NCMessage.CAM_FORM2_NESTPARTSLIST_62);
		}

		return true;
	}

	/// <summary>
	/// Builds a working list in which a PrepCut with a Speedup lead is merged into the PrepCut just
	/// before it. Because last is read from newops, a chain of speedup cuts collapses into the
	/// first cut of the chain.
	/// </summary>
	List<PrepBase> MergeSpeedupOperations(PartInstance pi)
	{
		var newops = new List<PrepBase>();
		for (int k = 0; k < pi.OperationsCount; k++)
		{
			PrepBase last = null;
			if (newops.Count > 0)
				last = newops[newops.Count - 1];
			PrepBase pb = pi.OperationsGet(k);
			if (pb is PrepCut)//拷贝一份参与优化，不能影响到原始零件
				pb = new PrepCut(pb as PrepCut);

			if (pb is PrepCut && last != null && last is PrepCut)
			{
				PrepCut cut = pb as PrepCut;
				if (cut.Lead.Type == LeadType.Speedup)
				{
					PrepCut prev = last as PrepCut;
					// The previous cut's end parameter is wrapped into [0,1]; for example, Start
					// 0.8 with length 0.3 gives 1.1, which becomes 0.1.
					double par1 = prev.Start + prev.ParametricLength;
					while (par1 < 0)
						par1++;
					while (par1 > 1)
						par1--;
					// This ratio runs from the previous cut's end to this cut's start, in the
					// previous cut's direction, and is scaled by the polyline length below.
					var speedup_length_ratio = GetParametricLength(par1, cut.Start, prev.ParametricLength < 0);

					//获取加速点的坐标
					var poly = cut.GetPoly();
					var speedup_pos = poly.Eval(par1);
					var spd_len = poly.Length * Math.Abs(speedup_length_ratio);
					Pair<Point2d,double> pp = new Pair<Point2d, double>(speedup_pos,spd_len);
					
					// 合并
					var par2 = prev.Start;
					var par3 = cut.Start + cut.ParametricLength;
					while (par3 < 0)
						par3++;
					while (par3 > 1)
						par3--;

					// The merged cut spans from the previous start to this cut's end. If that span
					// comes out shorter than the previous cut alone, the path wrapped around, so a
					// full turn is added; for example, 0.2 becomes 1.2.
					var PL = GetParametricLength(par2, par3, prev.ParametricLength < 0);
					if (Math.Abs(PL) < Math.Abs(prev.ParametricLength))
						PL += prev.ParametricLength < 0 ? -1 : 1;
					prev.ParametricLength = PL;
					var savedlead = prev.Lead;
					var cutlead = cut.Lead;
					// The merged lead keeps the previous lead-in and piercing and takes the
					// lead-out of the absorbed cut.
					var newlead = new Lead(savedlead.Name, savedlead.InLength, savedlead.InRadius, savedlead.InAngle,
								cutlead.OutLength, cutlead.OutRadius, cutlead.OutAngle, 0, savedlead.Piercing);
					newlead.Type = savedlead.Type;
					prev.Lead = newlead;
					if (prev.Speedups == null)
						prev.Speedups = new List<Pair<Point2d, double>>();
					prev.Speedups.Add(pp);
					// The absorbed cut is not added to the list; only its speedup point survives
					// on prev.
					continue;
				}
			}
			newops.Add(pb);
		} //forend
		return newops;
	}

	/// <summary>
	/// Returns the signed parametric distance around a closed path, positive forward and negative
	/// backward. Equal parameters mean a full loop of ±1. For example, going forward from 0.8 to
	/// 0.1 gives 0.1+1-0.8 = 0.3, and going backward from 0.1 to 0.8 gives -0.3.
	/// </summary>
	double GetParametricLength(double par1, double par2, bool backward)
	{
		if (Calc.Equals(par1, par2))
			return backward ? -1 : 1;

		double len = 0.0;
		if (!backward)
		{
			if (par2 >= par1)
				len = par2 - par1;
			else
				len = par2 + 1 - par1;
		}
		else
		{
			if (par2 >= par1)
				len = par1 + 1 - par2;
			else
				len = par1 - par2;

			if (len <= 0.0)
				len = 1.0;
			len = -len;
		}

		return len;
	}

	/// <summary>
	/// True as soon as any part in the cut order has a PrepCut3d or PrepCut4 with a tube axis; a
	/// null order gives false.
	/// </summary>
	bool ContainsSixAxisCutting(EntityCutOrder co)
	{
		if (co == null)
			return false;
		foreach (var node in co.Nodes)
		{
			if (node.Part != null)
			{
				foreach (var pb in node.Part.Part.Operations)
				{
					if (pb is PrepCut3d && (pb as PrepCut3d).TubeAxis != null)
						return true;
					else if (pb is PrepCut4 && (pb as PrepCut4).TubeAxis != null)
						return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only a cut order with the LOCSTR__SWATCHES_2 name asks for tile settings. Cancelling the
	/// dialog leaves procSet unchanged, including IsTileCut.
	/// </summary>
	void InitTileCut(EntityCutOrder co, ProcessSettings procSet)
	{
		if (co != null && co.Name == NCMessage.LOCSTR__SWATCHES_2)
		{
			using (TileFixtureForm t = new TileFixtureForm())
			{
				if (t.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					procSet.TileDX = t.deltax;
					procSet.TileDY = t.deltay;
					procSet.TileStopX = t.stopx;
					procSet.TileStopY = t.stopy;
					procSet.TileRows = t.rows;
					procSet.TileCols = t.cols;
					procSet.IsTileCut = true;
				}
			}
		}
	}
	#region heightfield

	/// <summary>
	/// Adds the node's entity to HeightFields when it is an EntityHeightfield.
	/// </summary>
	void bos(LinkListNode<Entity> e)
	{
		if (e.Data is EntityHeightfield)
		{
			HeightFields.Add(e.Data as EntityHeightfield);
		}
	}

	#endregion
}
}
