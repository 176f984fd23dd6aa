/*
 * Models a machine with a bar carrying a row of tools (nozzles) over a table, and animates it over
 * time. SimBar owns one bar motor and a list of tool motors, all of them SimMotor objects. DriveTo
 * and ToolSetup give each motor an arc and a start and end time, and Position evaluates that arc
 * at the shared static SimBar.CurrentTime, so moving CurrentTime forward animates the whole bar.
 * Init must run before any other SimBar member, because it creates setup, Bar and Tools. SNode
 * pairs a copied segment with its time window, and LevInfo lets polylines be sorted by area,
 * largest first.
 */
using System;
using System.Collections.Generic;

namespace Cam2d2
{
  // Class to hold a text message and its corresponding time input

  public class SInfoText
  {
    public string txt;
    public double starttime;
    public SInfoText(string s,double t)
    { txt = s; starttime = t;}
  };

  // A class to group items in the table visualization
  // Segment/Engraving and corresponding time information (start and end)
  // Also tracks the original order of items in a group (so grouping is simple to undo/track)

  public class SNode
  {
    public DALVEREX.Genamo.Arc2d segment;
    public double starttime;
    public double endtime;
    public double groupend;
    public int toolid;
    public int orig;
    public SimNode simnode;
    public bool active;
    public bool marking;
    public int rapidtype; // -1 none  0-user  1 Unit
    public double XOffset;
    public double YOffset;

    /// <summary>
    /// Copies the segment only when one is given, so segment stays null otherwise; groupend starts
    /// equal to endtime.
    /// </summary>
    public SNode(DALVEREX.Genamo.Arc2d segment, double starttime, double endtime, 
      int toolid, int orig, SimNode simnode, bool active, bool marking, int rapidtype,
       double xoff, double yoff)
    {
      this.segment = null;
      if (segment != null)
      {
        this.segment = new DALVEREX.Genamo.Arc2d(segment);
      }
      this.starttime = starttime;
      this.endtime = endtime;
      this.groupend = endtime;
      this.toolid = toolid;
      this.orig = orig;
      this.simnode = simnode;
      this.active = active;
      this.marking = marking;
      this.rapidtype = rapidtype;
      this.XOffset = xoff;
      this.YOffset = yoff;
    }

    /// <summary>
    /// Deep-copies the segment, but shares the simnode reference with the source node.
    /// </summary>
    public SNode(SNode s)
    {
      segment = new DALVEREX.Genamo.Arc2d(s.segment);
      starttime = s.starttime;
      endtime = s.endtime;
      groupend = s.groupend;
      toolid = s.toolid;
      orig = s.orig;
      simnode = s.simnode;
      active = s.active;
      marking = s.marking;
      rapidtype = s.rapidtype;
      XOffset = s.XOffset;
      YOffset = s.YOffset;
    }

    public override string ToString()
    {
      // Wraps the simnode text between an opening and a closing tag built from the default object
      // string (the type name), so simnode must be set.
      return "[" + base.ToString() + "]" + simnode.ToString() + "[/" + base.ToString() + "]";
    }
  }

  public class SimBar
  {
    public SimSetup setup;

    /// <summary>
    /// Start of the bar in table coordinates, set by Init so the bar is centred on the table; for
    /// example a bar of 3000 over a table of 2000 gives -500.
    /// </summary>
    private double BarPos;
    public SimMotor Bar;
    /// <summary>
    /// Shared clock for every motor; Position and Done read it, so advancing it moves all bars and
    /// tools together.
    /// </summary>
    public static double CurrentTime {get;set;}
    
    public List<SimTool> Tools;

    /// <summary>
    /// The bar follows arc a, and each tool that is not parked follows a copy of a, shifted by that
    /// tool's offset from the first tool, so all tools trace parallel paths between CurrentTime and
    /// endtime.
    /// </summary>
    public void DriveTo(DALVEREX.Genamo.Arc2d a,double endtime)
    {      
      if (Bar != null)
        Bar.DriveTo(a, CurrentTime, endtime);

      // Bar.DriveTo runs first, so ToolPos now uses the new bar arc at its start; the bar
      // coordinate cancels out in each difference anyway.
      DALVEREX.Genamo.Point2d first = FirstToolPos();

      for (int i = 0; i < Tools.Count; i++)
      {
        DALVEREX.Genamo.Vector2d diff = ToolPos(i) - first;

        // A null arc is passed on as null, which leaves each tool holding its last stored
        // position.
        DALVEREX.Genamo.Arc2d a2 = null;
        if (a != null)
        {
          a2 = new DALVEREX.Genamo.Arc2d(a);
          a2.Translate(diff);
        }

        if (!Tools[i].parked)
          Tools[i].DriveTo(a2, CurrentTime, endtime);
      }
    }

    /// <summary>
    /// True only when the bar and every tool have passed their end time.
    /// </summary>
    public bool Done
    {
      get
      {        
        if (!Bar.Done)
          return false;

        foreach (SimTool st in Tools)
        {
          if (!st.Done)
            return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Origo and offset are added to drawing coordinates; offset also shifts the targets of parked
    /// tools in ToolSetup.
    /// </summary>
    public DALVEREX.Genamo.Point2d origo = new DALVEREX.Genamo.Point2d(0, 0);

    public DALVEREX.Genamo.Point2d offset = new DALVEREX.Genamo.Point2d(0, 0);

    /// <summary>
    /// Tool radius comes from the machine's tool outside diameter. X orientation pairs a Y motor
    /// for the bar with X tools, since the tools slide along the bar.
    /// </summary>
    public void Init(SimSetup n)
    {
      Cam2d2.Material2 material;
      Cam2d2.Machine2 machine;
      Cam2d2.CamAPI.GetMatMacOrDefault(out material, out machine);
      ToolRadius = machine.ToolOutsideDiameter * 0.5;

      setup = n;

      CurrentTime = 0;

      Bar = n.XOrientation ? SimMotor.YMotor() : SimMotor.XMotor();

      Tools = new List<SimTool>();

      double xx = 0, ToolDiff = 0;
      // With a reversed axis, every tool is shifted back by the row length, so with 4 nozzles
      // spaced 50 apart the positions are -150, -100, -50 and 0 instead of 0 to 150.
      if (n.AxisReversed)
      {
        if (n.XOrientation)
          ToolDiff = (n.NumNozzles - 1) * setup.NozzleMinDist;
        else
          ToolDiff = (n.NumNozzles - 1) * setup.NozzleMinDist;
      }
      for (int i = 0; i < n.NumNozzles; i++)
      {
        Tools.Add(n.XOrientation ? SimTool.XTool() : SimTool.YTool());
        Tools[i].pos = xx - ToolDiff;
        Tools[i].id = i;
        xx += setup.NozzleMinDist;
      }

      if (n.XOrientation)
        BarPos = -(n.BarLength - n.TableXLen) * 0.5;
      else
        BarPos = -(n.BarLength - n.TableYLen) * 0.5;

      Bar.pos = 0;
    }

    /// <summary>
    /// Bit i of ActiveTools activates tool i, counted from the far end when the axis is reversed;
    /// for example mask 5 (binary 101) on 4 tools activates tools 0 and 2, or tools 3 and 1 when
    /// reversed.
    /// </summary>
    public void SetActiveTools(SimToolset toolset)
    {
      bool rev = setup.AxisReversed;

      for (int i = 0; i < Tools.Count; i++)
      {
        int index = i;
        if (rev)
          index = Tools.Count - i - 1;

        int bs = (int)Math.Pow(2, i);
        Tools[index].active = ((toolset.ActiveTools & bs) == bs);
        Tools[index].parked = false;
      }

      // Parking marks only the inactive tools at the two ends, before the first active tool and
      // after the last one; inactive tools between active ones stay unparked, and with no active
      // tool every tool is parked.
      if (setup.NozzleParking)
      {
        for (int i = 0; i < Tools.Count; i++)
        {
          if (Tools[i].active)
            break;
          Tools[i].parked = true;
        }

        for (int i = Tools.Count - 1; i >= 0; i--)
        {
          if (Tools[i].active)
            break;
          Tools[i].parked = true;
        }
      }
    }

    /// <summary>
    /// Activates tools as SetActiveTools does, stores the toolset offsets in setup, then sends each
    /// tool to its new place over a time derived from toolset.Speed.
    /// </summary>
    public void ToolSetup(SimToolset toolset)
    {
      setup.ToolDX = toolset.XOffset;
      setup.ToolDY = toolset.YOffset;

      bool rev = setup.AxisReversed;
      for (int i = 0; i < Tools.Count; i++)
      {
        int index = i;
        if (rev)
          index = Tools.Count - i - 1;

        int bs = (int)Math.Pow(2, i);
        Tools[index].active = ((toolset.ActiveTools & bs) == bs);
        Tools[index].parked = false;
      }

      if (setup.NozzleParking)
      {
        for (int i = 0; i < Tools.Count; i++)
        {
          if (Tools[i].active)
            break;
          Tools[i].parked = true;
        }

        for (int i = Tools.Count - 1; i >= 0; i--)
        {
          if (Tools[i].active)
            break;
          Tools[i].parked = true;
        }
      }
    
      // Unit direction along the bar in which tools are laid out, flipped when the axis is
      // reversed.
      DALVEREX.Genamo.Vector2d dir = new DALVEREX.Genamo.Vector2d(0, 1);
      if (setup.XOrientation)
        dir = new DALVEREX.Genamo.Vector2d(1, 0);

      if (rev)
      {
        dir.x = -dir.x;
        dir.y = -dir.y;
      }

      DALVEREX.Genamo.Point2d nozzleFirst = ToolPos(0);
      if (rev)
        nozzleFirst = ToolPos(Tools.Count - 1);


      // Parking reference point at the start of the bar, or at its far end when reversed, measured
      // along whichever axis the bar spans.
      DALVEREX.Genamo.Point2d StartPt =
         new DALVEREX.Genamo.Point2d(BarPos - setup.PrepXPos, nozzleFirst.y);
      if (rev)
        StartPt =
              new DALVEREX.Genamo.Point2d(BarPos + setup.BarLength - setup.PrepXPos, nozzleFirst.y);
      if (!setup.XOrientation)
      {
        StartPt =
           new DALVEREX.Genamo.Point2d(nozzleFirst.x, BarPos - setup.PrepYPos);
        if (rev)
          StartPt =
             new DALVEREX.Genamo.Point2d(nozzleFirst.x, BarPos + setup.BarLength - setup.PrepYPos);
      }
      // Dist adds ToolDists[i - 1] for each tool after the first, so ToolDists needs one entry
      // fewer than there are tools; for example {40, 60} places tools 1 and 2 at 40 and 100 from
      // nozzleFirst.
      double dist = 0;
      // Stays true until an unparked tool is seen, so parked tools before it stack at the start of
      // the bar and those after it stack at the far end.
      bool first = true;

      for (int i = 0; i < Tools.Count; i++)
      {
        int index = i;
        if (rev)
          index = Tools.Count - i - 1;

        if (i > 0)
          dist += toolset.ToolDists[i - 1];

        if (Tools[index].parked)
        {
          // Leading parked tools go i spacings from StartPt. Trailing ones count back from the bar
          // end; for example with a bar of 3000, 4 tools and spacing 50, tool 3 lands 3000 from
          // StartPt and tool 2 lands 2950.
          DALVEREX.Genamo.Point2d PtEnd = StartPt + (dir * i * setup.NozzleMinDist);
          if (!first)
            PtEnd = StartPt + (dir * (setup.BarLength)) - (dir * (Tools.Count - i - 1) * setup.NozzleMinDist);
          if (setup.XOrientation)
            PtEnd.x += offset.x;
          else
            PtEnd.y += offset.y;

          DALVEREX.Genamo.Arc2d a = new DALVEREX.Genamo.Arc2d(ToolPos(index), PtEnd);

          double len = a.Length;
          // Length over a per-minute speed, times 60000, gives the travel time in the same units
          // that Feed converts back from.
          double sec = (len / toolset.Speed) * 60000;

          Tools[index].DriveTo(a, CurrentTime, CurrentTime + sec);
        }
        else
        {
          first = false;
          DALVEREX.Genamo.Point2d PtEnd = nozzleFirst + (dir * dist);
          DALVEREX.Genamo.Arc2d a = new DALVEREX.Genamo.Arc2d(ToolPos(index), PtEnd);
          double len = a.Length;
          double sec = (len / toolset.Speed) * 60000;
          Tools[index].DriveTo(a, CurrentTime, CurrentTime + sec);
        }
      }
    }
    /// <summary>
    /// Draws the table outline shifted by the negative prep position, then the bar as a filled band
    /// 400 longer than the bar and 200 wide, then each tool, using colours chosen for a dark or
    /// light background.
    /// </summary>
    public void Draw(Turtle.Painter p)
    {
      bool isdark = DALVEREX.DORROTRA.CoreAPI.IsDarkBackground();

      p.LineWidth = 1;
      p.LineStyle = Turtle.LineStyle.Solid;
      p.Color = isdark ? 0xffffff : 0x000000;

      DALVEREX.Genamo.Point2d prep = new DALVEREX.Genamo.Point2d(-setup.PrepXPos, -setup.PrepYPos);

      DrawRect(p, prep.x + origo.x + offset.x, prep.y + origo.y + offset.y, setup.TableXLen, setup.TableYLen, false, isdark);
      if (setup.XOrientation)
        DrawRect(p, BarPos + prep.x + origo.x + offset.x - 200, Bar.Position() + 100 + origo.y, setup.BarLength + 400, 200, true, isdark);
      else
        DrawRect(p, Bar.Position() + 100 + origo.x, BarPos + prep.y + origo.y + offset.y - 200, 200, setup.BarLength + 400, true, isdark);

      DALVEREX.Genamo.Point2d toolExtra = new DALVEREX.Genamo.Point2d(setup.ToolDX, setup.ToolDY);
      for (int i = 0; i < Tools.Count; i++)
      {
        p.Color = isdark ? 0xffffff : 0x00000;
        
        if (!Tools[i].active)
          DrawToolCircle(p, ToolPos(i) + origo, ToolRadius, false, isdark);
        if (Tools[i].active)
        {
          // When the toolset offset is more than 0.1, an active tool is drawn as a plain circle
          // plus a translucent green square at the offset point; otherwise it gets a bold circle,
          // a crosshair and a red centre mark.
          if (toolExtra.Distance(DALVEREX.Genamo.Point2d.Origo) > 0.1)
          {
            DrawToolCircle(p, ToolPos(i) + origo, ToolRadius, false, isdark);

            DALVEREX.Genamo.Point2d pt = ToolPos(i) + origo + toolExtra;
            p.Color =  isdark ? 0x90ee90 : 0x008000;
            p.LineWidth = 2;
            DrawRect(p, pt.x - 10, pt.y - 10, 20, 20, false, isdark);
            p.LineWidth = 1;


            p.Opacity = 0.2;
            p.FillRectangleT(pt.x - 10, pt.y - 10, pt.x + 10, pt.y + 10);
            p.Opacity = 1.0;
          }
          else
          {
            DrawToolCircle(p, ToolPos(i) + origo, ToolRadius,true, isdark);
            DALVEREX.Genamo.Point2d pt = ToolPos(i) + origo;
            p.LineWidth = 0;
            p.DrawLineT(pt.x - ToolRadius, pt.y, pt.x + ToolRadius, pt.y);
            p.DrawLineT(pt.x, pt.y - ToolRadius, pt.x, pt.y + ToolRadius);
            p.Color = 0xff0000;
            p.LineWidth = 2;
            p.DrawCircleT(pt.x, pt.y, 4);
            p.LineWidth = 1;
          }
        }
      }
    }

    /// <summary>
    /// Scans from the first tool in physical order (the last index when reversed) and returns (0,0)
    /// when no tool is active.
    /// </summary>
    public DALVEREX.Genamo.Point2d FirstActiveToolPos()
    {
      bool rev = setup.AxisReversed;
      for (int i = 0; i < Tools.Count; i++)
      {
        int index = i;
        if (rev)
        {
          index = Tools.Count - i - 1;
        }

        if (Tools[index].active)
        {
          return ToolPos(index);
        }
      }
      return new DALVEREX.Genamo.Point2d(0, 0);
    }

    /// <summary>
    /// With parking enabled, the first active tool is the one that follows the path, so it serves
    /// as the reference; otherwise the physical first tool does.
    /// </summary>
    public DALVEREX.Genamo.Point2d FirstToolPos()
    {
      if (setup.NozzleParking)
      {
        return FirstActiveToolPos();
      }
      else
      {
        if (setup.AxisReversed)
          return ToolPos(Tools.Count - 1);
        else
          return ToolPos(0);
      }
    }

    /// <summary>
    /// Returns 0 when no tool is active.
    /// </summary>
    public double FirstActiveToolFeed()
    {
      bool rev = setup.AxisReversed;
      for (int i = 0; i < Tools.Count; i++)
      {
        int index = i;
        if (rev)
        {
          index = Tools.Count - i - 1;
        }

        if (Tools[index].active)
        {
          return Tools[index].Feed();
        }
      }
      return 0;
    }

    /// <summary>
    /// In X orientation the tool supplies x and the bar supplies y, and the other way round
    /// otherwise; each call also refreshes the motors' cached pos through Position.
    /// </summary>
    public DALVEREX.Genamo.Point2d ToolPos(int i)
    {
      if (setup.XOrientation)
        return new DALVEREX.Genamo.Point2d(Tools[i].Position(), Bar.Position());
      return new DALVEREX.Genamo.Point2d(Bar.Position(), Tools[i].Position());
    }

    /// <summary>
    /// The filled variant paints at 10% opacity, then outlines the rectangle and leaves the colour
    /// set to the outline colour.
    /// </summary>
    private void DrawRect(Turtle.Painter p, double x, double y, double w, double h, bool fill,bool isdark)
    {
      if (fill)
      {
        p.Color = isdark ? 0xffffff : 0xADD8E6;
        p.Opacity = 0.1;
        p.FillRectangleT(x, y, x + w, y + h);
        p.Opacity = 1.0;
        p.Color = isdark ? 0xffffff : 0x000000;
        p.DrawRectangleT(x, y, x + w, y + h);
      }
      else
      {
        p.DrawRectangleT(x, y, x + w, y + h);
      }

    }

    /// <summary>
    /// Draws the tool-radius circle plus a fixed 15-unit inner circle, at width 2 when active and 1
    /// otherwise, and always leaves the line width at 1.
    /// </summary>
    private void DrawToolCircle(Turtle.Painter p, DALVEREX.Genamo.Point2d pt,
        double r, bool active, bool isdark)
    {
      if (!active)
      {
        p.Color = isdark ? 0xffffff : 0x000000;
        p.LineStyle = Turtle.LineStyle.Solid;
        p.LineWidth = 1;
        p.DrawCircleT(pt.x, pt.y, r);
        p.LineWidth = 1;
        p.DrawCircleT(pt.x, pt.y, 15);
      }
      else
      {
        p.Color = isdark ? 0xffffff : 0x000000;
        p.LineStyle = Turtle.LineStyle.Solid;
        p.LineWidth = 2;
        p.DrawCircleT(pt.x, pt.y, r);
        p.LineWidth = 2;
        p.DrawCircleT(pt.x, pt.y, 15);
      }
      p.LineWidth = 1;
    }

    /// <summary>
    /// Draws an X whose arms span r on each side of pt, in world coordinates.
    /// </summary>
    private void DrawCross(DALVEREX.DORROTRA.XORDrawer s,
  DALVEREX.Genamo.Point2d pt, double r)
    {
      DALVEREX.Genamo.Point2d p1 = new DALVEREX.Genamo.Point2d(pt.x - r, pt.y - r);
      DALVEREX.Genamo.Point2d p2 = new DALVEREX.Genamo.Point2d(pt.x + r, pt.y + r);
      DALVEREX.Genamo.Point2d p3 = new DALVEREX.Genamo.Point2d(pt.x - r, pt.y + r);
      DALVEREX.Genamo.Point2d p4 = new DALVEREX.Genamo.Point2d(pt.x + r, pt.y - r);

      s.DrawWorldLine(p1, p2);
      s.DrawWorldLine(p3, p4);
    }

    /// <summary>
    /// Default used until Init replaces it with half the machine's tool outside diameter.
    /// </summary>
    double ToolRadius = 100;

    /// <summary>
    /// Simpler overlay without the prep, origo or offset shifts: the table, the bar and a 200 by
    /// 200 square per tool, all in translucent green.
    /// </summary>
    internal void Draw(System.Drawing.Graphics g)
    {
      System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(
      System.Drawing.Color.FromArgb(50, System.Drawing.Color.Green));

      DrawRectangle(b, 0, 0, setup.TableXLen, setup.TableYLen, g);
      if (setup.XOrientation)
        DrawRectangle(b, BarPos, Bar.Position() + 100, setup.BarLength, 200, g);
      else
        DrawRectangle(b, Bar.Position() + 100, BarPos, 200, setup.BarLength, g);

      for (int i = 0; i < Tools.Count; i++)
      {
        DALVEREX.Genamo.Point2d pt = ToolPos(i);
        DrawRectangle(b, pt.x - 100, pt.y - 100, 200, 200, g);
      }
    }

    private void DrawRectangle(System.Drawing.Brush b, double x, double y, double w, double h
    , System.Drawing.Graphics g)
    {
      // Converts the world extents to a screen rectangle of the current drawing before filling.
      Turtle.Rectangle2i screenrect = DALVEREX.DORROTRA.DirectDrawUtil.ToScreen(
        DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, new DALVEREX.Genamo.Extents2d(x, y, x + w, y + h));
      g.FillRectangle(b, screenrect.XMin, screenrect.YMin, screenrect.Width, screenrect.Height);
    }

    public int ActiveTools()
    {
      int ret = 0;
      foreach (SimTool st in Tools)
        if (st.active)
          ret++;
      return ret;
    }
  }

  /// <summary>
  /// Single-axis motor; pos caches the last computed coordinate, while arc, start and end describe
  /// the current move.
  /// </summary>
  public class SimMotor
  {
    public double pos;
    public DALVEREX.Genamo.Arc2d arc;
    public double end;

    public static SimMotor XMotor()
    {
      return new SimMotor(true);
    }

    public static SimMotor YMotor()
    {
      return new SimMotor(false);
    }


    /// <summary>
    /// Selects whether Position reads x or y from the arc point.
    /// </summary>
    protected bool XAligned = true;
    public double start = -1;

    public SimMotor(bool xaligned)
    {
      XAligned = xaligned;
    }
    public SimMotor()
    {
    }

    /// <summary>
    /// Stores a copy of the arc, so later changes to the caller's arc do not affect the motion; a
    /// null arc makes Position return the stored pos.
    /// </summary>
    public void DriveTo(DALVEREX.Genamo.Arc2d a, double startime, double endtime)
    {
      arc = null;

      if (a != null)
        arc = new DALVEREX.Genamo.Arc2d(a);

      start = startime;
      end = endtime;
    }

    /// <summary>
    /// Arc length per unit time, times 60000; for example a length of 600 over 36000 gives 1000 per
    /// minute. Returns 0 for a null arc or a window that is not positive.
    /// </summary>
    public double Feed()
    {
      double duration = end - start;
      if (duration <= 0)
        return 0;

      if (arc == null)
        return 0;

      return (arc.Length / duration) * 60000; //mr per minute
    }

    /// <summary>
    /// Takes the elapsed fraction of the time window, clamped to 0..1, and evaluates the arc there;
    /// for example start 1000, end 3000 and CurrentTime 2500 give f = 0.75. A window that is not
    /// positive gives f = 0, the arc start.
    /// </summary>
    public double Position()
    {
      if (arc == null)
        return pos;

      double s = start;
      double e = end;

      double f = 0;

      if (e - s > 0)
        f = (SimBar.CurrentTime - s) / (e - s);

      if (f < 0)
        f = 0;
      if (f > 1)
        f = 1;

      DALVEREX.Genamo.Point2d p = arc.Eval(f);

      pos = XAligned ? p.x : p.y;

      return pos;
    }

    /// <summary>
    /// For a backward window, where end is before start, the comparison is reversed.
    /// </summary>
    public bool Done
    {
      get
      {
        if (end >= start)
          return SimBar.CurrentTime > end;
        else
          return SimBar.CurrentTime < end;
      }
    }
  }

  /// <summary>
  /// A motor with flags for activation and parking, plus its index on the bar.
  /// </summary>
  public class SimTool : SimMotor
  {
    public bool parked = false;
    public bool drill = false;
    public bool mark = false;
    public static SimTool XTool()
    {
      return new SimTool(true);
    }

    public static SimTool YTool()
    {
      return new SimTool(false);
    }

    public int id = -1;
    public bool active = true;

    public SimTool(bool xaligned)
    {      
      XAligned = xaligned;
    }


  }

  public class MyTrackBar : System.Windows.Forms.TrackBar
  {
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern int SendMessage(IntPtr hWnd, UInt32 msg, Int32 wParam, Int32 lParam);
    /// <summary>
    /// Packs loWord into the low 16 bits and hiWord into the high 16 bits; for example (1, 1) gives
    /// 0x10001.
    /// </summary>
    private static int MakeParam(int loWord, int hiWord)
    {
      return (hiWord << 16) | (loWord & 0xffff);
    }

    /// <summary>
    /// Sends a fixed window message to this control each time it gains focus, after the base
    /// handling.
    /// </summary>
    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      SendMessage(this.Handle, 0x128, MakeParam(1, 1), 0);
    }

  }

  /// <summary>
  /// Describes a polyline for nesting by level, with a sample point, its extents, its area and
  /// parent and child indices; it sorts largest area first.
  /// </summary>
  class LevInfo : IComparable
  {
    public DALVEREX.Genamo.Poly2d Pl;
    public DALVEREX.Genamo.Point2d Pt;
    public DALVEREX.Genamo.Extents2d Extents;
    public int tools;
    public double tool_dist;
    public bool ghost;
    public int Level;
    public double Area;
    public int Parent = -1;
    public int Index = -1;
    public int Created = -1;
    public List<int> Children = new List<int>();

    public LevInfo(DALVEREX.Genamo.Poly2d p, int i)
    {
      Pl = p;
      Pt = p.Arc(0).MidPoint;
      // The sample point is moved 0.001 perpendicular to the first arc, away from its midpoint.
      double tan = p.Arc(0).Tangent(Pt) + Math.PI * 0.5;
      Pt = Pt.Polar(tan, 0.001); // make sure it's inside

      Index = i;
      Area = Pl.Area;
      // Open polylines get area 0, so they sort after every closed one with a positive area.
      if (!Pl.Closed)
        Area = 0;
      Extents = Pl.Extents;
    }

    /// <summary>
    /// Orders by descending area and treats equal areas as equal; obj must be a LevInfo.
    /// </summary>
    public int CompareTo(object obj)
    {
      LevInfo p = obj as LevInfo;
      if (Area > p.Area)
      {
        return -1;
      }
      if (Area < p.Area)
      {
        return 1;
      }
      return 0;
    }

  };



}
