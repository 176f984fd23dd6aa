/*
 * Holds one set of cutting tool path parameters and presents them in a property grid through
 * attributes and editors. SettingsVectors and SettingsToolPos are expandable sub-objects that keep
 * a reference back to the ToolPathSettings that owns them. A settings object is built fresh,
 * taking the tool diameter from the machine, or copied member by member, or rebuilt by Load from a
 * stream written by Save. In that stream each later field sits behind a version gate, so an older
 * stream leaves the constructor defaults in place. Transform moves the geometric members with a
 * model transformation. SetSuperDefault, LoadDefault and SaveDefault reset values or exchange a
 * subset of them with the user config.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using devDept.Geometry;
using devDept.Serialization;
using NestCNSMelbelia;

namespace Cam2d2.Bev5xV2
{
	public class ToolPathSettings : GlobalizedObject, INotifyPropertyChanged
	{
		/// <summary>
		/// Hidden from the grid, but the copy constructor copies it and Save writes it first.
		/// </summary>
		[Browsable(false)]
		public int Slaves { get; set; }
		[Browsable(true)][ReadOnly(false)][Description("Name")]	[DisplayName("Name")]
		public string Name { get { return name; }
			set { name = value; NotifyPropertyChanged("Name"); }
		}
		private string name = General.EmptyString;

		[Browsable(true)][ReadOnly(false)][Description("Piercing type")][DisplayName("Piercing")]
		[Editor(typeof(PiercingEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(PiercingConverter))]
		public PiercingType Piercing { get; set; }

		[Browsable(true)][ReadOnly(false)][Description("Tilted piercing")][DisplayName("Tilted piercing")]
		[TypeConverter(typeof(YesNoConverter))]
		public bool TiltedPiercing { get; set; }

		[Browsable(true)][ReadOnly(false)][Description("Tilted standoff")][DisplayName("Tilted standoff")]
		[TypeConverter(typeof(YesNoConverter))]
		public bool TiltedStandoff { get; set; }

		[Browsable(true)][ReadOnly(false)][Description("Leads")][DisplayName("Leads")]
		[Editor(typeof(LeadEditor), typeof(UITypeEditor))]
		public SettingsLeads Leads { get; set; } = new SettingsLeads( 4, 4 );

		private double mOvercut = 0.0;
		[Browsable(true)][ReadOnly(false)][Description("Overcut")][DisplayName("Overcut")]
		[TypeConverter(typeof(DoubleConverter))]
		public double Overcut { get { return mOvercut; }
			set
			{
				mOvercut = value;
			}
		}
		/// <summary>
		/// This is the overcut that should actually apply: 0 when Marking is set, 0 when UseOvercut
		/// is off, otherwise Overcut. For example, Overcut 1.5 with UseOvercut true gives 1.5, and
		/// the same values with Marking true give 0.
		/// </summary>
		[Browsable(false)]
		public double GetOvercut { get { if (Marking) return 0;
							if (!UseOvercut) return 0.0;
							return Overcut; } }
		private bool mUseOvercut = false;
		/// <summary>
		/// RefreshProperties.All makes the grid re-read every property after this one changes.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Browsable(true)][ReadOnly(false)][Description("Use overcut")][DisplayName("Use overcut")]
		[TypeConverter(typeof(YesNoConverter))]
		public bool UseOvercut { get { return mUseOvercut; }
			set
			{
				mUseOvercut = value;
			}
		}

		[Browsable(false)][ReadOnly(false)]	public bool ManuallySortedConnections { get; set; }

		[Browsable(true)][ReadOnly(false)][Description("Quality")][DisplayName("Quality")]
		[Editor(typeof(QualityEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(MyEnumConverter))]
		public Quality Quality { get; set; }
		/// <summary>
		/// The initializer gives Right, but LoadDefault always ends by setting Left.
		/// </summary>
		private KerfType mKerf = KerfType.Right;
		[Browsable(true)][ReadOnly(false)][Description("Kerf")][DisplayName("Kerf")]
		[TypeConverter(typeof(MyEnumConverter))]
		public KerfType Kerf { get { return mKerf; }
			set
			{
				mKerf = value;
			}
		}

		public bool Loops { get; set; }
		public bool LoopsMinimal { get; set; }
		public int LoopsType { get; set; }
		public double LoopsMinRadius { get; set; }

		private double mToolDiameter;
		[Browsable(true)][ReadOnly(false)][Description("Tool diameter")][DisplayName("Tool diameter")]
		[TypeConverter(typeof(DoubleConverter))]
		public double ToolDiameter { get { return mToolDiameter; }
			set
			{
				mToolDiameter = value;
			}
		}
		private bool mToolDiameterByMachine = false;
		public bool ToolDiameterByMachine { get { return mToolDiameterByMachine; }
			set { mToolDiameterByMachine = value;
			}
		}

		/// <summary>
		/// Defaults to 0.01 with AccuracyByMachine true. Load keeps both defaults for streams of
		/// version 3003 or lower, which hold neither field.
		/// </summary>
		private double mAccuracy = 0.01;
		private bool mAccuracyByMachine = true;
		public double Accuracy { get { return mAccuracy; }
			set { mAccuracy = value;
			}
		}
		public bool AccuracyByMachine {	get { return mAccuracyByMachine; }
				set { mAccuracyByMachine = value;
				}
		}
	
		private SettingsEngagement mEngagement;
		[Browsable(true)][ReadOnly(false)][Description("Engagement")][DisplayName("Engagement")]
		[Editor(typeof(EngagementEditor), typeof(UITypeEditor))]
		public SettingsEngagement Engagement { get { return mEngagement; }
			set
			{
				mEngagement = value;
			}
		}

		private CuttingType mCutType;
		[Browsable(true)][ReadOnly(false)][Description("Cutting type")][DisplayName("Cutting type")]
		[TypeConverter(typeof(MyEnumConverter))]
		[Editor(typeof(CuttingTypeEditor2), typeof(UITypeEditor))]
		public CuttingType CutType { get { return mCutType; }
			set
			{
				mCutType = value;
			}
		}

		/// <summary>
		/// The getter returns this stored instance, so FixedVector.TransformBy in Transform changes
		/// the field in place.
		/// </summary>
		private Vector3D mFixedVector;
		[Browsable(false)]
		public Vector3D FixedVector { get { return mFixedVector; }
			set
			{
				mFixedVector = value;
			}
		}

		private double mFixedTilt;
		[Browsable(false)]
		public double FixedTilt { get { return mFixedTilt; }
			set
			{
				mFixedTilt = value;
			}
		}

		private SettingsToolPos mToolPos;
		[Browsable(true)][ReadOnly(false)][Description("Tool position")][DisplayName("Tool pos")]
		[Editor(typeof(ToolPosEditor), typeof(UITypeEditor))]
		public SettingsToolPos ToolPos { get { return mToolPos; }
			set
			{
				mToolPos = value;
			}
		}

		private SettingsVectors mVectors;
		[Browsable(true)][ReadOnly(false)][Description("Vectors")][DisplayName("Vectors")]
		[Editor(typeof(EditVectors), typeof(UITypeEditor))]
		public SettingsVectors Vectors { get { return mVectors; }
			set
			{
				mVectors = value;
			}
		}

		/// <summary>
		/// Builds fresh sub-objects owned by this instance, then copies the source member by
		/// member. Each vector and plane goes through Clone because TransformBy changes such
		/// objects in place. Unlike the parameterless constructor, this one does not call CamAPI,
		/// so mat and mac stay null in a copy. MinZ, MaxZ, MinEng and MaxEng are copied here, but
		/// Save does not write them.
		/// </summary>
		public ToolPathSettings(ToolPathSettings s)
		{
			mEngagement = new SettingsEngagement(this);
			mVectors = new SettingsVectors(this);
			mToolPos = new SettingsToolPos(this);
			mCutType = CuttingType.Ruled;
			mFixedVector = new Vector3D(0,0,-1);

			Slaves = s.Slaves;
			Name = s.Name;
			Marking = s.Marking;
			SixAxis = s.SixAxis;
			SixAxisMinimizeTilt = s.SixAxisMinimizeTilt;
			SixAxisToCenter = s.SixAxisToCenter;
			SixAxisRot = s.SixAxisRot;
			SixAxisAutomaticRotation = s.SixAxisAutomaticRotation;
			SupressTilt = s.SupressTilt;
			ToggleStart = s.ToggleStart;
			TACOn = s.TACOn;
			VOCOn = s.VOCOn;
			LAGOn = s.LAGOn;
			NoSpeedRamping = s.NoSpeedRamping;
			Attribute = s.Attribute;
			Piercing = s.Piercing;
			TiltedPiercing = s.TiltedPiercing;
			TiltedStandoff = s.TiltedStandoff;
			Leads.Leadin = s.Leads.Leadin;
			Leads.Leadout = s.Leads.Leadout;
			Leads.LeadinRadius = s.Leads.LeadinRadius;
			Leads.LeadoutRadius = s.Leads.LeadoutRadius;
			Leads.LeadinVector =  (Vector3D)s.Leads.LeadinVector.Clone();
			Leads.LeadinPlane = (Plane)s.Leads.LeadinPlane.Clone();
			Leads.LeadoutVector = (Vector3D)s.Leads.LeadoutVector.Clone();
			Leads.LeadoutPlane = (Plane)s.Leads.LeadoutPlane.Clone();
			Leads.Approach = s.Leads.Approach;
			Leads.Retract = s.Leads.Retract;
			Overcut = s.Overcut;
			UseOvercut = s.UseOvercut;
			ManuallySortedConnections = s.ManuallySortedConnections;
			Quality = s.Quality;
			Kerf = s.Kerf;
			ToolDiameter = s.ToolDiameter;
			ToolDiameterByMachine = s.ToolDiameterByMachine;
			Engagement.Length = s.Engagement.Length;
			Engagement.MaxEngagement = s.Engagement.MaxEngagement;
			Engagement.MinEngagement = s.Engagement.MinEngagement;
			Engagement.Mode = s.Engagement.Mode;
			Engagement.Plane = (Plane)s.Engagement.Plane.Clone();
			CutType = s.CutType;
			FixedVector = (Vector3D)s.FixedVector.Clone();
			ToolPos.FollowOffset = s.ToolPos.FollowOffset;
			ToolPos.FixedOffset = s.ToolPos.FixedOffset;
			ToolPos.PlaneOffset = s.ToolPos.PlaneOffset;
			// OffsetPlane reads as Plane.XY whenever the source's Position is Fixed. In that case
			// the copy stores Plane.XY rather than the source's stored plane.
			ToolPos.OffsetPlane = (Plane)s.ToolPos.OffsetPlane.Clone();
			ToolPos.Position = s.ToolPos.Position;
			Vectors.DisplayLength = s.Vectors.DisplayLength;
			Vectors.MaxLength = s.Vectors.MaxLength;
			// MaxTilt reads as 0 while the source has SupressTilt set, so 0 is what gets copied
			// then.
			Vectors.MaxTilt = s.Vectors.MaxTilt;
			Vectors.MinTilt = s.Vectors.MinTilt;
			Vectors.MinZ = s.Vectors.MinZ;
			Vectors.MaxZ = s.Vectors.MaxZ;
			Vectors.MinEng = s.Vectors.MinEng;
			Vectors.MaxEng = s.Vectors.MaxEng;
			Accuracy = s.Accuracy;
			AccuracyByMachine = s.AccuracyByMachine;
			Loops = s.Loops;
			LoopsTilt = s.LoopsTilt;
			LoopsAngle = s.LoopsAngle;
			LoopsMinimal = s.LoopsMinimal;
			LoopsType = s.LoopsType;
			LoopsMinRadius = s.LoopsMinRadius;
			LoopsTiltByMachine = s.LoopsTiltByMachine;
		}

		/// <summary>
		/// The sub-objects are created first because the Engagement, Vectors and ToolPos getters
		/// return these fields directly. The tool diameter then comes from the machine that
		/// CamAPI.GetMatMacOrDefault supplies and is marked as set by the machine.
		/// </summary>
		public ToolPathSettings()
		{
			mEngagement = new SettingsEngagement(this);
			mVectors = new SettingsVectors(this);
			mToolPos = new SettingsToolPos(this);
			mCutType = CuttingType.Ruled;
			mFixedVector = new Vector3D(0,0,-1);

			CamAPI.GetMatMacOrDefault(out mat, out mac);
			mToolDiameterByMachine = true;
			mToolDiameter = mac.ToolDiameter;
		}

		/// <summary>
		/// These are public fields rather than properties, so the property grid does not list them.
		/// They are still copied, saved and loaded like the rest.
		/// </summary>
		public bool Marking;
		public bool SixAxis;
		public bool SixAxisMinimizeTilt;
		public bool SixAxisToCenter;
		public double SixAxisRot;
		/// <summary>
		/// Defaults to true, and Load overwrites it only for versions above 3049, so older streams
		/// keep automatic rotation on.
		/// </summary>
		public bool SixAxisAutomaticRotation = true;
		public bool SupressTilt;
		public bool ToggleStart;
		public bool TACOn;
		public bool VOCOn;
		public bool LAGOn;
		public bool NoSpeedRamping;
		/// <summary>
		/// The initial values match SetSuperDefault and the LoadDefault fallbacks. Streams of
		/// version 3024 or lower keep all three, and a version 3025 stream keeps
		/// LoopsTiltByMachine.
		/// </summary>
		public double LoopsTilt { get; set; } = 10.0;
		public double LoopsAngle { get; set; } = 20.0;
		public bool LoopsTiltByMachine { get; set; } = true;

		public string Attribute = "";

		private Material2 mat;
		private Machine2 mac;



		/// <summary>
		/// Only the Name setter raises this event; the other setters just store their value, so
		/// listeners see no change events for them.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(info));
		}

		/// <summary>
		/// Writes every persisted field in one fixed order, with no version marker of its own. Load
		/// reads the same order and relies on the caller for the stream version, so a new field
		/// goes at the end here and behind a new version gate at the end of Load. Enums are written
		/// as int values, so renumbering an enum changes what old streams load as.
		/// </summary>
		internal void Save(System.IO.BinaryWriter bw)
		{
			bw.Write(Slaves);
			bw.Write(Name);
			bw.Write(Marking);
			bw.Write(SixAxis);
			bw.Write(SixAxisMinimizeTilt);
			bw.Write(SixAxisRot);
			bw.Write(SixAxisAutomaticRotation);
			bw.Write((int)Piercing);
			bw.Write(TiltedPiercing);
			bw.Write(Leads.Leadin);
			bw.Write(Leads.Leadout);
			SaveLoad.SaveVector3D(Leads.LeadinVector, bw);
			SaveLoad.SavePlane(Leads.LeadinPlane, bw);
			SaveLoad.SaveVector3D(Leads.LeadoutVector, bw);
			SaveLoad.SavePlane(Leads.LeadoutPlane, bw);
			bw.Write(Overcut);
			bw.Write(UseOvercut);

			bw.Write(ManuallySortedConnections);
			bw.Write((int)Quality);
			bw.Write((int)Kerf);
			bw.Write(ToolDiameter);
			bw.Write(ToolDiameterByMachine);
			bw.Write(Engagement.Length);
			bw.Write(Engagement.MaxEngagement);
			bw.Write(Engagement.MinEngagement);
			bw.Write((int)Engagement.Mode);
			SaveLoad.SavePlane(Engagement.Plane, bw);
			bw.Write((int)CutType);
			SaveLoad.SaveVector3D(FixedVector, bw);
			bw.Write(ToolPos.FollowOffset);
			bw.Write(ToolPos.FixedOffset);
			bw.Write(ToolPos.PlaneOffset);
			// Written through the OffsetPlane getter, so a Fixed position stores Plane.XY.
			SaveLoad.SavePlane(ToolPos.OffsetPlane, bw);
			bw.Write((int)ToolPos.Position);
			// A fixed 0.0 slot that Load reads and drops. Both sides must keep it so that the
			// fields after it stay aligned.
			bw.Write(0.0 );
			bw.Write(Vectors.DisplayLength);
			bw.Write(Vectors.MaxLength);
			// Goes through the MaxTilt getter, which writes 0 while SupressTilt is set.
			bw.Write(Vectors.MaxTilt);
			bw.Write(Vectors.MinTilt);
			bw.Write(Loops);

			bw.Write(AccuracyByMachine);
			bw.Write(Accuracy);

			bw.Write(LoopsTilt);
			bw.Write(LoopsAngle);
			bw.Write(LoopsTiltByMachine);
			bw.Write(LoopsMinimal);

			bw.Write(LoopsType);
			bw.Write(LoopsMinRadius);

			bw.Write(SupressTilt);

			bw.Write(Leads.Approach);
			bw.Write(Leads.Retract);
			bw.Write(TACOn);
			bw.Write(VOCOn);
			bw.Write(LAGOn);
			bw.Write(ToggleStart);
			bw.Write(Attribute);
			bw.Write(SixAxisToCenter);
			bw.Write(TiltedStandoff);
			bw.Write(NoSpeedRamping);
			bw.Write(Leads.LeadinRadius);
			bw.Write(Leads.LeadoutRadius);
		}

		/// <summary>
		/// Starts from a new instance, so any field the given version does not hold keeps its
		/// constructor or initializer default. The machine tool diameter is always replaced by the
		/// stream value. Each "version &gt; N" gate must match the point where Save began writing
		/// that field. For example, a version 3020 stream supplies Marking, SixAxis and SixAxisRot
		/// but not SixAxisMinimizeTilt or SixAxisAutomaticRotation, which stay false and true.
		/// </summary>
		internal static ToolPathSettings Load(System.IO.BinaryReader br, int version)
		{
			ToolPathSettings s = new ToolPathSettings();
			s.Slaves = br.ReadInt32();
			s.Name = br.ReadString();
			if (version > 3007)
				s.Marking = br.ReadBoolean();
			if (version > 3011)
			{
				s.SixAxis = br.ReadBoolean();
				if (version > 3028 )
					s.SixAxisMinimizeTilt = br.ReadBoolean();
			}
			if (version > 3014)
			{
				s.SixAxisRot = br.ReadDouble();

				if (version > 3049)
					s.SixAxisAutomaticRotation = br.ReadBoolean();
			}
			s.Piercing = (PiercingType)br.ReadInt32();
			s.TiltedPiercing = br.ReadBoolean();
			s.Leads.Leadin = br.ReadDouble();
			s.Leads.Leadout = br.ReadDouble();
			s.Leads.LeadinVector = SaveLoad.LoadVector3D(br);
			s.Leads.LeadinPlane = SaveLoad.LoadPlane(br);
			s.Leads.LeadoutVector = SaveLoad.LoadVector3D(br);
			s.Leads.LeadoutPlane = SaveLoad.LoadPlane(br);
			s.Overcut = br.ReadDouble();
			s.UseOvercut = br.ReadBoolean();

			s.ManuallySortedConnections = br.ReadBoolean();
			s.Quality = (Quality)br.ReadInt32();
			s.Kerf = (KerfType)br.ReadInt32();
			s.ToolDiameter = br.ReadDouble();
			s.mToolDiameterByMachine = br.ReadBoolean();
			s.Engagement.Length = br.ReadDouble();
			s.Engagement.MaxEngagement = br.ReadDouble();
			s.Engagement.MinEngagement = br.ReadDouble();
			s.Engagement.Mode = (EngagementType)br.ReadInt32();
			s.Engagement.Plane = SaveLoad.LoadPlane(br);
			s.CutType = (CuttingType)br.ReadInt32();
			s.FixedVector = SaveLoad.LoadVector3D(br);
			s.ToolPos.FollowOffset = br.ReadDouble();
			s.ToolPos.FixedOffset = br.ReadDouble();
			s.ToolPos.PlaneOffset = br.ReadDouble();
			s.ToolPos.OffsetPlane = SaveLoad.LoadPlane(br);
			s.ToolPos.Position = (ToolPosType)br.ReadInt32();
			// Consumes the 0.0 slot that Save writes after Position.
			br.ReadDouble();
			s.Vectors.DisplayLength = br.ReadDouble();
			s.Vectors.MaxLength = br.ReadDouble();
			s.Vectors.MaxTilt = br.ReadDouble();
			s.Vectors.MinTilt = br.ReadDouble();
			s.Loops = br.ReadBoolean();

			if (version > 3003)
			{
				s.AccuracyByMachine = br.ReadBoolean();
				s.Accuracy = br.ReadDouble();
			}

			// A version 3025 stream holds a different loop layout: one bool that is read and
			// dropped, then tilt and angle. From 3026 on the layout matches Save, and LoopsType
			// and LoopsMinRadius follow above 3045.
			if (version > 3024 )
			{
				if (version > 3025)
				{
					s.LoopsTilt = br.ReadDouble();
					s.LoopsAngle = br.ReadDouble();
					s.LoopsTiltByMachine = br.ReadBoolean();
					s.LoopsMinimal = br.ReadBoolean();

					if (version > 3045)
					{
						s.LoopsType = br.ReadInt32();
						s.LoopsMinRadius = br.ReadDouble();
					}
				}
				else
				{
					bool loopsFillCenter = br.ReadBoolean();
					s.LoopsTilt = br.ReadDouble();
					s.LoopsAngle = br.ReadDouble();
				}
			}

			if (version > 3030)
				s.SupressTilt = br.ReadBoolean();

			if (version > 3034)
			{
				s.Leads.Approach = br.ReadDouble();
				s.Leads.Retract = br.ReadDouble();
			}

			if (version > 3039)
			{
				s.TACOn = br.ReadBoolean();
				s.VOCOn = br.ReadBoolean();
				s.LAGOn = br.ReadBoolean();
			}

			if (version > 3043)
				s.ToggleStart = br.ReadBoolean();

			if (version > 3044)
				s.Attribute = br.ReadString();

			if (version > 3050)
				s.SixAxisToCenter = br.ReadBoolean();

			if (version > 3052)
				s.TiltedStandoff = br.ReadBoolean();

			if (version > 3054)
				s.NoSpeedRamping = br.ReadBoolean();
			if (version > 3055)
			{
				s.Leads.LeadinRadius = br.ReadDouble();
				s.Leads.LeadoutRadius = br.ReadDouble();
			}

			return s;
		}

		/// <summary>
		/// Applies t to the lead vectors and planes, to FixedVector, to the tool position offset
		/// plane and, only in some cases, to the engagement plane.
		/// </summary>
		internal void Transform(Transformation t)
		{
			Leads.LeadinVector.TransformBy(t);
			Leads.LeadinPlane.TransformBy(t);
			Leads.LeadoutVector.TransformBy(t);
			Leads.LeadoutPlane.TransformBy(t);
			FixedVector.TransformBy(t);
			// OffsetPlane returns Plane.XY while Position is Fixed, so Position is switched to
			// Follow to read a clone of the stored plane. That clone is transformed and written
			// back, then the original Position is restored. Without the switch, a Fixed setting
			// would overwrite its stored plane with a transformed Plane.XY.
			ToolPosType toolPosition = ToolPos.Position;
			ToolPos.Position = ToolPosType.Follow;
			Plane offsetPlane = ToolPos.OffsetPlane;
			offsetPlane.TransformBy(t);
			ToolPos.OffsetPlane = offsetPlane;
			ToolPos.Position = toolPosition;
			// The engagement plane is left alone when its origin Z is 0 and its Z axis is exactly
			// (0,0,1). For example, an upward plane through (5,3,0) stays put, while one lifted to
			// Z = 2 or tilted is transformed. Only origin Z and the Z axis are tested, so the
			// origin's X and Y play no part.
			if ((Engagement.Plane.Origin.Z != 0) ||
				(Engagement.Plane.AxisZ.X != 0) ||
				(Engagement.Plane.AxisZ.Y != 0) ||
				(Engagement.Plane.AxisZ.Z != 1)
				)
				Engagement.Plane.TransformBy(t);
		}

		/// <summary>
		/// Resets a fixed subset to literal values without reading the config. Kerf, CutType, the
		/// tilt limits and the lead vectors and planes are left untouched.
		/// </summary>
		internal void SetSuperDefault()
		{
			Quality = Quality.Medium;
			Piercing = PiercingType.Circular;
			TiltedPiercing = false;
			TiltedStandoff = false;
			Leads.Leadin = 5;
			Leads.Leadout = 5;
			Overcut = 0;
			UseOvercut = false;
			Engagement.Length = 10;
			Engagement.Mode = EngagementType.ToolToPlane;
			ToolPos.FollowOffset = 0;
			ToolPos.FixedOffset = 0;
			ToolPos.PlaneOffset = 0;
			ToolPos.Position = ToolPosType.Follow;
			Vectors.DisplayLength = 20;
			Vectors.MaxLength = 5;
			AccuracyByMachine = true;
			Accuracy = 0.01;
			LoopsTilt = 10.0;
			LoopsAngle = 20.0;
			LoopsTiltByMachine = true;
			LoopsMinimal = false;
			LoopsType = 0;
			LoopsMinRadius = 0;
		}

		internal void LoadDefault()
		{
			// Each read's second argument matches SetSuperDefault's literal, except LeadOut, which
			// is 0 here against 5 there.
			using (DALVEREX.DORROTRA.UserConfig cfg = new DALVEREX.DORROTRA.UserConfig( Registry.ToolSettingsPath, false, false))
			{
				Quality = (Quality)cfg.Int(Registry.Quality, (int)Quality.Medium);
				Piercing = (PiercingType)cfg.Int(Registry.Piercing, (int)PiercingType.Circular);
				TiltedPiercing = cfg.Bool(Registry.TiltedPiercing, false);
				TiltedStandoff = cfg.Bool(Registry.TiltedStandoff, false);
				Leads.Leadin = cfg.Real(Registry.LeadIn, 5);
				Leads.Leadout = cfg.Real(Registry.LeadOut, 0);
				Overcut = cfg.Real(Registry.Overcut, 0);
				UseOvercut = cfg.Bool(Registry.UseOvercut, false);
				Engagement.Length = cfg.Real(Registry.EngagementLength, 10);
				Engagement.Mode = (EngagementType)cfg.Int(Registry.EngagementsMode, (int)EngagementType.ToolToPlane);
				ToolPos.FollowOffset = cfg.Real(Registry.ToolPosFollowOffset, 0);
				ToolPos.FixedOffset = cfg.Real(Registry.ToolPosFixedOffset, 0);
				ToolPos.PlaneOffset = cfg.Real(Registry.ToolPosPlaneOffset, 0);
				ToolPos.Position = (ToolPosType)cfg.Int(Registry.ToolPosPosition, (int)ToolPosType.Follow);
				Vectors.DisplayLength = cfg.Real(Registry.VectorsDisplayLength, 20);
				Vectors.MaxLength = cfg.Real(Registry.VectorsMaxLength, 5);
				AccuracyByMachine = cfg.Bool(Registry.AccuracyByMachine, true);
				Accuracy = cfg.Real(Registry.Accuracy, 0.01);

				LoopsTilt = cfg.Real( Registry.LoopsTilt, 10.0 );
				LoopsAngle = cfg.Real( Registry.LoopsAngle, 20.0 );
				LoopsTiltByMachine = cfg.Bool(Registry.LoopsTiltByMachine, true);
				LoopsMinimal = cfg.Bool(Registry.LoopsMinimal, false);
				LoopsType = cfg.Int(Registry.LoopsLoopsType,0);
				LoopsMinRadius = cfg.Real(Registry.LoopsMinRadius,0);
			}
			// Set after the config block and not read from it, so every LoadDefault leaves Kerf as
			// Left. SaveDefault does not store it either.
			Kerf = KerfType.Left;
		}

		/// <summary>
		/// Writes only the keys from Quality through Accuracy. The loop keys that LoadDefault reads
		/// are not written here.
		/// </summary>
		internal void SaveDefault()
		{
			using (DALVEREX.DORROTRA.UserConfig cfg = new DALVEREX.DORROTRA.UserConfig(Registry.ToolSettingsPath, false, false))
			{
				cfg[Registry.Quality] = (int)Quality;
				cfg[Registry.Piercing] = (int)Piercing;
				cfg[Registry.TiltedPiercing] = TiltedPiercing;
				cfg[Registry.TiltedStandoff] = TiltedStandoff;
				cfg[Registry.LeadIn] = Leads.Leadin;
				cfg[Registry.LeadOut] = Leads.Leadout;
				cfg[Registry.Overcut] = Overcut;
				cfg[Registry.UseOvercut] = UseOvercut;
				cfg[Registry.EngagementLength] = Engagement.Length;
				cfg[Registry.EngagementsMode] = (int)Engagement.Mode;
				cfg[Registry.ToolPosFollowOffset] = ToolPos.FollowOffset;
				cfg[Registry.ToolPosFixedOffset] = ToolPos.FixedOffset;
				cfg[Registry.ToolPosPlaneOffset] = ToolPos.PlaneOffset;
				cfg[Registry.ToolPosPosition] = (int)ToolPos.Position;
				cfg[Registry.VectorsDisplayLength] = Vectors.DisplayLength;
				cfg[Registry.VectorsMaxLength] = Vectors.MaxLength;
				cfg[Registry.AccuracyByMachine] = AccuracyByMachine;
				cfg[Registry.Accuracy] = Accuracy;
			}
		}
	}

	/// <summary>
	/// Holds the tool vector display lengths and tilt limits as an expandable grid row. MaxTilt
	/// reads the owner's SupressTilt, so this must be built with a non-null owner.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class SettingsVectors
	{
		private ToolPathSettings settings;
		private double maxTilt = 0;
		private double mDisplaylength = 20;
		private double mDisplayMaxLength = 5;

		public SettingsVectors(ToolPathSettings settings)
		{
			this.settings = settings;
		}

		[Browsable(true)][ReadOnly(true)][Description("Max tilt angle")][DisplayName("Max tilt")]
		public double MaxTilt
		{
			get
			{
				// With SupressTilt set, the stored maxTilt is kept but hidden behind 0. The grid,
				// Save and the copy constructor all see that 0.
				if (settings.SupressTilt)
					return 0;
				return maxTilt;
			}

			set { maxTilt = value; }
		}

		/// <summary>
		/// Marked read-only, so the grid shows this value but cannot edit it, the same as MaxTilt.
		/// </summary>
		[Browsable(true)][ReadOnly(true)][Description("Min tilt angle")][DisplayName("Min tilt")]
		public double MinTilt { get; set; }
		public double MinZ { get; set; }
		public double MaxZ { get; set; }
		public double MinEng { get; set; }
		public double MaxEng { get; set; }

		[Browsable(true)][ReadOnly(false)][Description("Tool vector display length")][DisplayName("Display length")]
		[TypeConverter(typeof(DoubleConverter))]
		public double DisplayLength { get { return mDisplaylength; }
			set
			{
				mDisplaylength = value;
			}
		}

		[Browsable(true)][ReadOnly(false)][Description("Max length of a segment for display")][DisplayName("Max length")]
		[TypeConverter(typeof(DoubleConverter))]
		public double MaxLength { get { return mDisplayMaxLength; }
			set
			{
				mDisplayMaxLength = value;
			}
		}

		/// <summary>
		/// Overrides the type-name text the grid would otherwise show on the collapsed row.
		/// </summary>
		public override string ToString() { return General.EmptyString; }
	}

	/// <summary>
	/// Holds the tool position mode and its offsets. OffsetPlane depends on Position, as its getter
	/// shows.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class SettingsToolPos
	{
		private ToolPathSettings settings;
		private ToolPosType mPosition;
		[Browsable(true)][ReadOnly(false)][Description("Position")][DisplayName("Position")]
		[TypeConverter(typeof(MyEnumConverter))]
		public ToolPosType Position { get { return mPosition; }
			set
			{
				mPosition = value;
			}
		}

		private double mFixedOffset = 0;
		[Browsable(true)][ReadOnly(false)][Description("Fixed offset")][DisplayName("Fixed offset")]
		[TypeConverter(typeof(DoubleConverter))]
		public double FixedOffset { get { return mFixedOffset; }
			set
			{
				mFixedOffset = value;
			}
		}

		private double mPlaneOffset = 0;
		[Browsable(true)][ReadOnly(false)][Description("Plane offset")][DisplayName("Plane offset")]
		[TypeConverter(typeof(DoubleConverter))]
		public double PlaneOffset { get { return mPlaneOffset; }
			set
			{
				mPlaneOffset = value;
			}
		}

		private double mFollowOffset;
		[Browsable(true)][ReadOnly(false)][Description("Offset in Follow mode")][DisplayName("Follow offset")]
		[TypeConverter(typeof(DoubleConverter))]
		public double FollowOffset { get { return mFollowOffset; }
			set
			{
				mFollowOffset = value;
			}
		}

		private Plane mOffsetPlane;
		/// <summary>
		/// The getter returns Plane.XY when Position is Fixed and otherwise a clone of the stored
		/// plane. Changing the returned plane in place therefore never alters this object; it has
		/// to be assigned back, as Transform does.
		/// </summary>
		[Browsable(false)][ReadOnly(false)][Description("Offset plane")][DisplayName("Plane")]
		public Plane OffsetPlane { get { if (Position == ToolPosType.Fixed)
			return Plane.XY;
			return (Plane)mOffsetPlane.Clone(); }
			set
			{
				mOffsetPlane = value;
			}
		}

		public SettingsToolPos(ToolPathSettings settings)
		{
			this.settings = settings;
			mOffsetPlane = Plane.XY;
			mFixedOffset = 0;
		}

		/// <summary>
		/// This form leaves the owner reference null.
		/// </summary>
		public SettingsToolPos()
		{
			mOffsetPlane = Plane.XY;
			mFixedOffset = 0;
		}

		public override string ToString() { return General.EmptyString; }
	}
}
