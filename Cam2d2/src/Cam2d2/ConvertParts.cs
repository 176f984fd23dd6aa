using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using MathConsts = DALVEREX.Genamo.Calc;

namespace Cam2d2 {
	/// <summary>
	/// An object to convert scanned parts into Part() and EntityPart()
	/// objects given a list of PartConvertInfo data
	/// </summary>
	public class ConvertParts {
		/// <summary>
		/// A dictionary of block names to ACD block information
		/// </summary>
		Dictionary<string, ACDBlockInfo> BlockInfos;
		/// <summary>
		/// The list of PartConvertInfo data to convert into Part() types
		/// </summary>
		List<PartConvertInfo> partinfos = new List<PartConvertInfo>();
		/// <summary>
		/// A cache to map InstanceID's to already allocated PartInstances
		/// </summary>
		Dictionary<string, PartInstance> BlockIDMap = new Dictionary<string, PartInstance>();
		/// <summary>
		/// A dictionary to map to already created PartDef objects
		/// </summary>
		Dictionary<string, PartDef> PartDefMap = new Dictionary<string, PartDef>();
		/// <summary>
		/// A map of unique part ID's to EntityPart Parts
		/// </summary>
		Dictionary<string, LinkListNode<Entity>> EntityPartMap = new Dictionary<string, LinkListNode<Entity>>();

		LinkListNode<BlockDefinition> Parent;


		/// <summary>
		/// Constructor for conversion
		/// </summary>
		/// <param name="partinfos">Restored list of PartConvertInfo() instances</param>
		/// <param name="blockinfos">Restored dictionary of ID to ACDBlockInfo instances</param>
		public ConvertParts(List<PartConvertInfo> partinfos, Dictionary<string, ACDBlockInfo> blockinfos, LinkListNode<BlockDefinition> parent) {
			this.partinfos = partinfos;
			BlockInfos = blockinfos;
			Parent = parent;
		}

		/// <summary>
		/// Convert the unserialized PartInfo objects to PartInstance objects and add them as parts
		/// </summary>
		/// <param name="target">The drawing being converted into</param>
		public void Convert(Drawing target) {
			try {
				foreach(PartConvertInfo pinfo in partinfos) {
					PartInstance inst = GetInstanceFromPInfo(pinfo);
					CreatePartEntity(inst, pinfo, target);
				}
			} finally {
				// Runs even when a conversion throws, so shared state is cleared either way.
				PartConvertInfo.Clean();
			}
		}

		private void EnsureMacMat() {
			if (FileReaderACD2.mac != null && FileReaderACD2.mat != null) return;

			if (!CamAPI.GetMatMac(out FileReaderACD2.mat, out FileReaderACD2.mac))
				CamAPI.GetMatMacOrDefault(out FileReaderACD2.mat, out FileReaderACD2.mac);
		}

		private void CreatePartEntity(PartInstance inst, PartConvertInfo pinfo, Drawing target) {
			double kerfcompensation = 0.0;
			int repetitions = 1;
			ToolDirection cutdirection = ToolDirection.LeftToRight;

			EnsureMacMat();

			string value;
			if (pinfo.Vars.TryGetValue(FileReaderACD2.kerfcompdiam, out value))
				double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out kerfcompensation);

			if (pinfo.Vars.TryGetValue(FileReaderACD2.repetitionsname, out value))
				int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out repetitions);

			cutdirection = FileReaderACD2.mac.ToolDirection;

			Matrix2d mx = pinfo.Insert.Matrix;	
			// Only the translation terms are scaled; rotation and scale terms of the insert are
			// kept as read.
			mx.m02 *= FileReaderACD2.readscale;
			mx.m12 *= FileReaderACD2.readscale;

			EntityPart epart = new EntityPart(inst, mx);
			epart.Tools = new ToolConfig(repetitions, Math.Abs(kerfcompensation * FileReaderACD2.readscale), cutdirection);
			epart.Layer = pinfo.Insert.Layer;

			// Parts on the accuracy adjustment layer are built but never added to the drawing or
			// the part map, so the cut order skips them.
			if (epart.Layer.Data.Name == FileReaderACD2.adjustaccuracylayer) return;

			LinkListNode<Entity> n = CoreAPI.AddEntity(Parent, epart);
			EntityPartMap[pinfo.UniqueID] = n;
		}

		private PartInstance GetInstanceFromPInfo(PartConvertInfo pinfo) {
			PartInstance inst;
			if (BlockIDMap.TryGetValue(pinfo.InstanceID, out inst)) return inst;

			// Create a PartDef for this PartInfo and create an inst from that then.
			bool newpartdef;
			inst = new PartInstance(CreatePartDef(pinfo, out newpartdef));
			ReadUnits(inst, pinfo, newpartdef);
			BlockIDMap[pinfo.InstanceID] = inst;

			return inst;
		}

		/// <summary>
		/// Process the individual units of a PartDef
		/// </summary>
		/// <param name="inst">The PartDef object to fill in</param>
		/// <param name="pinfo">The PartInfo object from which to pull the necessary info</param>
		private void ReadUnits(PartInstance inst, PartConvertInfo pinfo, bool newpartdef) {
			ACDBlockInfo blki = BlockInfos[pinfo.Insert.ReferencedBlock.Data.Name];
			List<ContourData> contourmap = new List<ContourData>();
			int newgeomidx  = 0; 
			int newotheridx = 0;
			int newattidx   = 0;

			// A new def starts as void and stops being void as soon as a contour is added.
			if (newpartdef) inst.Part.VoidPart = true;

			foreach (Entity ent in pinfo.Insert.ReferencedBlock.Data.Entities) {
				if (!blki.entmap.ContainsKey(ent)) continue;

				Dictionary<string, string> vars = blki.entmap[ent];
				string acdtype;
				if (!vars.TryGetValue(FileReaderACD2.acdtypename, out acdtype)) continue;

				if (acdtype == FileReaderACD2.createblocktypeinsert) {
					EntityInsert ins = ent as EntityInsert;
					Dictionary<string, string> insvars;
					string inserttype;
					if (!blki.entmap.TryGetValue(ins, out insvars) || !insvars.TryGetValue(FileReaderACD2.acdtypename, out inserttype)) continue;
					if (inserttype != FileReaderACD2.createblocktypeinsert) continue;

					ACDBlockInfo insblki = BlockInfos[ins.ReferencedBlock.Data.Name];
					ReadUnits(ins, inst, pinfo, insblki.entmap, contourmap, newpartdef);
				} else if (acdtype == FileReaderACD2.createblocktypeother) {
					// Points are recorded as attached objects.
					if (ent is EntityPoint) {
						contourmap.Add(new ContourData(CuttingSource.AttachedObject, newattidx++));
						if (newpartdef) inst.Part.AttachedObjects.Add(ent);
					} else {
						Poly2d p = ent.ToPoly();
						contourmap.Add(new ContourData(CuttingSource.OtherObject, newotheridx++));
						if (newpartdef)
							inst.Part.OtherObjects.Add(new PartPoly(p, null));
					}
				} else if (acdtype == FileReaderACD2.createblocktypecntr) {
					contourmap.Add(new ContourData(CuttingSource.Contour, newgeomidx++));
					Poly2d p = ent.ToPoly();
					if (newpartdef) {
						inst.Part.Geometry.Add(new PartPoly(p, null));
						inst.Part.Original.Add(p);
						inst.Part.VoidPart = false;
					}
				} else if (acdtype == FileReaderACD2.createblocktypemisc) {
					contourmap.Add(new ContourData(CuttingSource.AttachedObject, newattidx++));
					if (newpartdef) inst.Part.AttachedObjects.Add(ent);
				}
			}


		}

		/// <summary>
		/// Process the individual units of an EntityInsert
		/// </summary>
		/// <param name="insert">The Entity instance insert to process</param>
		/// <param name="inst">To which part instance to add the units</param>
		/// <param name="pinfo">The PartInfo object from which to pull the necessary data</param>
		/// <param name="entvars">A mapping of Entity's in insert to Variable Name Values</param>
		/// <param name="contourmap">A mapping of entity indices to raw indices in the PartDef</param>
		private void ReadUnits(EntityInsert insert, PartInstance inst, PartConvertInfo pinfo, Dictionary<Entity, Dictionary<string, string>> entvars, List<ContourData> contourmap, bool newpartdef) {
			bool geomready = false;
			int cut_index = -1;
			Poly2d frompart = null;
			Poly2d directionend = null;
			Poly2d strippedpoly = null;
			Poly2d coordgeom = null;
			
			foreach (Entity child_ent in insert.ReferencedBlock.Data.Entities) {
				Dictionary<string, string> entdict;
				string acdtype;
				if (!entvars.TryGetValue(child_ent, out entdict) || !entdict.TryGetValue(FileReaderACD2.acdtypename, out acdtype)) continue;

				if (acdtype == FileReaderACD2.geomcuttingtype) {
					if (child_ent is EntityPoly) {

						// Transform here rather than geomtransform so that the direction poly doesn't get transformed twice
						geomready = true;
						coordgeom = new Poly2d((child_ent as EntityPoly).Poly);
						coordgeom.Transform(insert.Matrix);
					}
					if (child_ent is EntityPoint) {

						// Transform here rather than geomtransform so that the direction poly doesn't get transformed twice
						geomready = true;
						coordgeom = (child_ent as EntityPoint).ToPoly();
						coordgeom.Transform(insert.Matrix);
					}
				} else if (acdtype == FileReaderACD2.startcuttingtype) {
					frompart = new Poly2d((child_ent as EntityPoly).Poly);
					frompart.Clean();
					frompart.Transform(insert.Matrix);
				} else if (acdtype == FileReaderACD2.finishcuttingtype) {
					directionend = new Poly2d((child_ent as EntityPoly).Poly);
					directionend.Clean();
					directionend.Transform(insert.Matrix);
				} else if (acdtype == FileReaderACD2.strippedgeomtype) {
					strippedpoly = new Poly2d((child_ent as EntityPoly).Poly);
					strippedpoly.Transform(insert.Matrix);
					if (strippedpoly.NodeCount > 2) {

						// ACD defines rapids in terms of start and end points of its entities which
						// do not include the beginning and ending endpoints, so this is handled here.
						PrepRapid rap = new PrepRapid(inst.Part);
						for (int i = 1; i < strippedpoly.NodeCount - 1; i++)
							rap.Points.Add(strippedpoly[i]);
						inst.OperationsAdd(rap);
					}
					cut_index = int.Parse(entdict[FileReaderACD2.geomindextype]);
					CuttingSource cutsource = CuttingSource.None;
					// Created a mapping earlier and PiercingPoints are appended to end of geometry array
					if ((cut_index >= 0) && !inst.Part.VoidPart) {
						cutsource = contourmap[cut_index].Source;
						cut_index = contourmap[cut_index].NewIndex;
					} else if (inst.Part.VoidPart) {
						cut_index = inst.Part.OtherObjects.Count;
						cutsource = CuttingSource.OtherObject;
						if (newpartdef)
							inst.Part.OtherObjects.Add(new PartPoly(coordgeom, null));
					} else if (cut_index == -1 && coordgeom != null) {
						cut_index = inst.Part.OtherObjects.Count;
						cutsource = CuttingSource.OtherObject;
						if (newpartdef)
							inst.Part.OtherObjects.Add(new PartPoly(coordgeom, null));
					}

					int creation_action = int.Parse(entdict[FileReaderACD2.createactiontype]);
					// Flag 16 marks a point cut: it is placed at the centre of the contour's
					// extents and never becomes a PrepCut or engraving.
					if ((creation_action & 16) != 0) {
						// The index is checked only against Geometry, whatever the cut source is,
						// so a point cut needs at least one contour to exist.
						if (inst.Part.Geometry.Count > 0 && cut_index < inst.Part.Geometry.Count) {
							PrepPoint p = new PrepPoint(inst.Part);
							p.Pos = inst.Part.Geometry[cut_index].Extents.Center;
							p.Type = PointType.Cutting;
							p.Attribute = entdict[FileReaderACD2.hexcolorstring];
							p.Radius = atof(entdict[FileReaderACD2.radiusAtAnyPointString]);
							inst.OperationsAdd(p);
						}
					} else if (geomready) {
						Compensation comp = (Compensation)int.Parse(entdict[FileReaderACD2.compensationtype]);
						// Every compensation value below GuppyEngraving is treated as an ordinary
						// contour cut with leads; the comparison depends on the enum's numeric
						// order.
						if (comp < Compensation.GuppyEngraving) {
							// Tangent values from the file are offset by a quarter turn; when a
							// lead-in poly is present this is replaced by an angle measured from
							// the geometry.
							double from_tan_length = atof(entdict[FileReaderACD2.fromtangentlengthtype]) + MathConsts.PI / 2;
							double from_length = atof(entdict[FileReaderACD2.fromlengthtype]);
							double initial_dist = atof(entdict[FileReaderACD2.initialdistancetype]);
							double to_tan_length = atof(entdict[FileReaderACD2.totangentlengthtype]) + MathConsts.PI / 2;
							double to_length = atof(entdict[FileReaderACD2.tolengthtype]);
							double end_distance = atof(entdict[FileReaderACD2.finaldistancetype]);
							PiercingType piercingtype = (PiercingType)int.Parse(entdict[FileReaderACD2.piercingtype]);

							/* Offset the cutting geometry to the contour */
							double startpar;
							double endpar;
							bool forward_cut;
							double rampinglength;
							bool overcut;
							if (MapCutting(inst, cut_index, cutsource, coordgeom, out startpar, out endpar, out forward_cut, out rampinglength, contourmap, out overcut)) {
								// frompart and directionend are dereferenced without a null check,
								// so a cut that passes MapCutting assumes both child polys were
								// present in the insert.
								if (frompart.NodeCount >= 2 && frompart.Length > 1e-06) {
									from_length = frompart.Length;

									// The direction and directionend polys cut in the same direction as the part, regardless of its actual order
									Vector2d frompartvector = Vector2d.CreateFromAngle(coordgeom.Arc(0).StartTangent);
									Vector2d direction = Vector2d.CreateFromAngle(frompart.End.Angle(frompart.Start));

									if (forward_cut)
										from_tan_length = frompartvector.DifferentialAngle(direction) + MathConsts.PI; //direction tan length
									else
										from_tan_length = direction.DifferentialAngle(frompartvector) + MathConsts.PI; //direction tan length
								}
								// The lead-out uses the last edge's end tangent and is negated, so
								// it mirrors the lead-in sign convention without the extra half
								// turn.
								if (directionend.NodeCount >= 2 && directionend.Length > 1e-06) {
									to_length = directionend.Length;
									Vector2d topartvector = Vector2d.CreateFromAngle(coordgeom.Arc(coordgeom.EdgeCount - 1).EndTangent);
									Vector2d direction = Vector2d.CreateFromAngle(directionend.Start.Angle(directionend.End));

									if (forward_cut)
										to_tan_length = -topartvector.DifferentialAngle(direction); // direction tan length
									else
										to_tan_length = -direction.DifferentialAngle(topartvector); // direction tan length
								}
								PrepCut cut = new PrepCut(inst.Part,
									cutsource,	// source
									cut_index,	// sourceindex
									startpar, // start param
									CalcCutLen(startpar, endpar, forward_cut, overcut),			// cont len
									new Lead(FileReaderACD2.frontLeadIn, from_length, initial_dist, from_tan_length, to_length, end_distance, to_tan_length, 0, piercingtype), // lead
									comp,	// comp
									FileReaderACD2.frontLeadIn);

								cut.RampingLength = rampinglength;
								inst.OperationsAdd(cut);
							}
							// Non-short-circuit & means the key lookup always runs; quality zones
							// are only written into a newly built part def so shared defs are
							// changed once.
							if (entdict.ContainsKey(FileReaderACD2.quality) & newpartdef)
								MapQuality(entdict[FileReaderACD2.quality], inst.Part, cut_index, cutsource, coordgeom, forward_cut);
							// Reset so a following geometry child must set coordgeom again before
							// another cut is produced from this insert.
							geomready = false;
							coordgeom = null;
						} else if (comp == Compensation.GuppyEngraving) {
							if ((creation_action & 8) != 0) {
								int idx = -1;
								for (int i = 0; i < inst.Part.AttachedObjects.Count; i++) {
									EntityText txt = inst.Part.AttachedObjects[i] as EntityText;
									// Text engravings are matched to an attached EntityText by
									// base point proximity to the cutting start, not by index.
									if (txt != null && txt.BasePoint.Distance(coordgeom.Start) < FileReaderACD2.MIN_SUCCESSIVE_DISTANCE) {
										idx = i;
										break;
									}
								}
								if (idx >= 0) {
									PrepText txt = new PrepText(inst.Part, CuttingSource.AttachedObject, idx, entdict[FileReaderACD2.textvalue], false);
									txt.Name = entdict[FileReaderACD2.textvalue];
									inst.OperationsAdd(txt);
								}
							} else if ((creation_action & 16) == 0) {
								Poly2d strippedpoly2 = null;

								if (cutsource == CuttingSource.AttachedObject && cut_index >= 0 && cut_index < inst.Part.AttachedObjects.Count)
									strippedpoly2 = inst.Part.AttachedObjects[cut_index].ToPoly();
								else 
								if (cutsource == CuttingSource.OtherObject && cut_index >= 0 && cut_index < inst.Part.OtherObjects.Count)
									strippedpoly2 = inst.Part.OtherObjects[cut_index].ToPoly();
								if (strippedpoly2 != null) {
									double dist1 = strippedpoly2.Start.Distance(coordgeom.Start);
									double dist2 = strippedpoly2.End.Distance(coordgeom.Start);
									double start, dir;
									// The mark runs from whichever end of the object is nearer the
									// cutting start: start 0 and dir 1 go forward, start 1 and dir
									// -1 go backward.
									if (dist1 < dist2) {
										start = 0;
										dir = 1;
									} else {
										start = 1;
										dir = -1;
									}
									PrepMark mark = new PrepMark(inst.Part, entdict[FileReaderACD2.textvalue], start, dir, cut_index, cutsource, false);
									mark.Name = entdict[FileReaderACD2.textvalue];
									inst.OperationsAdd(mark);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Splits the target poly at the quality change points given in qstr and writes the result
		/// back into the part def, replacing the original poly at the same index.
		/// </summary>
		private void MapQuality(string qstr, PartDef partdef, int cntrindex, CuttingSource cutsource, Poly2d cutting, bool forward_cut) {
			PartPoly poly = null;
			switch(cutsource) {
			case CuttingSource.Contour:
				poly = partdef.Geometry[cntrindex];
				 break;
			case CuttingSource.OtherObject:
				poly = partdef.OtherObjects[cntrindex];
				break;
			default:
				return;
			}
			// For a reverse cut a copy is reversed so splitting follows cut order; the result is
			// reversed back at the end so the stored poly keeps its direction.
			if (!forward_cut) {
				poly = new PartPoly(poly, true);
				poly.Reverse();
			}
			/* convert the poly into a set of parameters and (PartPoint, quality) pairs */
			LinkList<PartPoint> parampair = new LinkList<PartPoint>();
			// qstr holds pairs of "param quality"; an odd count makes the last int.Parse read past
			// the array.
			string[] vals = qstr.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < vals.Length; i+=2) {
				double param  = atof(vals[i]);
				Quality qual = (Quality)int.Parse(vals[i+1]);
				try {
					Point2d p2 = cutting.Eval(param);
					PartPoint pp = new PartPoint(p2.x, p2.y, 0.0);
					// Tag holds the point's parameter on the poly and is used only to sort the
					// change points.
					pp.Tag = poly.Param(pp);
					parampair.AddLast(pp);
					parampair.Last.Data.Quality = qual;
				} catch (Exception exc) {
					MessageBox.Show(exc.Message);
				}
			}
			/* sort based on the poly param in increasing order */
			parampair.Sort(delegate(PartPoint a, PartPoint b) { return ((double)a.Tag).CompareTo((double)b.Tag); });
			/* insert the PartPoints into the poly if they lie on the end point of an arc */
			PartPoly newpoly  = new PartPoly();
			Quality quality   = Quality.None;
			for(int i = 0; i < poly.EdgeCount; i++) {
				Arc2d arc = poly.Arc(i);

				PartPoint ppt = poly[i];
				ppt.Quality = quality; /* should already be here -- on the PartPoly but not the "original points vector" */
				// Several change points may fall on one edge; each split keeps the tail as ppt so
				// the next point is split from the remaining part. Points not near any edge stay
				// in parampair.
				while (parampair.Count > 0 && arc.Distance(parampair.First.Data) < FileReaderACD2.MIN_SUCCESSIVE_DISTANCE) {
					arc.SetStart(ppt);
					PartPoint pt1, pt2;
					ppt.Split(arc, arc.Param(parampair.First.Data), out pt1, out pt2);
					pt1.Quality = quality;
					quality     = parampair.First.Data.Quality;
					pt2.Quality = quality;
					newpoly.Add(pt1);
					ppt = pt2;
					parampair.EraseFirst();
				}
				newpoly.Add(ppt);
			}
			/* step through the final polygon -- and fill in any Quality.None with the Quality of the
			 * previous point, falling back to Quality.Medium */
			for (int i = 0; i < newpoly.EdgeCount + 1; i++) {
				if (newpoly[i].Quality == Quality.None)
					newpoly[i].Quality = newpoly[i - 1].Quality;
				if (newpoly[i].Quality == Quality.None)
					newpoly[i].Quality = Quality.Medium;
			}
			if (parampair.Count > 0) MessageBox.Show(FileReaderACD2.unmappedqualitymessage);
			// An open poly has one more node than edges, so the loop above skips the final node;
			// it is added here with the last quality in effect.
			if (!poly.Closed) {
				newpoly.Add(poly[poly.NodeCount-1]);
				newpoly[newpoly.NodeCount-1].Quality = quality;
			}
			newpoly.Closed = poly.Closed;
			if (!forward_cut) newpoly.Reverse();
			// Removes zero-length pieces left when a change point lands within 0.001 of an
			// existing node.
			newpoly.Clean(0.001);
			switch (cutsource) {
			case CuttingSource.Contour:
				 partdef.Geometry[cntrindex] = newpoly;
				break;
			case CuttingSource.OtherObject:
				partdef.OtherObjects[cntrindex] = newpoly;
				break;
			}
		}

		/// <summary>
		/// Extends a cut length by the overlap in its own direction: for example -0.4 becomes -(0.4
		/// + overlap), 0.4 becomes 0.4 + overlap.
		/// </summary>
		private double ApplyOvercut(double len, bool overcut) {
			if (overcut) {
				if (len < 0) len -= FileReaderACD2.OVERLAP_LENGTH;
				else         len += FileReaderACD2.OVERLAP_LENGTH;
			}
			return len;
		}

		/// <summary>
		/// Returns a signed fraction of the contour: positive forward, negative reverse. With start
		/// 0.8 and end 0.2 forward, the cut wraps through 0: 1 - 0.8 + 0.2 = 0.4. Equal parameters
		/// mean one full loop, ±1, and get no overcut.
		/// </summary>
		private double CalcCutLen(double startpar, double endpar, bool forward, bool overcut) {
			if (forward) {
				if (Math.Abs(startpar - endpar) < FileReaderACD2.MIN_PARAM_EVAL_DIFFERENCE) return 1.0;
				if (startpar < endpar) {
					double val = endpar - startpar; return ApplyOvercut(val, overcut);
				}
				double val3 = 1.0 - startpar + endpar; return ApplyOvercut(val3, overcut);
			}
			if (Math.Abs(startpar - endpar) < FileReaderACD2.MIN_PARAM_EVAL_DIFFERENCE) return -1.0;
			if (startpar > endpar) {
				double val = -(startpar - endpar); return ApplyOvercut(val, overcut);
			}
			double val2 = -(1.0 - endpar + startpar); return ApplyOvercut(val2, overcut);
		}

		/// <summary>
		/// Find the cutting Poly2d section along a cut unit. Updates startpar and endpar with the
		/// start and end parameter positions along the cut unit, and forward_cut if this cut is in the same
		/// direction as the cut unit
		/// </summary>
		/// <param name="cntrindex">Index of the cutting contour</param>
		/// <param name="cutting">The cutting geometry itself</param>
		/// <param name="startpar">The starting parameter (0.0-1.0) of the cut</param>
		/// <param name="endpar">The ending parameter (0.0-1.0) of the cut</param>
		/// <param name="forward_cut">Whether the resulting cut is in the same direction as the contour linked list</param>
		/// <returns>True on success, false on failure</returns>
		private bool MapCutting(PartInstance inst, int cntrindex, CuttingSource cutsource, Poly2d cutting, out double startpar, out double endpar, out bool forward_cut, out double rampinglength, List<ContourData> contourmap, out bool overcut) {
			startpar = 0.0;
			endpar = 0.0;
			forward_cut = true;
			rampinglength = 0.0;
			overcut = false;

			if (cntrindex < 0) return false;

			Poly2d cnts;

			if (cutsource == CuttingSource.Contour && IsValidArrayIndex(cntrindex, inst.Part.Geometry.Count))
				cnts = inst.Part.Geometry[cntrindex].ToPoly();
			else if (cutsource == CuttingSource.AttachedObject && IsValidArrayIndex(cntrindex, inst.Part.AttachedObjects.Count))
				cnts = inst.Part.AttachedObjects[cntrindex].ToPoly();
			else if (cutsource == CuttingSource.OtherObject && IsValidArrayIndex(cntrindex, inst.Part.OtherObjects.Count))
				cnts = inst.Part.OtherObjects[cntrindex].ToPoly();
			else
				return false;

			// A cutting path longer than its contour means it runs past the start again, so the
			// cut length is extended by the overlap.
			overcut = cutting.Length > cnts.Length;

			// Find if the poly has a section chopped out of it, removing the need for a ramping length.

			cutting = SplitSlitRamping(cutting, out rampinglength);

			// rampinglengths of 0 have been found in the wild, something stupid like the Qu-Ram sorta thing
			// so special case them so that they aren't so damn sensitive.

			if (!Calc.IsZero(rampinglength, FileReaderACD2.MIN_PARAM_EVAL_DIFFERENCE))
				rampinglength = rampinglength / cnts.Length;

			// Both ends of the cutting must lie on the chosen contour, otherwise the cut is not
			// mapped.
			if (cnts.Distance(cutting.Start) > FileReaderACD2.MIN_SUCCESSIVE_DISTANCE || cnts.Distance(cutting.End) > FileReaderACD2.MIN_SUCCESSIVE_DISTANCE)
				return false;

			// Start and end coincide, so direction cannot come from parameters; the closed copy's
			// winding is compared with the contour's.
			if (cutting.End.Distance(cutting.Start) < FileReaderACD2.MIN_SUCCESSIVE_DISTANCE) {
				// closed cut, determine flip by direction
				Poly2d cut = new Poly2d(cutting);
				cut.Closed = true;
				forward_cut = (cut.Direction == cnts.Direction);

				startpar = cnts.Param(cutting.Start);
				endpar = cnts.Param(cutting.End);

				return true;
			}

			startpar = cnts.Param(cutting.Start);
			endpar = cnts.Param(cutting.End);
			Poly2d cnts1, cnts2, cnts3;
			if (cnts.Closed) {
				// The closed contour is split at the cut start and then at the cut end, giving the
				// two arcs between them in cnts2 and cnts3.
				cnts.Split(startpar, out cnts1, out cnts2);
				cnts1.Split(cnts1.Param(cutting.End), out cnts3, out cnts2);
			} else {
				forward_cut = startpar < endpar;
				return true;
			}
			Poly2d cfirst;
			Poly2d csecond;
			// The arc whose start is nearer the cut start is tested first; either arc's midpoint
			// matching the cutting midpoint accepts the mapping.
			if (cutting.Start.Distance(cnts2.Start) < cutting.Start.Distance(cnts3.Start)) {
				cfirst = cnts2;
				csecond = cnts3;
			} else {
				csecond = cnts2;
				cfirst = cnts3;
			}
			
			// With both good enough.. 0.001 is 1 micron .. good enough for a test ...
			if (cfirst.Midpoint().Distance(cutting.Midpoint()) < FileReaderACD2.CUT_TEST_TOLERANCE
				|| csecond.Midpoint().Distance(cutting.Midpoint()) < FileReaderACD2.CUT_TEST_TOLERANCE) {
				
				// pick the direction, by comparing first polyline in curting to the direction that contours
				// unfolds in cplist ... 
				
				double cutort = cutting.Arc(0).StartTangent;
				double cut2d;
				// Direction is decided by comparing the cut's first tangent with the contour
				// tangent at that point: equal means forward.
				cnts.Eval(cnts.Param(cutting.Arc(0).Start), out cut2d);
				if (Calc.AngleEquals(cutort, cut2d, FileReaderACD2.ANGLE_EVAL_TOLERANCE))
					forward_cut = true;
				else forward_cut = false;
				
				return true;
			}
			
			// Could not once more match... :)
			return false;
		}

		private bool IsValidArrayIndex(int index, int arraylength) {
			if (index < 0 || index >= arraylength) return false;
			return true;
		}

		/// <summary>
		/// Splits the poly wherever an edge turns back on itself by a half turn. The longest piece
		/// is kept as the cut, the summed length of the others is returned as ramping length; with
		/// fewer than two pieces the poly is returned unchanged.
		/// </summary>
		private Poly2d SplitSlitRamping(Poly2d ply, out double rampinglength) {
			List<Point2d> splitpoints = new List<Point2d>();
			rampinglength = 0.0;
			for (int i = 0; i < ply.EdgeCount - 1; i++) {
				Arc2d arc = ply.Arc(i);
				Arc2d arc2 = ply.Arc(i + 1);
				if (Calc.AngleEquals(arc.EndTangent, arc2.StartTangent + MathConsts.PI, FileReaderACD2.ANGLE_EVAL_TOLERANCE))
					splitpoints.Add(arc.End);
			}
			List<Poly2d> list = ply.Split(splitpoints);
			if (list.Count < 2) return ply;
			list.Sort(delegate(Poly2d a, Poly2d b) { return -a.Length.CompareTo(b.Length); });
			Poly2d p = list[0];
			for (int i = 1; i < list.Count; i++)
				rampinglength += list[i].Length;
			return p;
		}

		private double atof(string v) {
			return Format.ParseReal(v);
		}

		private PartDef CreatePartDef(PartConvertInfo pinfo, out bool newpartdef) {
			// Instances sharing a MotherID share one PartDef; only the first call reports
			// newpartdef, so geometry is added to the def only once.
			if (PartDefMap.ContainsKey(pinfo.MotherID)) {
				newpartdef = false;
				return PartDefMap[pinfo.MotherID];
			}
			EnsureMacMat();

			newpartdef = true;
			string repetitions;
			if (!pinfo.Vars.TryGetValue(FileReaderACD2.nestcountname, out repetitions)) repetitions = FileReaderACD2.default_cut_repetitions;
			int rep;
			// An unparsable nest count falls back to 1.
			if (!int.TryParse(repetitions, out rep)) rep = 1;

			string name;
			if (!pinfo.Vars.TryGetValue(FileReaderACD2.textvalue, out name)) name = FileReaderACD2.frontLeadIn;
			PartDef pdef = new PartDef(new Region2d(), name, rep, 0.0, FileReaderACD2.mac.DefaultTAC ? ContourFlags.TaperOn : ContourFlags.None);
			PartDefMap[pinfo.MotherID] = pdef;
			return pdef;
		}

		internal void BuildCutOrder(CutOrderDefinition codef, LinkListNode<BlockDefinition> rootblock) {
			var cutorder = new EntityCutOrder();
			bool cutordervalid = false;
			var zeroPoint = new Point2d(0, 0);
			// read in zeropoints values
			// read in part ordering
			if (codef.Nodes.Count > 0 && codef.Nodes[0].Rapid != null && codef.Nodes[0].Rapid.NodeCount > 0) {
				var z = codef.Nodes[0].Rapid.Start;
				cutorder.ZeroPoint = new ZeroPoint(z.x, z.y);
				zeroPoint = cutorder.ZeroPoint.As2dPoint();
			}
			foreach (var node in codef.Nodes) {
				LinkListNode<Entity> cent;
				// Nodes whose part was not placed, such as those on the accuracy layer, are
				// skipped.
				if (!EntityPartMap.TryGetValue(node.PartID, out cent)) continue;

				Poly2d rap = null;
				// A rapid of two points or fewer has no intermediate points, so the node gets no
				// rapid.
				if (node.Rapid.NodeCount > 2) {
					rap = new Poly2d(node.Rapid);

					// remove free points created as line ends
					rap.Pop();
					// skips the points at the ends
					rap.Points.RemoveAt(0);
				}
				cutorder.Nodes.Add(new CutOrderNode(cent, rap));
				cutordervalid = true;
			}
			if (codef.LastRapid != null && codef.LastRapid.NodeCount > 0) {
				Poly2d rap = new Poly2d(codef.LastRapid);
				// Unlike the node rapids, the final rapid is shifted by the zero point.
				rap.Translate(zeroPoint.X, zeroPoint.Y);
				cutorder.Nodes.Add(new CutOrderNode(null, rap));
			}
			// The cut order is added only when at least one node refers to a placed part; a final
			// rapid alone is not enough.
			if (cutordervalid)
				CoreAPI.AddEntity(rootblock, cutorder);
		}
	}

	internal class ContourData {
		/// <summary>
		/// Where the contour was identified (in the block by a direct contour, or as an attached object or
		/// via an other object)
		/// </summary>
		public readonly CuttingSource Source;
		/// <summary>
		/// Adjusted index from adding attached objects and other objects after to the end of the geometry
		/// arrays in the part def
		/// </summary>
		public readonly int NewIndex;

		public ContourData(CuttingSource source, int newindex) {
			Source = source;
			NewIndex = newindex;
		}
	}
}
