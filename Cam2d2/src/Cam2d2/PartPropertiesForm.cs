/*
 * Shows a dialog for viewing and editing the nesting properties of one or more part definitions,
 * with a second tab of read-only totals over the placed part entities. The constructor groups the
 * given EntityPart list by part guid into dict, fills listBox1 with the PartDef objects and seeds
 * the customer editor. Selecting index 0 then runs listBox1_SelectedIndexChanged, which wraps the
 * selected parts in PartProperties objects for the PropertyGrid. The wrappers' setters write
 * straight into each PartDef, so grid edits change the parts at once. While the form is open, the
 * selected parts' outlines are drawn on every world redraw; FormClosing unhooks that handler,
 * saves the window size and uncaches each listed part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DB;
using DALVEREX.DORROTRA.Organizer;
using YesNoConverter = NestCNSMelbelia.YesNoConverter;
using MyEnumConverter = NestCNSMelbelia.MyEnumConverter;

namespace Cam2d2
{
  public partial class PartPropertiesForm : Form
  {
    /// <summary>
    /// Static and shared across instances; each construction of the form replaces them with values
    /// read from user config, falling back to these same initial strings.
    /// </summary>
    public static string User1Display = ad.ajm.gns();
    public static string User2Display = ad.ajm.gnt();
    public static string User3Display = ad.ajm.gnu();
    public static string User4Display = ad.ajm.gnv();
    public static string User5Display = ad.ajm.gnw();

    /// <summary>
    /// The parts array must not be empty: the final listBox1.SelectedIndex = 0 throws
    /// ArgumentOutOfRangeException when the list box has no items.
    /// </summary>
    public PartPropertiesForm(List<EntityPart> ents, params PartDef[] parts)
    {
      InitializeComponent();
      Translator.TranslateForm(this);

      // Sets a non-public instance property of the list box through reflection; if GetProperty
      // finds no such property it returns null and the SetValue call throws.
      listBox1.GetType().GetProperty(ad.ajm.gdg(), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(listBox1, true, null);

      using (UserConfig uc = new UserConfig(ad.ajm.gnx(), true))
      {
        User1Display = uc.String(ad.ajm.gdm(), ad.ajm.gns());
        User2Display = uc.String(ad.ajm.gdn(), ad.ajm.gnt());
        User3Display = uc.String(ad.ajm.gdo(), ad.ajm.gnu());
        User4Display = uc.String(ad.ajm.gdp(), ad.ajm.gnv());
        User5Display = uc.String(ad.ajm.gdq(), ad.ajm.gnw());

        // Both values default to -1 when absent; the saved size is applied only when the width
        // exceeds the minimum width, so a missing entry keeps the designer size. The height is not
        // checked on its own.
        int w = uc.Int(ad.ajm.isb(), -1);
        int h = uc.Int(ad.ajm.isc(), -1);
        if (w > MinimumSize.Width)
          Size = new Size(w, h);
      }

      // Clears the customer list used by the Customer property editor before it is refilled below.
      CustomerEditor.Reset();
      this.ents = ents;
      List<PartProperties> props = new List<PartProperties>();

      foreach (PartDef part in parts)
      {
        // A part with no placed entity still gets an empty list, so the dict lookups in the redraw
        // handler and button8_Click find a key for every listed part.
        List<EntityPart> ep = new List<EntityPart>();
        foreach (EntityPart ent in ents)
        {
          if (ent.Part.Part.guid.Equals(part.guid))
            ep.Add(ent);
        }
        dict[part.guid] = ep;
      }

      // Any failure reading the shared customer file is swallowed, leaving only the customers of
      // the given parts.
      List<string> customers = new List<string>();
      try
      {
        customers.AddRange(System.IO.File.ReadLines(CoreAPI.PathShared + ad.ajm.hrh()));
      }
      catch { }

      foreach (PartDef part in parts)
      {
        props.Add(new PartProperties(part));

        // Adds each part's own customer so the editor offers it even when the shared file lacks
        // it.
        customers.Add(part.Customer);

        listBox1.Items.Add(part);
      }

      customers.Sort();
      customers = Calc.Unique<string>(customers);
      foreach (string customer in customers)
        CustomerEditor.AddCustomer(customer);

      // Subscribed here and removed in FormClosing, so drawing stops once the form closes.
      SystemEvents.OnRedrawWorld += SystemEvents_OnRedrawWorld;

      // Setting the index raises SelectedIndexChanged, which fills the PropertyGrid, requests a
      // redraw and sets button9.
      listBox1.SelectedIndex = 0;
    }

    /// <summary>
    /// Runs on each world redraw: every placed instance of each selected part is drawn by copying
    /// its original outline polygons and transforming the copy with the entity matrix, leaving the
    /// stored geometry untouched.
    /// </summary>
    private void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
    {
      e.Drawer.SetPen(false, 4, 16711680, false);

      foreach (int index in listBox1.SelectedIndices)
      {
        PartDef rd = listBox1.Items[index] as PartDef;

        foreach (EntityPart ep in dict[rd.guid])
        {
          foreach (Poly2d poly2d in ep.Part.Part.Original)
          {
            Poly2d p1 = new Poly2d(poly2d);
            p1.Transform(ep.Matrix);
            e.Drawer.DrawWorldPoly(p1);
          }
        }
      }
    }

    public void OkBtn_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;
    }

    public void CancelBtn_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// ents holds every entity passed in and feeds UpdateSummary; dict maps each listed part's guid
    /// to its placed entities.
    /// </summary>
    List<EntityPart> ents;
    Dictionary<Guid, List<EntityPart>> dict =new Dictionary<Guid, List<EntityPart>>();

    /// <summary>
    /// Property-grid wrapper around one PartDef; when several wrappers are selected, the grid shows
    /// and sets their shared values together.
    /// </summary>
    public class PartProperties : GlobalizedObject
    {
      private PartDef part;
      private Date date;

      /// <summary>
      /// The Date is wrapped once here and kept in the field; the getter returns this stored copy
      /// rather than re-reading part.Date.
      /// </summary>
      public PartProperties(PartDef part)
      {
        this.part = part;
        date = new Date(part.Date);
      }

      public string Name
      {
        get { return part.Name; }
        set { part.Name = value; }
      }

      [Browsable(true), ReadOnly(false), Description("Display part text"), TypeConverterAttribute(typeof(YesNoConverter)), DisplayName("Part text")]
      public bool NameVisible
      {
        get { return part.NameVisible; }
        set { part.NameVisible = value; }
      }

      public int Quantity
      {
        get { return part.Quantity; }
        set { part.Quantity = value; }
      }

      [Editor(typeof(CustomerEditor), typeof(UITypeEditor))]
      public string Customer
      {
        get { return part.Customer; }
        set { part.Customer = value; }
      }

      [Editor(typeof(DateEditor), typeof(UITypeEditor))]
      public Date Date
      {
        get { return date; }
        // Keeps the wrapper's Date and the part's raw value (value.dt) in step.
        set { date = value; part.Date = value.dt; }
      }

      [Browsable(true), ReadOnly(false), Description("Number of filler parts"), DisplayName("Filler")]
      public int Filler
      {
        get { return part.Filler; }
        set { part.Filler = value; }
      }

      [Browsable(true), ReadOnly(false), Description("Rotation step authorization"), DisplayName("Rotation step"), TypeConverterAttribute(typeof(MyEnumConverter))]
      public NestCNSMelbelia.RotSteps RotationStep
      {
        get { return part.Rot; }
        set { part.Rot = value; }
      }

      [Browsable(true), ReadOnly(false), Description("Allow part to be mirrored/flipped"), TypeConverterAttribute(typeof(YesNoConverter)), DisplayName("Mirror")]
      public bool Flip
      {
        get { return part.Mirror; }
        set { part.Mirror = value; }
      }

      [Browsable(true), ReadOnly(false), Description("Nest priority."), DisplayName("Priority"), TypeConverterAttribute(typeof(MyEnumConverter)), DefaultValue(NestCNSMelbelia.PriorityEnum.None)]
      public NestCNSMelbelia.PriorityEnum Priority
      {
        get { return part.Priority; }
        set
        {
          part.Priority = value;
        }
      }

      [Browsable(true), ReadOnly(false), Description("Use common cutlines"), DisplayName("Common cut"), DefaultValue(true), TypeConverterAttribute(typeof(YesNoConverter))]
      public bool CommonCut
      {
        get { return part.CommonCut; }
        set { part.CommonCut = value; }
      }

      [Browsable(true), ReadOnly(false), Description("Allow other parts to be nested inside holes of this part."), DisplayName("Use holes"), DefaultValue(true), TypeConverterAttribute(typeof(YesNoConverter))]
      public bool UseHoles
      {
        get { return part.UseHoles; }
        set { part.UseHoles = value; }
      }

      [Browsable(true), ReadOnly(false), Description("User variable 1"), User1DisplayName("User 1")]
      public string User1
      {
        get { return part.User1; }
        set { part.User1 = value; }
      }

      [Browsable(true), ReadOnly(false), Description("User variable 2"), User2DisplayName("User 2")]
      public string User2
      {
        get { return part.User2; }
        set { part.User2 = value; }
      }

      [Browsable(true), ReadOnly(false), Description("User variable 3"), User3DisplayName("User 3")]
      public string User3
      {
        get { return part.User3; }
        set { part.User3 = value; }
      }

      [Browsable(true), ReadOnly(false), Description("User variable 4"), User4DisplayName("User 4")]
      public string User4
      {
        get { return part.User4; }
        set { part.User4 = value; }
      }

      [Browsable(true), ReadOnly(false), Description("User variable 5"), User5DisplayName("User 5")]
      public string User5
      {
        get { return part.User5; }
        set { part.User5 = value; }
      }
    }

    /// <summary>
    /// Result of CoreAPI.clu, read once on Load; button9 is enabled only when this is true and
    /// IsOrgPartSelected holds.
    /// </summary>
    private bool orglic;

    private void PartPropertiesForm_Load(object sender, EventArgs e)
    {
      orglic = DALVEREX.DORROTRA.CoreAPI.clu(ad.ajm.dvx(), true, true, true);
      button9.Enabled = orglic;
    }

    private void groupBox1_Enter(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Totals cover all entities in ents, not only the selected parts. Each entity's original
    /// outline becomes a Region2d moved to its placement; areas and lengths are summed, extents
    /// merged into one box, and each polygon counted as external when counter-clockwise, otherwise
    /// as a hole.
    /// </summary>
    private void UpdateSummary()
    {
      Material2 mat2;
      Machine2 mac2;
      CamAPI.GetMatMacOrDefault(out mat2, out mac2);

      double area = 0;
      double length = 0;
      int external = 0;
      int holes = 0;

      Extents2d box = new Extents2d();

      foreach (EntityPart ep in ents)
      {
        Region2d poly2d = new Region2d(ep.Part.Part.Original);
        poly2d.Transform(ep.Matrix);

        area += poly2d.Area;
        length += poly2d.Length;
        box.Append(poly2d.Extents);

        foreach (Poly2d poly in poly2d)
        {
          if (poly.Direction == Direction.CounterClockwise)
            external++;
          else
            holes++;
        }
      }

      // With Density 7850 and Thickness 2, mdensity is 15.7; an area of 1,000,000 (1 after the
      // 1e-6 factor below) then gives a weight of 15.7 in the kilogram value unit the designer
      // sets for Weight.
      double mdensity = mat2.Density * mat2.Thickness * 0.001;
      Quantity.Value = ents.Count;
      External.Value = external;
      Holes.Value = holes;
      Length.Value = length;
      Area.Value = area;
      Weight.Value = area * 1e-6 * mdensity;
      // The box is one bounding box over all entities together, so BoxArea is not a sum of
      // per-part boxes.
      BoxArea.Value = box.Area;
      BoxWeight.Value = box.Area * 1e-6 * mdensity;
      SizeX.Value = box.Width;
      SizeY.Value = box.Height;
    }

    /// <summary>
    /// The summary is computed only here; selection changes and property edits do not recompute it.
    /// </summary>
    private void PartPropertiesForm_Shown(object sender, EventArgs e)
    {
      UpdateSummary();
      button9.Enabled = orglic && IsOrgPartSelected();
    }

    /// <summary>
    /// Switches only the display unit between millimeter and meter (inch and foot for US units);
    /// Value stays in the millimeter ValueUnit, and Refresh repaints it in the new unit.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
      if (Length.EditUnit == UnitType.Millimeter)
      {
        Length.EditUnit = UnitType.Meter;
        Length.USEditUnit = UnitType.Foot;
      }
      else
      {
        Length.EditUnit = UnitType.Millimeter;
        Length.USEditUnit = UnitType.Inch;
      }

      Length.Refresh();
    }

    /// <summary>
    /// Same toggle for Area between square meter and square millimeter (square foot and square
    /// inch); the stored value stays in square millimeters.
    /// </summary>
    private void button2_Click(object sender, EventArgs e)
    {
      if (Area.EditUnit == UnitType.SquareMeter)
      {
        Area.EditUnit = UnitType.SquareMillimeter;
        Area.USEditUnit = UnitType.SquareInch;
      }
      else
      {
        Area.EditUnit = UnitType.SquareMeter;
        Area.USEditUnit = UnitType.SquareFoot;
      }

      Area.Refresh();
    }

    /// <summary>
    /// Same area toggle, applied to the bounding-box area field.
    /// </summary>
    private void button4_Click(object sender, EventArgs e)
    {
      if (BoxArea.EditUnit == UnitType.SquareMeter)
      {
        BoxArea.EditUnit = UnitType.SquareMillimeter;
        BoxArea.USEditUnit = UnitType.SquareInch;
      }
      else
      {
        BoxArea.EditUnit = UnitType.SquareMeter;
        BoxArea.USEditUnit = UnitType.SquareFoot;
      }

      BoxArea.Refresh();
    }

    /// <summary>
    /// Toggles Weight between kilogram and gram (US pound and ounce); the value stays in kilograms.
    /// </summary>
    private void button3_Click(object sender, EventArgs e)
    {
      if (Weight.EditUnit == UnitType.KiloGram)
      {
        Weight.EditUnit = UnitType.Gram;
        Weight.USEditUnit = UnitType.Ounce;
      }
      else
      {
        Weight.EditUnit = UnitType.KiloGram;
        Weight.USEditUnit = UnitType.USPound;
      }

      Weight.Refresh();
    }

    /// <summary>
    /// Same weight toggle, applied to the bounding-box weight field.
    /// </summary>
    private void button5_Click(object sender, EventArgs e)
    {
      if (BoxWeight.EditUnit == UnitType.KiloGram)
      {
        BoxWeight.EditUnit = UnitType.Gram;
        BoxWeight.USEditUnit = UnitType.Ounce;
      }
      else
      {
        BoxWeight.EditUnit = UnitType.KiloGram;
        BoxWeight.USEditUnit = UnitType.USPound;
      }

      BoxWeight.Refresh();
    }

    /// <summary>
    /// New wrappers are built for the whole selection on every change, and a redraw is requested so
    /// the highlighted outlines follow the selection.
    /// </summary>
    private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      List<PartProperties> props = new List<PartProperties>();
      foreach (int index in listBox1.SelectedIndices)
      {
        PartDef pd = listBox1.Items[index] as PartDef;

        props.Add(new PartProperties(pd));

        CustomerEditor.AddCustomer(pd.Customer);
      }

      PropertyGrid.SelectedObjects = props.ToArray();
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

      button9.Enabled = orglic && IsOrgPartSelected();
    }

    /// <summary>
    /// True only when exactly one item is selected, it is a PartDef and its DBID is not negative;
    /// button9_Click repeats these checks before using the id.
    /// </summary>
    private bool IsOrgPartSelected()
    {
      if (listBox1.SelectedItems.Count != 1) return false;
      PartDef part = listBox1.SelectedItem as PartDef;
      if (part == null) return false;
      if (part.DBID < 0) return false;
      return true;
    }

    /// <summary>
    /// Needed because DrawMode is OwnerDrawFixed; only the part name is drawn. e.Index is -1 when
    /// there is nothing to draw, so the background is painted and the method returns.
    /// </summary>
    private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
    {
      e.DrawBackground();

      int index = e.Index;
      if (index < 0) return;

      PartDef pd = listBox1.Items[index] as PartDef;

      Brush b = SystemBrushes.ControlText;
      if ((e.State & DrawItemState.Selected) > 0)
        b = SystemBrushes.HighlightText;

      e.Graphics.DrawString(pd.Name, listBox1.Font, b, e.Bounds);
    }

    /// <summary>
    /// The redraw handler is removed first, then the size is stored under the same keys the
    /// constructor reads.
    /// </summary>
    private void PartPropertiesForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      SystemEvents.OnRedrawWorld -= SystemEvents_OnRedrawWorld;

      using (UserConfig uc = new UserConfig(ad.ajm.gnx(), true))
      {
        uc[ad.ajm.isb()] = Size.Width;
        uc[ad.ajm.isc()] = Size.Height;
      }

      for(int i = 0; i < listBox1.Items.Count; i++)
      {
        PartDef pd = listBox1.Items[i] as PartDef;

        pd.Uncache();
      }
    }

    /// <summary>
    /// Same millimeter/meter toggle as button1_Click, applied to SizeX.
    /// </summary>
    private void button6_Click(object sender, EventArgs e)
    {
      if (SizeX.EditUnit == UnitType.Millimeter)
      {
        SizeX.EditUnit = UnitType.Meter;
        SizeX.USEditUnit = UnitType.Foot;
      }
      else
      {
        SizeX.EditUnit = UnitType.Millimeter;
        SizeX.USEditUnit = UnitType.Inch;
      }

      SizeX.Refresh();
    }

    /// <summary>
    /// Same millimeter/meter toggle, applied to SizeY.
    /// </summary>
    private void button7_Click(object sender, EventArgs e)
    {
      if (SizeY.EditUnit == UnitType.Millimeter)
      {
        SizeY.EditUnit = UnitType.Meter;
        SizeY.USEditUnit = UnitType.Foot;
      }
      else
      {
        SizeY.EditUnit = UnitType.Millimeter;
        SizeY.USEditUnit = UnitType.Inch;
      }

      SizeY.Refresh();
    }

    /// <summary>
    /// For every placed instance of each selected part, each closed polygon from CalcDiff with area
    /// above 0.1 gets a circle one unit larger than its bounding circle, at least radius 3: a
    /// bounding radius of 1.5 becomes 2.5 and is raised to 3, while 5 becomes 6.
    /// </summary>
    private void button8_Click(object sender, EventArgs e)
    {
      foreach (int index in listBox1.SelectedIndices)
      {
        PartDef rd = listBox1.Items[index] as PartDef;

        foreach (EntityPart ep in dict[rd.guid])
        {
          foreach (Poly2d p2d in ep.CalcDiff())
          {
            if (!p2d.Closed || p2d.Area <= 0.1) continue;

            Circle2d c2d = BoundingCircle.Calculate(p2d);
            c2d.Radius += 1;
            if (c2d.Radius < 3)
              c2d.Radius = 3;

            CadAPI.AddCircle(c2d);
          }
        }
      }

      DALVEREX.DORROTRA.CoreAPI.Redraw();
    }

    /// <summary>
    /// Works only for a single selected part with a non-negative DBID, and only opens PartForm when
    /// the database holds exactly one matching row.
    /// </summary>
    private void button9_Click(object sender, EventArgs e)
    {
      PartDef part = listBox1.SelectedItem as PartDef;

      if (part == null) return;
      if (part.DBID < 0) return;

      int id = part.DBID;

      DBSQLite3 db = DBSQLite3.Create(CoreAPI.PathShared + ad.ajm.gja());
      List<Row> rows = db.Select(ad.ajm.isd() + id.ToString());

      if (rows.Count != 1) return;

      using (PartForm a = new PartForm(id))
      {
        if (a.ShowDialog() == DialogResult.OK)
        {
          // After OK the row is read again and its quantity, customer, name and Borland-format
          // date are copied into the PartDef; both controls are then refreshed to show them.
          rows = db.Select(ad.ajm.ise() + id.ToString());
          part.Quantity = rows[0].AsInt(ad.ajm.gjd());
          part.Customer = rows[0].AsString(ad.ajm.gje());
          part.Name = rows[0].AsString(ad.ajm.gea());
          part.Date = OrganizerForm.FromBorlandDate(rows[0].AsDouble(ad.ajm.gjf()));
          
          PropertyGrid.Refresh();
          listBox1.Refresh();
        }
      }

    }

    /// <summary>
    /// Repaints the list so an edited part name appears at once.
    /// </summary>
    private void PropertyGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
    {
      listBox1.Refresh();
    }
  }
}
