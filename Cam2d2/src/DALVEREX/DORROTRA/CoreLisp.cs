/*
 * Gives Lisp scripts a library of built-in functions for the drawing editor, the file system, XML,
 * a SQLite database, the clipboard, networking and user prompts. The constructor binds each
 * function name, taken from an ajm accessor, to a handler. Each handler pulls its arguments off
 * the Cons list with the engine's Get*Arg calls, usually ends with CheckArgSentinel, calls
 * CoreAPI, a command class or the .NET library, and returns a Lisp value. Helpers such as
 * GetPointArg, GetEntitiesArg and ToPointList convert between Lisp lists and points or entities.
 * The static marker and markerColor are shared by LispCadMarker, the overlay redraw handler and
 * the exit callback, and lastTCPIPTime carries the send spacing from one TCP send to the next.
 */
using ad;
using DALVEREX.Genamo;
using DORROTRA;
using DORROTRA.ILISP;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Turtle;
using static System.Environment;
using Font = System.Drawing.Font;

namespace DALVEREX.DORROTRA
{
  /// <summary>
  /// Every registered handler has the shape (LispEngine, Cons) -&gt; object. Returning null gives
  /// scripts nil, TypeT.T gives true, and Cons chains or ArrayToList build lists.
  /// </summary>
  public class CoreLisp : LispEngine
  {
    /// <summary>
    /// All bindings are made here, so a handler can only be reached from scripts after an instance
    /// has been constructed.
    /// </summary>
    public CoreLisp()
    {
      // Runs before the registrations below.
      IGuppy.Init(this);

      // Several handlers are bound twice: point, angle, distance and redraw each also appear under
      // a second name further down.
      Defun(ajm.knj(), LispGetPoint);
      Defun(ajm.knk(), LispGetAngle);
      Defun(ajm.knl(), LispGetDist);
      Defun(ajm.knm(), LispGetString);
      Defun(ajm.knn(), LISPMsgBox);
      Defun(ajm.kno(), LISPYesNo);
      Defun(ajm.knp(), LISPWarning);
      Defun(ajm.knq(), LISPGetInt);
      Defun(ajm.knr(), LISPGetReal);
      Defun(ajm.kns(), LispFileValidFilename);
      Defun(ajm.knt(), LispFileFindAll);
      Defun(ajm.knu(), LispDirFindAll);
      Defun(ajm.knv(), LispFileDelete);
      Defun(ajm.knw(), LispFileNameOnly);
      Defun(ajm.knx(), LispFileDirOnly);
      Defun(ajm.kny(), LispFileExists);
      Defun(ajm.knz(), LispFileCopy);
      Defun(ajm.koa(), LispFileOpenDialog);
      Defun(ajm.kob(), LispFileSaveDialog);
      Defun(ajm.koc(), LispFileDirDialog);
      Defun(ajm.kod(), LispFileMakeDir);
      Defun(ajm.koe(), LispFileTime);
      Defun(ajm.kof(), LispFileReadLines);
      Defun(ajm.kog(), LispFileSize);
      Defun(ajm.koh(), LispReadIniFile);
      Defun(ajm.koi(), LispGetVar);
      Defun(ajm.koj(), LispSearch);
      Defun(ajm.kok(), LISPPrintString);
      Defun(ajm.kol(), LISPPrintFile);
      Defun(ajm.kom(), LISPRedraw);
      Defun(ajm.kon(), LISPBeep);
      Defun(ajm.koo(), LISPModules);
      Defun(ajm.kop(), LISPGuid);
      Defun(ajm.koq(), LISPLtf);
      Defun(ajm.kor(), LISPCommand);
      Defun(ajm.kos(), LISPPrin);
      Defun(ajm.kot(), LISPCloseDorrotra);
      Defun(ajm.kou(), LISPAngDiff);
      Defun(ajm.kov(), LISPXMLCreate);
      Defun(ajm.kow(), LISPXMLNode);
      Defun(ajm.kox(), LISPXMLAttrib);
      Defun(ajm.koy(), LISPXMLSave);
      Defun(ajm.koz(), LISPXMLLoad);
      Defun(ajm.kpa(), LISPXMLInfo);
      Defun(ajm.kpb(), LISPXMLChilds);
      Defun(ajm.kpc(), LISPUCSet);
      Defun(ajm.kpd(), LISPUCGet);
      Defun(ajm.kpe(), LISPSqlRun);
      Defun(ajm.kpf(), LISPSqlGet);
      Defun(ajm.kpg(), LISPSqlSet);
      Defun(ajm.kph(), LISPSqlDate);
      Defun(ajm.kpi(), LISPStringToDate);
      Defun(ajm.kpj(), LISPCSVImport);
      Defun(ajm.kpk(), LISPClipGet);
      Defun(ajm.kpl(), LISPClipSet);
      // The same handler is registered under a second name, so both names behave identically.
      Defun(ajm.kpm(), LispGetPoint);
      Defun(ajm.kpn(), LispGetCorner);
      Defun(ajm.kpo(), LispGetAngle);
      Defun(ajm.kpp(), LispGetDist);
      Defun(ajm.kpq(), LISPRegen);
      Defun(ajm.kpr(), LISPRedraw);
      Defun(ajm.kps(), LISPMove);
      Defun(ajm.kpt(), LISPRotate);
      Defun(ajm.kpu(), LISPMirror);
      Defun(ajm.kpv(), LISPScale);
      Defun(ajm.kpw(), LISPCopy);
      Defun(ajm.kpx(), LISPDelete);
      Defun(ajm.kpy(), LISPSave);
      Defun(ajm.kpz(), LISPSaveAs);
      Defun(ajm.kqa(), LISPOpen);
      Defun(ajm.kqb(), LISPInsertFile);
      Defun(ajm.kqc(), LISPSaveImage);
      Defun(ajm.kqd(), LISPColor);
      Defun(ajm.kqe(), LISPLayer);
      Defun(ajm.kqf(), LISPExtents);
      Defun(ajm.kqg(), LISPNew);
      Defun(ajm.kqh(), LISPCloseDrawing);
      Defun(ajm.kqi(), LISPSetAttribute);
      Defun(ajm.kqj(), LISPGetAttribute);
      Defun(ajm.kqk(), LISPXDATA);
      Defun(ajm.kql(), LISPXDATALIST);
      Defun(ajm.kqm(), LISPSelfReplace);
      Defun(ajm.kqn(), LISPSSGet);
      Defun(ajm.kqo(), LISPEntsel);
      Defun(ajm.kqp(), LISPZoomExtents);
      Defun(ajm.kqq(), LISPZoomWindow);
      Defun(ajm.kqr(), LISPZoomObject);
      Defun(ajm.kqs(), LISPZoomCH);
      Defun(ajm.kqt(), LispClosestPoint);
      Defun(ajm.kqu(), LispCadMarker);
      Defun(ajm.kqv(), LispSendToBack);
      Defun(ajm.kqw(), LispBringToFront);
      Defun(ajm.kqx(), LispCadCircleIntersect);
      Defun(ajm.kqy(), LispCirclePoints);
      Defun(ajm.kqz(), LISPTCPIPSend);
      Defun(ajm.kra(), LISPPing);
      Defun(ajm.krb(), LispKDTreeCreate);
      Defun(ajm.krc(), LispKDTreeInsert);
      Defun(ajm.krd(), LispKDTreeFindClosest);
      Defun(ajm.kre(), LISPAngToS);
      Defun(ajm.krf(), LISPHelp);
      Defun(ajm.krg(), LISPReHelp);
      Defun(ajm.krh(), LispAlertHelp);
      Defun(ajm.kri(), LispCircleCenterNormal);
      Defun(ajm.krj(), LispWinBreath);
      Defun(ajm.krk(), LispTest);

      // Script output is shown in a message box.
      StdOutCallback = stdout;
      // The exit callback is registered under the name returned by ajm.krl(); it runs when the
      // engine calls its at-exit callbacks.
      RegisterCallAtExit(ajm.krl(), MarkerExitCallback);

      // The marker is drawn on every overlay redraw; the exit callback detaches this handler.
      SystemEvents.OnRedrawOverlay += SystemEvents_OnRedrawOverlay;
    }

    /// <summary>
    /// Takes one entity or a list of entities and brings them to the front. With no argument,
    /// GetEntitiesArg returns an empty list, and that empty list is passed on to
    /// CommandBringToFront.
    /// </summary>
    object LispBringToFront(LispEngine L, Cons args)
    {
      var ents = GetEntitiesArg(L, ref args);
      L.CheckArgSentinel(args);
      CommandBringToFront.Apply(ents);
      return null;
    }
    /// <summary>
    /// Takes the same kind of arguments as LispBringToFront and sends the entities to the back
    /// through CommandSendToBack.
    /// </summary>
    object LispSendToBack(LispEngine L, Cons args)
    {
      var ents = GetEntitiesArg(L, ref args);
      L.CheckArgSentinel(args);
      CommandSendToBack.Apply(ents);
      return null;
    }

    /// <summary>
    /// Arguments are (file key default). The config is opened at ajm.krm() followed by file. The
    /// default is returned when the key is absent, and it also chooses the reader, so a default of
    /// 5 calls uc.Int(key, 5) and returns an int.
    /// </summary>
    object LISPUCGet(LispEngine L, Cons args)
    {
      string file = ajm.dkb();
      string key = ajm.dkb();
      object val = null;
      L.GetStringArg(ref args, ref file);
      L.GetStringArg(ref args, ref key);
      L.GetArg(ref args, ref val, true);
      L.CheckArgSentinel(args);

      using (UserConfig uc = new UserConfig(ajm.krm() + file))
      {
        if (val is double)
          return uc.Real(key, (double)val);
        if (val is int)
          return uc.Int(key, (int)val);
        if (val is string)
          return uc.String(key, (string)val);

        // A nil default reads a boolean false and T reads a boolean true. Otherwise the default's
        // own type picks the typed reader.
        if (val == null)
          return uc.Bool(key, false);
        if (val == TypeT.T)
          return uc.Bool(key, true);
        // A default of any other type, such as a list, falls back to reading a string with
        // ajm.dkb() as the default.
        return uc.String(key, ajm.dkb());
      }
    }
    /// <summary>
    /// Arguments are (file key value), and the call always returns nil. nil and T are stored as
    /// booleans, so LISPUCGet reads them back through Bool when it is given a nil or T default.
    /// </summary>
    object LISPUCSet(LispEngine L, Cons args)
    {
      string file = ajm.dkb();
      string key = ajm.dkb();
      object val = null;
      L.GetStringArg(ref args, ref file);
      L.GetStringArg(ref args, ref key);
      L.GetArg(ref args, ref val, true);
      L.CheckArgSentinel(args);

      using (UserConfig uc = new UserConfig(ajm.krm() + file))
      {
        // bool
        if (val == null)
          uc[key] = false;
        else if (val == TypeT.T)
          uc[key] = true;
        else
          uc[key] = val;
      }
      return null;
    }

    /// <summary>
    /// Arguments are (file key default). The variable val receives the key name and defstr receives
    /// the fallback value passed to ReadString.
    /// </summary>
    object LispReadIniFile(LispEngine L, Cons args)
    {
      string file = ajm.dkb();
      string defstr = ajm.dkb();
      string val = ajm.dkb();
      L.GetStringArg(ref args, ref file);
      L.GetStringArg(ref args, ref val);
      L.GetStringArg(ref args, ref defstr);

      // A missing file returns nil, not the default.
      if (!File.Exists(file))
        return null;

      using (IniFile uc = new IniFile(file))
      {
        return uc.ReadString(val, defstr, ajm.dkb());
      }
    }

    object LispTest(LispEngine L, Cons args)
    {
      L.GetListHirearchyArg(ref args, true);

      return null;
    }
    /// <summary>
    /// Arguments are (center1 radius1 center2 radius2), with 2D centers. The result is a list of (x
    /// y) intersection points, or nil when Intersect2d.CircleCircle finds none.
    /// </summary>
    object LispCadCircleIntersect(LispEngine L, Cons args)
    {
      var center1 = GetPointArg(L, ref args);
      double radius1 = 0;
      L.GetNumberArg(ref args, ref radius1);
      var center2 = GetPointArg(L, ref args);
      double radius2 = 0;
      L.GetNumberArg(ref args, ref radius2);
      L.CheckArgSentinel(args);

      Circle2d circle1 = new Circle2d(center1, radius1);
      Circle2d circle2 = new Circle2d(center2, radius2);
      var pts = Intersect2d.CircleCircle(circle1, circle2);

      if (pts.Count > 0)
        return ToPointList(pts);

      return null;
    }
    /// <summary>
    /// Arguments are (center radius count), with a 3D center. The result is a list of count (x y z)
    /// points spaced evenly around a circle of the given radius.
    /// </summary>
    object LispCirclePoints(LispEngine L, Cons args)
    {
      var center = GetPoint3dArg(L, ref args);
      double radius = 0;
      int count = 0;
      L.GetNumberArg(ref args, ref radius);
      L.GetIntArg(ref args, ref count);
      L.CheckArgSentinel(args);

      List<Point3d> pts = new List<Point3d>();

      // The center's position vector doubles as the plane normal, so the circle is taken
      // perpendicular to the direction from the origin to the center.
      var pVec = new Vector3d(center.x, center.y, center.z);
      pVec.Normalize();

      // The plane is built from the normal alone, and its AxisX gives the zero-angle direction for
      // the first point.
      devDept.Geometry.Plane plane = new devDept.Geometry.Plane(new devDept.Geometry.Vector3D(pVec.x, pVec.y, pVec.z));

      // With count 4 the step is 90 degrees. With count 0 the loop never runs and the result is nil.
      double step = 360 / (double)count;
      for ( int i = 0; i < count;i++)
      {
        double angle = i * step;

        var vx = (devDept.Geometry.Vector3D)plane.AxisX.Clone();
        Vector3d pt = new Vector3d(vx.X, vx.Y, vx.Z);
        pt.Length = radius;
        // Each point is the plane's X axis scaled to radius, rotated about the normal and
        // offset by center.
        pt = pt.GetRotated(angle * (Math.PI / 180.0), pVec, false);
        pts.Add(center + pt);
      }
      return ToPointList(pts);
    }

    /// <summary>
    /// Turns each point into an (x y z) list and wraps them all in one outer list. An empty input
    /// gives nil, not an empty list.
    /// </summary>
    Cons ToPointList(List<Point3d> pts)
    {
      if (pts.Count <= 0)
        return null;

      List<object> res = new List<object>();
      foreach (var pt in pts)
        res.Add(ToLispPoint(pt));
      return ArrayToList(res);
    }
    /// <summary>
    /// Builds the three-element list (x y z) from nested Cons cells; the innermost cell holds only
    /// z.
    /// </summary>
    Cons ToLispPoint(Point3d pt)
    {
      return new Cons(pt.x, new Cons(pt.y, new Cons(pt.z)));

    }
    /// <summary>
    /// The 2D version of ToPointList: each point becomes (x y), and an empty input gives nil.
    /// </summary>
    Cons ToPointList(List<Point2d> pts)
    {
      if (pts.Count <= 0)
        return null;

      List<object> res = new List<object>();
      foreach (var pt in pts)
        res.Add(ToLispPoint(pt));
      return ArrayToList(res);
    }
    Cons ToLispPoint(Point2d pt)
    {
      return new Cons(pt.x, new Cons(pt.y));
    }

    /// <summary>
    /// Arguments are (message code). Shows the help alert dialog modally, with the application's
    /// product name as its title, and then returns the message text.
    /// </summary>
    object LispAlertHelp(LispEngine L, Cons args)
    {
      string title = System.Windows.Forms.Application.ProductName;
      string msg = null;
      string code = null;

      L.GetStringArg(ref args, ref msg);
      L.GetStringArg(ref args, ref code);

      using (LispAlertHelpForm form = new LispAlertHelpForm(title, msg, code))
      {
        form.ShowDialog();
      }
      return msg;
    }

    /// <summary>
    /// Takes no arguments. Processes pending window messages so the UI can repaint and take input
    /// during a long-running script.
    /// </summary>
    object LispWinBreath(LispEngine L, Cons args)
    {
      L.CheckArgSentinel(args);

      System.Windows.Forms.Application.DoEvents();
      return null;
    }

    /// <summary>
    /// Draws an annulus mark of size 10 at the static marker position in markerColor. Nothing is
    /// drawn until LispCadMarker has set a marker.
    /// </summary>
    void SystemEvents_OnRedrawOverlay(object sender, RedrawEventArgs e)
    {
      if (marker != null)
      {
        e.painter.Color = markerColor;
        e.painter.DrawMarkT(marker.X, marker.Y, MarkType.Annulus, 10);
      }
    }

    void MarkerExitCallback()
    {
      marker = null;
      // Resets the marker state and detaches from the overlay event when the engine exits, so no
      // marker is drawn after scripts end.
      markerColor = 0xFFFFFF;
      // The detach is inside a catch-all, so an exception there does not escape the exit callback.
      try
      {
        SystemEvents.OnRedrawOverlay -= SystemEvents_OnRedrawOverlay;
      }
      catch (Exception)
      {
      }
    }
    /// <summary>
    /// Arguments are (x y [color]). Sets the static marker that the overlay handler draws. The
    /// colour is only changed when the third argument is given, so it stays set across calls until
    /// the exit callback resets it.
    /// </summary>
    object LispCadMarker(LispEngine L, Cons args)
    {
      double x = 0.0, y = 0.0;

      L.GetNumberArg(ref args, ref x);
      L.GetNumberArg(ref args, ref y);
      // The third argument is read directly into the static markerColor.
      if (args != null)
        L.GetIntArg(ref args, ref markerColor);
      L.CheckArgSentinel(args);
      Point2d pt = new Point2d(x, y);
      // Moves closer than 0.0001 are ignored to avoid redrawing the overlay for no visible change.
      if (marker == null || marker.Distance(pt) > 0.0001)
      {
        marker = pt;
        CoreAPI.UpdateGFX(UpdateGFXMode.Overlay);
      }
      return null;
    }
    /// <summary>
    /// Arguments are (code). Opens the help document at that code through CoreAPI.ShowHelpDoc.
    /// </summary>
    object LISPHelp(LispEngine L, Cons args)
    {
      string code = null;
      L.GetStringArg(ref args, ref code);
      L.CheckArgSentinel(args);
      CoreAPI.ShowHelpDoc(code);
      return null;
    }
    /// <summary>
    /// Takes no arguments and reloads the help document through CoreAPI.LoadHelpDoc.
    /// </summary>
    object LISPReHelp(LispEngine L, Cons args)
    {
      L.CheckArgSentinel(args);
      CoreAPI.LoadHelpDoc();
      return null;
    }

    /// <summary>
    /// Arguments are three 3D points. Finds the circle through all three by intersecting the
    /// perpendicular bisectors of the chords p1-p2 and p2-p3. For (0 0 0), (1 0 0) and (0 1 0), the
    /// normal is (0 0 1) and the center is (0.5 0.5 0).
    /// </summary>
    object LispCircleCenterNormal(LispEngine L, Cons args)
    {
      Point3d pt1 = GetPoint3dArg(L, ref args);
      Point3d pt2 = GetPoint3dArg(L, ref args);
      Point3d pt3 = GetPoint3dArg(L, ref args);

      Vector3d v1 = pt2 - pt1;
      Vector3d v2 = pt3 - pt2;

      Vector3d norm;
      // Collinear or coincident points give a zero cross product, and the result is nil.
      if (!v1.Cross(v2).TryGetNormalized(out norm))
        return null;

      // The chords are normalized only after the cross product. Because both chord directions are
      // then unit vectors perpendicular to the unit normal, bn1 and bn2 also have unit length.
      v1.Normalize();
      v2.Normalize();

      // These cross products lie in the circle's plane and run perpendicular to each chord, so
      // they point along the perpendicular bisectors.
      Vector3d bn1 = norm.Cross(v1);
      Vector3d bn2 = norm.Cross(v2);

      Point3d mp1 = new Line3d(pt1, pt2).MidPoint;
      Point3d mp2 = new Line3d(pt2, pt3).MidPoint;

      Line3d bline1 = new Line3d(mp1, mp1 + bn1);
      Line3d bline2 = new Line3d(mp2, mp2 + bn2);

      double p1, p2;
      // The two bisectors meet at the center. If they are parallel, no center exists and nil is
      // returned.
      if (!bline1.ClosestParams(bline2, out p1, out p2))
        return null;

      // Both bisectors lie in the circle's plane, so the closest point on bline1 is where they
      // meet. In the example above, bline1 is x = 0.5 and bline2 runs through (0.5 0.5) along (-1
      // -1), so they meet at (0.5 0.5).
      Point3d center = bline1.Eval(p1);

      Cons first = new Cons(center.x, new Cons(center.y, new Cons(center.z)));
      Cons second = new Cons(norm.x, new Cons(norm.y, new Cons(norm.z)));
      // The result is ((cx cy cz) (nx ny nz)): the center, then the unit normal.
      return new Cons(first, new Cons(second));
    }

    /// <summary>
    /// Arguments are (entity point). Converts the entity to a region and returns the point on it
    /// nearest to the given point, as (x y).
    /// </summary>
    object LispClosestPoint(LispEngine L, Cons args)
    {
      LinkListNode<Entity> ent = GetEntityArg(L, ref args);
      Point2d basept = GetPointArg(L, ref args);
      L.CheckArgSentinel(args);

      basept = ent.Data.ToRegion().ClosestPoint(basept);
      return new Cons(basept.x, new Cons(basept.y));
    }

    /// <summary>
    /// Arguments are (string). The string is read as a day number and returned as the list (year
    /// month day).
    /// </summary>
    object LISPStringToDate(LispEngine L, Cons args)
    {
      string str = ajm.dkb();
      L.GetStringArg(ref args, ref str);
      L.CheckArgSentinel(args);

      // The string is parsed as a real first, so "45000.75" gives day 45000. For example, 2 gives
      // 1 Jan 1900, which is returned as (1900 1 1).
      var bday = (int)Format.ParseReal(str);
      // Day 0 is 30 Dec 1899, so the number counts days from that base; casting to int drops any
      // fractional time of day before the days are added.
      var date = new DateTime(1899, 12, 30).AddDays(bday);
      return ArrayToList(new List<object>() { date.Year, date.Month, date.Day });
    }

    /// <summary>
    /// Arguments are (date), where date is nil for the current time or a (year month day) list. The
    /// date is converted with OrganizerForm.ToBorlandDate and that value is returned.
    /// </summary>
    object LISPSqlDate(LispEngine L, Cons args)
    {
      var date = GetDateArg(L, ref args);
      L.CheckArgSentinel(args);
      return Organizer.OrganizerForm.ToBorlandDate(date);
    }

    /// <summary>
    /// Arguments are (id key value). Opens the SQLite database at PathShared plus ajm.gja() and
    /// passes Update a one-column row. Update also receives ajm.krn() and the condition string made
    /// from ajm.giw() and the id.
    /// </summary>
    object LISPSqlSet(LispEngine L, Cons args)
    {
      var db = DB.DBSQLite3.Create(CoreAPI.PathShared + ajm.gja());
      int id = -1;
      string key = ajm.dkb();
      object val = null;
      L.GetIntArg(ref args, ref id);
      L.GetStringArg(ref args, ref key);
      L.GetArg(ref args, ref val, true);
      L.CheckArgSentinel(args);

      var row = new DB.Row();
      row[key] = val;
      db.Update(ajm.krn(), ajm.giw() + id.ToString(), row);
      return null;
    }

    /// <summary>
    /// Arguments are (id key). Runs Select with the text ajm.ise() followed by the id, and reads
    /// only the first returned row; when there are no rows the result is nil.
    /// </summary>
    object LISPSqlGet(LispEngine L, Cons args)
    {
      var db = DB.DBSQLite3.Create(CoreAPI.PathShared + ajm.gja());
      int id = -1;
      string key = ajm.dkb();
      L.GetIntArg(ref args, ref id);
      L.GetStringArg(ref args, ref key);
      L.CheckArgSentinel(args);

      var rows = db.Select(ajm.ise() + id.ToString());
      if (rows.Count <= 0)
        return null;

      // An unknown column returns nil instead of failing.
      if (rows[0].HasColumn(key))
        return rows[0].AsString(key);

      return null;
    }

    /// <summary>
    /// Takes no arguments. Asks for a file, turns each semicolon-separated line into a line of
    /// text, shows a message, and puts the text on the clipboard. A cancelled dialog returns nil
    /// before any file is read.
    /// </summary>
    object LISPCSVImport(LispEngine L, Cons args)
    {
      L.CheckArgSentinel(args);

      using (OpenFileDialog dlg = new OpenFileDialog())
      {
        if (dlg.ShowDialog() != DialogResult.OK)
          return null;

        var db = DB.DBSQLite3.Create(CoreAPI.PathShared + ajm.gja());
        var sb = new StringBuilder();
        // The CSV is read in the system's default ANSI code page.
        foreach (var line in File.ReadAllLines(dlg.FileName, System.Text.Encoding.Default))
        {
          var parts = line.Split(new char[] { ';' });
          // Lines must have exactly four semicolon fields and an integer quantity; any other line
          // is echoed back with a prefix.
          if (parts.Length != 4)
          {
            sb.AppendLine(ajm.kro() + line);
            continue;
          }

          // Only fields 0, 2 and 3 go into the output line; field 1 is not used.
          var mat = parts[0];
          var lot = parts[2];
          var quant = parts[3];

          int quantint;
          if (int.TryParse(quant, out quantint))
          {
            // The quantity appears twice in the output, joined with the ajm fragments. The line
            // "A;x;L7;12" gives a line containing 12, 12, A and L7 in that order.
            sb.AppendLine(ajm.krp() + quant + ajm.krq() + quant +
                        ajm.krr() + mat + ajm.krs() + lot + ajm.ekc());
          }
          else
          {
            sb.AppendLine(ajm.kro() + line);
          }
        }

        MessageBox.Show(ajm.krt());
        // The generated text goes to the clipboard, not to the database.
        Clipboard.SetText(sb.ToString());
      }
      return null;
    }

    /// <summary>
    /// Arguments are (sql). Runs one statement against the shared SQLite database at PathShared
    /// plus ajm.gja().
    /// </summary>
    object LISPSqlRun(LispEngine L, Cons args)
    {
      var db = DB.DBSQLite3.Create(CoreAPI.PathShared + ajm.gja());
      string sql = ajm.dkb();
      L.GetStringArg(ref args, ref sql);
      L.CheckArgSentinel(args);

      var rs = db.SQL(sql);
      if (rs == null)
        return null;

      // Returns the number of rows produced, or nil when the statement gives no result set.
      return rs.ToRows().Count;
    }

    /// <summary>
    /// Arguments are (angle precision [raw]), with the angle in radians. The result is the angle in
    /// degrees as text, with precision decimals from Format.RealToString; with raw set, -pi/2 gives
    /// -90.
    /// </summary>
    object LISPAngToS(LispEngine L, Cons args)
    {
      double ang = 0;
      int prec = 0;
      L.GetNumberArg(ref args, ref ang);
      L.GetIntArg(ref args, ref prec);
      bool anyArgs = false;
      object o = null;
      if (args != null)
      {
        L.GetArg(ref args, ref o, true);
        anyArgs = (o != null);
      }
      L.CheckArgSentinel(args);

      // A non-nil extra argument skips normalization, so negative or multi-turn angles keep their
      // sign and size. Radians become degrees, so pi gives 180.
      if (anyArgs)
        ang = (180.0 / Math.PI) * ang;
      else
        ang = (180.0 / Math.PI) * Calc.NormalizeAngle(ang);

      return Format.RealToString(ang, prec, true);
    }

    /// <summary>
    /// Arguments are (tree point distance [count]). The tree must come from LispKDTreeCreate or
    /// LispKDTreeInsert. The result is a list of node payloads, nearest first, or nil when nothing
    /// lies within the search square.
    /// </summary>
    object LispKDTreeFindClosest(LispEngine L, Cons args)
    {
      object obj = null;
      L.GetArg(ref args, ref obj, true);
      var tree = obj as KDTree2d<LispKDNode>;
      if (tree == null)
        Errors.BadArgumentType(L, ajm.kru(), obj);
      var pt = GetPointArg(L, ref args);
      double testdist = 0.0;
      L.GetNumberArg(ref args, ref testdist);
      int count = 1;
      if (args != null)
        L.GetIntArg(ref args, ref count);
      L.CheckArgSentinel(args);

      // A count of zero or below returns nil before the tree is searched.
      if (count <= 0)
        return null;

      // The range query is a square of half-width testdist, not a circle. Points near the corners
      // are also returned; with testdist 1, a point at (1,1) is about 1.414 away and still counts.
      var rslts = tree.GetRange(new Extents2d(
        pt.x - testdist, pt.y - testdist,
        pt.x + testdist, pt.y + testdist));

      if (rslts.Count == 0)
        return null;

      // A single hit is returned without comparing distances, even when count asks for more.
      if (rslts.Count == 1)
        return new Cons(rslts[0].Data, null);

      // 1 closest
      if (count == 1)
      {
        // When only one result is wanted, a single linear scan finds the minimum, which avoids
        // sorting all the hits.
        var minDist = pt.Distance(rslts[0]);
        int minIdx = 0;
        for (int cnt = 1; cnt < rslts.Count;cnt++)
        {
          var dist = rslts[cnt].Distance(pt);
          if (dist < minDist)
          {
            minDist = dist;
            minIdx = cnt;
          }
        }
        return new Cons(rslts[minIdx].Data, null);
      }

      // multiple
      rslts.Sort((a, b) => a.Distance(pt).CompareTo(b.Distance(pt)));
      List<object> l = new List<object>();
      for (int cnt = 0; cnt < Math.Min(count, rslts.Count); cnt++)
      {
        l.Add(rslts[cnt].Data);
      }
      return ArrayToList(l);
    }


    /// <summary>
    /// Arguments are (list), where each element is a list starting with x and y. The result is the
    /// tree object itself, which scripts pass back to the insert and search functions.
    /// </summary>
    object LispKDTreeCreate(LispEngine L, Cons args)
    {

      var tree = new KDTree2d<LispKDNode>();

      object obj = null;
      L.GetArg(ref args, ref obj, true);

      var alist = obj as Cons;

      var lnodes = new List<LispKDNode>();

      Cons litem = alist;
      while (litem != null)
      {
        var adata = litem.Car as Cons;
        // GetPointArg advances litem by one element, which ends the loop. Each element must be a
        // list that starts with x and y; the whole element is kept as the node payload.
        var node = new LispKDNode(GetPointArg(L, ref litem, false, false), adata);
        lnodes.Add(node);
      }

      var rand = new Random();
      // Inserting in shuffled order keeps the tree from degenerating when the input list is
      // already sorted by coordinate.
      Calc.RandomShuffle(lnodes, rand);

      foreach (var n in lnodes)
        tree.Insert(n);

      return tree;
    }
    /// <summary>
    /// A key point that carries the Lisp list it was built from. Searches return Data, not the
    /// point coordinates.
    /// </summary>
    class LispKDNode : Point2d
    {
      public readonly Cons Data;
      public LispKDNode(Point2d pt, Cons data) : base(pt)
      {
        Data = data;
      }
    }
    /// <summary>
    /// Arguments are (tree node). Adds one node to an existing tree and returns the same tree, so
    /// calls can be nested.
    /// </summary>
    object LispKDTreeInsert(LispEngine L, Cons args)
    {
      object obj = null;
      L.GetArg(ref args, ref obj, true);

      var tree = obj as KDTree2d<LispKDNode>;
      if (tree == null)
        Errors.BadArgumentType(L, ajm.kru(), obj);

      // The node argument is taken from args.Car unevaluated and then evaluated explicitly on the
      // next line.
      var node_orig = args;
      // The node expression is evaluated, and its first two numbers become the key. The evaluated
      // list itself is stored as the payload and returned by searches.
      var node = L.Eval(node_orig.Car) as Cons;


      var lcons = node;
      double x = 0, y = 0;
      L.GetNumberArg(ref lcons, ref x);
      L.GetNumberArg(ref lcons, ref y);

      // create wrapper
      var pnode = new LispKDNode(new Point2d(x, y), node);

      tree.Insert(pnode);

      return tree;
    }



    /// <summary>
    /// Arguments are (text). Returns Translator.GetString for the text.
    /// </summary>
    object LISPLtf(LispEngine L, Cons args)
    {
      string text = null;
      L.GetStringArg(ref args, ref text);
      L.CheckArgSentinel(args);

      return Translator.GetString(text);
    }
    /// <summary>
    /// Arguments are (command [script-flag]). Runs the command through CoreAPI.InvokeUserCommand;
    /// script mode stays on when the flag is omitted.
    /// </summary>
    object LISPCommand(LispEngine L, Cons args)
    {
      string text = null;
      bool runscript = true;
      L.GetStringArg(ref args, ref text);
      if (args != null)
      {
        object val = null;
        L.GetArg(ref args, ref val, true);
        // Any non-nil second argument keeps script mode on; nil turns it off.
        runscript = (val != null);
      }
      L.CheckArgSentinel(args);

      CoreAPI.InvokeUserCommand(text, runscript);
      return null;
    }
    /// <summary>
    /// Closes the main form. The optional argument only decides whether the Modified flags are
    /// cleared first.
    /// </summary>
    object LISPCloseDorrotra(LispEngine L, Cons args)
    {
      // A non-nil argument leaves each drawing's Modified flag unchanged before the form is
      // closed.
      object val = null;
      if (args != null)
      {
        L.GetArg(ref args, ref val, true);
      }
      if (val == null)
      {
        foreach (Drawing drawing in CoreAPI.Drawings)
        {
          // Without an argument, all drawings are marked unmodified first so closing does not
          // prompt to save.
          drawing.Modified = false;
        }
      }
      Program.MainForm.Close();
      return null;
    }
    /// <summary>
    /// Arguments are (string). Echoes the string as a line of command output and returns it, so it
    /// can be used inside expressions.
    /// </summary>
    object LISPPrin(LispEngine L, Cons args)
    {
      string str = null;
      L.GetStringArg(ref args, ref str);
      L.CheckArgSentinel(args);
      CoreAPI.EchoLine(str);
      return str;

    }
    /// <summary>
    /// Arguments are (a0 a1). Both angles become unit vectors, and DifferentialAngle between those
    /// vectors is returned. Going through vectors makes angles that differ by a full turn, such as
    /// 0 and 2*pi, give the same vector.
    /// </summary>
    object LISPAngDiff(LispEngine L, Cons args)
    {
      double ang0 = 0;
      double ang1 = 0;
      L.GetNumberArg(ref args, ref ang0);
      L.GetNumberArg(ref args, ref ang1);
      L.CheckArgSentinel(args);

      var v0 = Vector2d.CreateFromAngle(ang0);
      var v1 = Vector2d.CreateFromAngle(ang1);

      var res = v0.DifferentialAngle(v1);
      return res;
    }
    /// <summary>
    /// With no arguments, runs an interactive selection and returns the chosen entities, or nil on
    /// cancel. With a mode string, compared in upper case, it selects the last entity, the entities
    /// in a box given by two points, or all model-space entities.
    /// </summary>
    object LISPSSGet(LispEngine L, Cons args)
    {
      var drawing = CoreAPI.CurrentDrawing;
      if (args == null)
      {
        // interactive selection
        InputSelect inputSelect = new InputSelect(LTF.SelectObject, null, InputSelectStyle.Reselect);
        if (inputSelect.Activate() != InputResult.Cancel)
        {
          Cons result = null;
          // The list is reversed before prepending, so the result keeps the original selection
          // order.
          inputSelect.SelectedEntites.Reverse();
          foreach (var edata in inputSelect.SelectedEntites)
          {
            result = new Cons(edata, result);
          }
          return result;
        }
      }
      else
      {
        // other way
        string method = ajm.dkb();
        L.GetStringArg(ref args, ref method);

        // Upper-casing makes mode strings case-insensitive when they are compared with the ajm
        // constants.
        method = method.ToUpper();

        List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();

        if (method == ajm.jdp())
        {
          // Last is the tail of the model-space entity list; an empty drawing leaves ents empty,
          // and the result is nil.
          var last = CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.Last;
          if (last != null)
            ents.Add(last);
        }
        else if (method == ajm.fgc())
        {
          var p1 = GetPointArg(L, ref args);
          var p2 = GetPointArg(L, ref args);

          // The two box modes call FindEntsInBox the same way except for the first flag, true here
          // and false in the next branch.
          InputSelect.FindEntsInBox(true, new Extents2d(p1, p2), out ents,
            CoreAPI.CurrentDrawing, null);
        }
        else if (method == ajm.krv())
        {
          var p1 = GetPointArg(L, ref args);
          var p2 = GetPointArg(L, ref args);

          InputSelect.FindEntsInBox(false, new Extents2d(p1, p2), out ents,
            CoreAPI.CurrentDrawing, null);

        }
        else if (method == ajm.ffz())
        {
          // Follows the model-space linked list from First through Next, collecting every entity
          // node.
          for (var edata = CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.First; edata != null; edata = edata.Next)
            ents.Add(edata);
        }
        // An unrecognised mode collects nothing, so after the sentinel check the result is nil.
        L.CheckArgSentinel(args);

        Cons res = null;
        // Prepending reverses the collected order.
        foreach (var ent in ents)
          res = new Cons(ent, res);
        return res;
      }

      return null;
    }
    /// <summary>
    /// Arguments are ([prompt]). Echoes the prompt, lets the user pick one entity, and returns
    /// (entity (x y)) with the picked point. Any result other than OK gives nil.
    /// </summary>
    object LISPEntsel(LispEngine L, Cons args)
    {
      // The default prompt is LTF.SelectObject followed by ajm.dki().
      string name = LTF.SelectObject + ajm.dki();
      if (args != null)
        L.GetStringArg(ref args, ref name);

      CoreAPI.EchoLine(ajm.dkb());
      CoreAPI.Echo(name);
      InputEntity inputEntity = new InputEntity();
      if (inputEntity.Activate() != InputResult.OK)
      {
        return null;
      }
      var res = new Cons(inputEntity.SelectedEntity,
        new Cons(
          new Cons(inputEntity.PickedPoint.x,
            new Cons(inputEntity.PickedPoint.y))));
      return res;
    }
    /// <summary>
    /// Zooms to the drawing extents. Any arguments are ignored.
    /// </summary>
    object LISPZoomExtents(LispEngine L, Cons args)
    {
      CommandZoomExtents.Apply();
      return null;
    }

    /// <summary>
    /// Arguments are (p1 p2). Animates the view to the box spanned by the two points.
    /// </summary>
    object LISPZoomWindow(LispEngine L, Cons args)
    {
      var p2 = GetPointArg(L, ref args);
      var p1 = GetPointArg(L, ref args);
      L.CheckArgSentinel(args);

      CommandZoomExtents.AnimateTo(new Extents2d(p2, p1));
      return null;
    }
    /// <summary>
    /// Arguments are (entity). Returns T when CommandZoomObject.Apply reports success, and nil
    /// otherwise.
    /// </summary>
    object LISPZoomObject(LispEngine L, Cons args)
    {
      var ent = GetEntityArg(L, ref args);
      if (ent == null)
        return null;
      L.CheckArgSentinel(args);

      if (CommandZoomObject.Apply(ent))
        return TypeT.T;
      return null;
    }
    /// <summary>
    /// Arguments are (point height). Centers the view on the point and fits the given height.
    /// </summary>
    object LISPZoomCH(LispEngine L, Cons args)
    {
      var pos = GetPointArg(L, ref args);
      double d = 0;
      L.GetNumberArg(ref args, ref d);
      L.CheckArgSentinel(args);

      // The window is only 0.002 wide, so the height d decides the zoom and the view centers on
      // pos.
      CommandZoomExtents.AnimateTo(new Extents2d(pos.x - 0.001, pos.y - d / 2, pos.x + 0.001, pos.y + d / 2));
      return null;
    }

    /// <summary>
    /// Starts far in the past so the first timed send never waits.
    /// </summary>
    DateTime lastTCPIPTime = new DateTime(1999, 1, 1);
    /// <summary>
    /// Arguments are (message host port [wait-ms]). Each call opens a new TCP connection, sends the
    /// message as ASCII, and returns the reply, the exception message, or ajm.dkb() when no reply
    /// is read.
    /// </summary>
    object LISPTCPIPSend(LispEngine L, Cons args)
    {
      string msg = null;
      string host = null;
      int port = 0;
      int waittime = 0;
      L.GetStringArg(ref args, ref msg);
      L.GetStringArg(ref args, ref host);
      L.GetIntArg(ref args, ref port);
      if (args != null)
        L.GetIntArg(ref args, ref waittime);
      L.CheckArgSentinel(args);

      // With waittime 500 and a last timed send 200 ms ago, the loop below spins for about 300 ms.
      if (waittime != 0)
      {
        // check time limit
        var now = DateTime.Now;
        var delta = now - lastTCPIPTime;
        // Busy-waits until at least waittime milliseconds have passed since the last timed send,
        // which spaces out consecutive messages to the same peer. The timestamp only moves when
        // waittime is non-zero.
        while (delta.TotalMilliseconds < waittime)
        {
          now = DateTime.Now;
          delta = now - lastTCPIPTime;
        }
        lastTCPIPTime = now;
      }

      string retStr = ajm.dkb();
      // Connection errors raised while the TcpClient is constructed are outside the try, so they
      // propagate to the script instead of becoming the returned text.
      using (TcpClient client = new TcpClient(host, port))
      {
        var stream = client.GetStream();

        try
        {
          Byte[] data = System.Text.Encoding.ASCII.GetBytes(msg);
          stream.Write(data, 0, data.Length);

          // The message is trimmed only for this comparison, after the untrimmed text has already
          // been sent.
          msg = msg.Trim();
          // A reply is read only for these two messages, and only once, up to 2048 bytes. Trailing
          // NUL padding is stripped.
          if (msg == ajm.krw() || msg == ajm.krx())
          {
            Byte[] rxdata = new Byte[2048];
            Int32 bytes = stream.Read(rxdata, 0, rxdata.Length);
            retStr = System.Text.Encoding.ASCII.GetString(rxdata, 0, bytes);
            retStr = retStr.Trim(new char[] { '\0' });
          }
        }
        catch (Exception e)
        {
          // A socket error is returned as its message text, so the caller gets a string either way
          // and cannot tell an error from a reply by type.
          retStr = e.Message;
        }
        finally
        {
          stream.Close();
          client.Close();
        }
      }

      return retStr;
    }

    /// <summary>
    /// Arguments are (host timeout-ms). Returns T when the ping reply succeeds; a failed status, a
    /// timeout or any exception gives nil.
    /// </summary>
    object LISPPing(LispEngine L, Cons args)
    {
      string host = null;
      int timeout = 0;

      var ping = new Ping();

      L.GetStringArg(ref args, ref host);
      L.GetIntArg(ref args, ref timeout);
      L.CheckArgSentinel(args);

      try
      {
        var reply = ping.Send(host, timeout);
        if (reply.Status == IPStatus.Success)
          return TypeT.T;
      }
      catch
      {
      }
      return null;
    }


    /// <summary>
    /// Arguments are ([root [encoding]]). Creates a document with an XML declaration whose version
    /// is ajm.ejt() and a root element named root, which defaults to ajm.ejs(). The root element is
    /// returned, and the other XML functions reach the document through its OwnerDocument.
    /// </summary>
    object LISPXMLCreate(LispEngine L, Cons args)
    {
      string root = ajm.ejs();
      string encoding = null;

      if (args != null)
        L.GetStringArg(ref args, ref root);
      if (args != null)
        L.GetStringArg(ref args, ref encoding);
      L.CheckArgSentinel(args);

      XmlDocument doc = new XmlDocument();
      // A null encoding omits the encoding attribute from the declaration.
      doc.AppendChild(doc.CreateXmlDeclaration(ajm.ejt(), encoding, null));
      XmlNode node = doc.CreateElement(root);
      doc.AppendChild(node);
      return node;
    }

    /// <summary>
    /// Arguments are (parent name value). Appends a new child element and returns it, so children
    /// can be added to it in turn.
    /// </summary>
    object LISPXMLNode(LispEngine L, Cons args)
    {
      object nodex = null;
      string nodename = ajm.dkb();
      object value = null;
      L.GetArg(ref args, ref nodex, true);
      L.GetStringArg(ref args, ref nodename);
      L.GetArg(ref args, ref value, true);
      L.CheckArgSentinel(args);

      XmlNode node = nodex as XmlNode;
      if (node == null)
        Errors.BadArgumentType(L, ajm.kry(), nodex);
      // The element is created by the parent's own document, which is required before it can be
      // appended to that parent.
      var newnode = node.OwnerDocument.CreateElement(nodename);

      if (value != null)
      {
        // value
        string svalue = LispEngine.ObjectToString(value, false);
        var tnode = node.OwnerDocument.CreateTextNode(svalue);
        newnode.AppendChild(tnode);
      }

      node.AppendChild(newnode);
      return newnode;
    }
    /// <summary>
    /// With only a node, returns all attributes as a list of (name . value) pairs in reverse
    /// document order. With (node name value), adds an attribute and returns nil.
    /// </summary>
    object LISPXMLAttrib(LispEngine L, Cons args)
    {
      object nodex = null;
      L.GetArg(ref args, ref nodex, true);
      XmlNode node = nodex as XmlNode;
      if (args == null)
      {
        // list all
        Cons result = null;
        foreach (XmlAttribute att in node.Attributes)
        {
          // Each attribute becomes a dotted pair (name . value).
          result = new Cons(new Cons(att.Name, att.Value), result);
        }
        return result;
      }
      string name = ajm.dkb();
      object value = null;
      L.GetStringArg(ref args, ref name);
      L.GetArg(ref args, ref value, true);
      L.CheckArgSentinel(args);

      var attr = node.OwnerDocument.CreateAttribute(name);
      // The value is converted with ObjectToString, so numbers and other Lisp values are stored as
      // their text.
      attr.Value = LispEngine.ObjectToString(value, false);
      node.Attributes.Append(attr);
      return null;
    }
    /// <summary>
    /// Arguments are (node). Returns the node's name and its combined inner text.
    /// </summary>
    object LISPXMLInfo(LispEngine L, Cons args)
    {
      object nodex = null;
      L.GetArg(ref args, ref nodex, true);
      L.CheckArgSentinel(args);

      XmlNode node = nodex as XmlNode;
      // Result is (name inner-text).
      Cons res = new Cons(node.InnerText, null);
      res = new Cons(node.Name, res);
      return res;
    }
    /// <summary>
    /// Arguments are (node). Returns its element children as a list of (name . node) pairs.
    /// </summary>
    object LISPXMLChilds(LispEngine L, Cons args)
    {
      object nodex = null;
      L.GetArg(ref args, ref nodex, true);
      L.CheckArgSentinel(args);

      XmlNode node = nodex as XmlNode;

      var nodes = new List<XmlNode>();
      foreach (XmlNode child in node.ChildNodes)
      {
        // Only elements are listed; text, comments and other node kinds are skipped.
        if (child is XmlElement)
          nodes.Add(child);
      }
      // Reversed first so that prepending yields the children in document order.
      nodes.Reverse();

      Cons res = null;
      foreach (var child in nodes)
      {
        // Each child becomes a dotted pair (name . node).
        res = new Cons(new Cons(child.Name, child), res);
      }

      return res;
    }
    /// <summary>
    /// Arguments are (node path). Saves the whole owning document, not just the given node, to
    /// path.
    /// </summary>
    object LISPXMLSave(LispEngine L, Cons args)
    {
      object nodex = null;
      string path = ajm.dkb();
      L.GetArg(ref args, ref nodex, true);
      L.GetStringArg(ref args, ref path);
      L.CheckArgSentinel(args);

      (nodex as XmlNode).OwnerDocument.Save(path);
      return null;
    }
    /// <summary>
    /// Arguments are (path). Loads the file and returns its root element, ready for the other XML
    /// functions.
    /// </summary>
    object LISPXMLLoad(LispEngine L, Cons args)
    {
      string path = ajm.dkb();
      L.GetStringArg(ref args, ref path);
      L.CheckArgSentinel(args);

      XmlDocument doc = new XmlDocument();
      doc.Load(path);
      return doc.DocumentElement;
    }

    /// <summary>
    /// Takes no arguments and asks CoreAPI to redraw the graphics.
    /// </summary>
    object LISPRedraw(LispEngine L, Cons args)
    {
      L.CheckArgSentinel(args);
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
      return null;
    }
    object LISPRegen(LispEngine L, Cons args)
    {
      // Regen and redraw do the same update here.
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
      return null;
    }
    /// <summary>
    /// Returns a fresh GUID as text in the default hyphenated format on each call. Any arguments
    /// are ignored.
    /// </summary>
    object LISPGuid(LispEngine L, Cons args)
    {
      return Guid.NewGuid().ToString();
    }




    /// <summary>
    /// Arguments are (number). Numbers 0 to 14 each pass a fixed ajm value to CoreAPI.clu with the
    /// same three true flags, and the result is T when clu returns true.
    /// </summary>
    object LISPModules(LispEngine L, Cons args)
    {
      int module = -1;
      L.GetIntArg(ref args, ref module);
      L.CheckArgSentinel(args);


      // Negative or unknown module numbers return nil; T means the check passed.
      if (module < 0)
        return null;

      switch (module)
      {
        case 0:
          if (!CoreAPI.clu(ajm.krz(), true, true, true))
            return null;
          return TypeT.T;
        case 1:
          if (!CoreAPI.clu(ajm.jye(), true, true, true))
            return null;
          return TypeT.T;
        case 2:
          if (!CoreAPI.clu(ajm.jya(), true, true, true))
            return null;
          return TypeT.T;
        case 3:
          if (!CoreAPI.clu(ajm.jyd(), true, true, true))
            return null;
          return TypeT.T;
        case 4:
          if (!CoreAPI.clu(ajm.ksa(), true, true, true))
            return null;
          return TypeT.T;
        case 5:
          if (!CoreAPI.clu(ajm.hwk(), true, true, true))
            return null;
          return TypeT.T;
        case 6:
          if (!CoreAPI.clu(ajm.fnv(), true, true, true))
            return null;
          return TypeT.T;
        case 7:
          if (!CoreAPI.clu(ajm.dvd(), true, true, true))
            return null;
          return TypeT.T;
        case 8:
          if (!CoreAPI.clu(ajm.ksb(), true, true, true))
            return null;
          return TypeT.T;
        case 9:
          if (!CoreAPI.clu(ajm.jmx(), true, true, true))
            return null;
          return TypeT.T;
        case 10:
          if (!CoreAPI.clu(ajm.dvx(), true, true, true))
            return null;
          return TypeT.T;
        case 11:
          if (!CoreAPI.clu(ajm.ksc(), true, true, true))
            return null;
          return TypeT.T;
        case 12:
          if (!CoreAPI.clu(ajm.ksd(), true, true, true))
            return null;
          return TypeT.T;
        case 13:
          if (!CoreAPI.clu(ajm.jyb(), true, true, true))
            return null;
          return TypeT.T;
        case 14:
          if (!CoreAPI.clu(ajm.jlf(), true, true, true))
            return null;
          return TypeT.T;

      }
      return null;
    }


    /// <summary>
    /// With no arguments, plays the standard beep and returns T. With (flag [style]), styles 0 to 4
    /// choose a system sound, other styles fall back to Beep, and flag is returned; (beep T 3)
    /// plays Hand and returns T.
    /// </summary>
    object LISPBeep(LispEngine L, Cons args)
    {
      object toBeep = null;
      int beepStyle = 2;

      if (args != null)
      {
        L.GetArg(ref args, ref toBeep, true);
        // An explicit nil first argument suppresses the beep and returns nil.
        if (toBeep == null)
          return null;
        if (args != null)
          L.GetIntArg(ref args, ref beepStyle);
        L.CheckArgSentinel(args);
      }
      else
      {
        toBeep = TypeT.T;
      }

      switch (beepStyle)
      {
        case 0:
          System.Media.SystemSounds.Exclamation.Play();
          break;
        case 1:
          System.Media.SystemSounds.Asterisk.Play();
          break;
        case 2:
          System.Media.SystemSounds.Beep.Play();
          break;
        case 3:
          System.Media.SystemSounds.Hand.Play();
          break;
        case 4:
          System.Media.SystemSounds.Question.Play();
          break;
        default:
          System.Media.SystemSounds.Beep.Play();
          break;
      }

      return toBeep;
    }



    /// <summary>
    /// nil gives the current time. A list (year month day) gives that date at midnight. Anything
    /// else is reported as a bad argument.
    /// </summary>
    public DateTime GetDateArg(LispEngine L, ref Cons args)
    {
      object value = null;
      var argorig = args;
      L.GetArg(ref args, ref value, true);
      if (value == null)
        return DateTime.Now;
      if (value is Cons)
      {
        var clist = value as Cons;
        int year = 0;
        int month = 0;
        int day = 0;
        L.GetIntArg(ref clist, ref year);
        L.GetIntArg(ref clist, ref month);
        L.GetIntArg(ref clist, ref day);
        L.CheckArgSentinel(clist);

        return new DateTime(year, month, day);
      }

      // The error reports argorig, the argument cell saved before GetArg advanced args.
      Errors.BadArgumentType(L, ajm.evz(), argorig);
      return DateTime.Now;
    }
    /// <summary>
    /// Reads one argument as a list starting with x and y; any further numbers are ignored, so (1 2
    /// 3) gives (1 2). A value that is not a list throws with the ajm.kse() message.
    /// </summary>
    protected Point2d GetPointArg(
      LispEngine L, ref Cons args,
      bool allownil = false, bool evalPtObj = true)
    {
      object arg = null;
      L.GetArg(ref args, ref arg, evalPtObj);
      // With allownil, a nil argument returns null instead of throwing.
      if (arg == null && allownil) return null;
      Cons plist = arg as Cons;
      if (plist == null) throw new Exception(ajm.kse());
      double x = 0.0, y = 0.0;
      L.GetNumberArg(ref plist, ref x);
      L.GetNumberArg(ref plist, ref y);
      return new Point2d(x, y);
    }

    /// <summary>
    /// The 3D version of GetPointArg. It reads three numbers, and a value that is not a list throws
    /// with the ajm.ksf() message.
    /// </summary>
    protected Point3d GetPoint3dArg(
      LispEngine L, ref Cons args,
      bool allownil = false, bool evalPtObj = true)
    {
      object arg = null;
      L.GetArg(ref args, ref arg, evalPtObj);
      if (arg == null && allownil)
        return null;
      Cons plist = arg as Cons;
      if (plist == null)
        throw new Exception(ajm.ksf());
      double x = 0.0, y = 0.0, z = 0.0;
      L.GetNumberArg(ref plist, ref x);
      L.GetNumberArg(ref plist, ref y);
      L.GetNumberArg(ref plist, ref z);
      return new Point3d(x, y, z);
    }

    /// <summary>
    /// Reads and evaluates one argument; any non-nil value counts as true.
    /// </summary>
    protected bool GetBoolArg(LispEngine L, ref Cons args)
    {
      object val = null;
      L.GetArg(ref args, ref val, true);
      return val != null;
    }

    /// <summary>
    /// Like GetPointArg, but it takes a list that has already been evaluated and does not consume
    /// an argument cell.
    /// </summary>
    protected Point2d ConsToPoint(LispEngine L, Cons ptlst)
    {
      double x = 0.0, y = 0.0;
      L.GetNumberArg(ref ptlst, ref x);
      L.GetNumberArg(ref ptlst, ref y);
      return new Point2d(x, y);
    }

    /// <summary>
    /// Arguments are ([base] [prompt] [entities]). Asks for a point and returns (x y), or nil for
    /// any result other than OK. Unlike the corner, angle and distance prompts, a cancel here
    /// returns nil instead of throwing QuitException.
    /// </summary>
    object LispGetPoint(LispEngine L, Cons args)
    {
      string str = ajm.dkb();
      Point2d basept = null;
      // The sentinel is not checked here because an optional entity list may follow the prompt.
      GetPointString(L, ref str, ref basept, ref args, false);
      List<LinkListNode<Entity>> ents = null;
      if (args != null)
      {
        ents = GetEntitiesArg(L, ref args);
      }
      L.CheckArgSentinel(args);

      Point2d pt;
      var res = CoreAPI.GetPoint(out pt, null, str,
        s =>
        {
          // The callback runs while the cursor tracks. Without a base point it draws no preview.
          if (basept != null)
          {
            // XOR draw rubberband
            s.DrawWorldLine(basept.x, basept.y, s.TrackingPoint.x, s.TrackingPoint.y);

            // ents
            if (ents != null)
            {
              RegenData regenData = CoreAPI.CurrentDrawing.CreateRegenData();

              // painter
              var painter = s.GetPainter();


              // The painter state is saved and restored so that the preview translation does not
              // affect later drawing. With base (0 0) and the cursor at (3 4), the entities are
              // drawn shifted by (3 4).
              var attr = painter.Save();
              // The preview is drawn shifted by the tracking offset from the base point, so the
              // entities follow the cursor.
              painter.Transform = Transform2.Translate(
                s.TrackingPoint.x - basept.x, s.TrackingPoint.y - basept.y)
                * painter.Transform;
              foreach (var ent in ents)
              {
                ent.Data.DirectDraw(painter, regenData,
                  DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
              }
              painter.Restore(attr);
            }
          }
        },
        basept, GetPointFlags.SetLastPoint);
      if (res == InputResult.OK)
      {
        return new Cons(pt.x, new Cons(pt.y));
      }

      return null;
    }

    /// <summary>
    /// Arguments are (base [prompt]). The base point is required, and the result is the opposite
    /// corner as (x y).
    /// </summary>
    object LispGetCorner(LispEngine L, Cons args)
    {
      string str = ajm.dkb();
      Point2d basept = null;
      basept = GetPointArg(L, ref args);

      if (args != null)
        L.GetStringArg(ref args, ref str);
      L.CheckArgSentinel(args);
      Point2d pt;
      var res = CoreAPI.GetCorner(out pt, basept, str);
      // Cancel aborts the running script through QuitException; other non-OK results just return
      // nil.
      if (res == InputResult.Cancel)
        throw new QuitException();
      if (res == InputResult.OK)
      {
        return new Cons(pt.x, new Cons(pt.y));
      }

      return null;
    }

    /// <summary>
    /// Arguments are (message [default]). Shows an input dialog filled with the default text;
    /// Cancel returns nil, otherwise the edited text is returned.
    /// </summary>
    object LispGetString(LispEngine L, Cons args)
    {
      string str = ajm.dkb();
      string msg = ajm.dkb();
      L.GetStringArg(ref args, ref msg);
      if (args != null)
        L.GetStringArg(ref args, ref str);
      L.CheckArgSentinel(args);
      if (!InputStringForm.Show(msg, ajm.dkb(), ref str))
        return null;

      return str;
    }

    /// <summary>
    /// Arguments are (value). Any value is turned into text with PrincString, shown in a message
    /// box, and returned.
    /// </summary>
    object LISPMsgBox(LispEngine L, Cons args)
    {
      object obj = null;
      L.GetArg(ref args, ref obj, true);
      L.CheckArgSentinel(args);
      string str = LispEngine.PrincString(obj);
      MessageBox.Show(str);
      return str;
    }
    /// <summary>
    /// Arguments are (value). Asks a Yes/No question; Yes gives T and No gives nil.
    /// </summary>
    object LISPYesNo(LispEngine L, Cons args)
    {
      object obj = null;
      L.GetArg(ref args, ref obj, true);
      L.CheckArgSentinel(args);
      if (MessageBox.Show(LispEngine.PrincString(obj), ajm.dkb(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
      {
        return TypeT.T;
      }

      return null;
    }
    /// <summary>
    /// Arguments are (value). Like LISPMsgBox, but with an exclamation icon and an OK button.
    /// </summary>
    object LISPWarning(LispEngine L, Cons args)
    {
      object obj = null;
      L.GetArg(ref args, ref obj, true);
      L.CheckArgSentinel(args);
      string str = LispEngine.PrincString(obj);
      MessageBox.Show(str, ajm.dkb(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      return str;
    }
    /// <summary>
    /// Arguments are (prompt default [min [max]]). Asks for an integer, starting from the default,
    /// within the bounds. Any result other than OK gives nil.
    /// </summary>
    object LISPGetInt(LispEngine L, Cons args)
    {
      string str = null;
      int value = 0;
      // Without bounds the full int range is accepted.
      int min = int.MinValue;
      int max = int.MaxValue;
      L.GetStringArg(ref args, ref str);
      L.GetIntArg(ref args, ref value);
      if (args != null)
        L.GetIntArg(ref args, ref min);
      if (args != null)
        L.GetIntArg(ref args, ref max);
      L.CheckArgSentinel(args);

      var res = CoreAPI.GetInt(ref value, str, min, max);
      if (res != InputResult.OK)
        return null;
      return value;
    }
    /// <summary>
    /// Arguments are (prompt default [min [max]]). This is the real-number version of LISPGetInt,
    /// with the full double range as its default bounds.
    /// </summary>
    object LISPGetReal(LispEngine L, Cons args)
    {
      string str = null;
      double value = 0;
      double min = double.MinValue;
      double max = double.MaxValue;
      L.GetStringArg(ref args, ref str);
      L.GetNumberArg(ref args, ref value);
      if (args != null)
        L.GetNumberArg(ref args, ref min);
      if (args != null)
        L.GetNumberArg(ref args, ref max);
      L.CheckArgSentinel(args);
      var res = CoreAPI.GetDouble(ref value, str, min, max, ajm.dkb());
      if (res != InputResult.OK)
        return null;
      return value;
    }
    /// <summary>
    /// Arguments are ([base] [prompt]). Asks for a distance, measured from the base point when one
    /// is given. Cancel aborts the script; other results that are not OK give nil.
    /// </summary>
    object LispGetDist(LispEngine L, Cons args)
    {
      string str = ajm.dkb();
      Point2d basepoint = null;

      GetPointString(L, ref str, ref basepoint, ref args);

      double dist;
      var res = CoreAPI.GetDist(out dist, basepoint, str);
      if (res == InputResult.Cancel)
        throw new QuitException();
      if (res == InputResult.OK)
        return dist;
      return null;
    }
    /// <summary>
    /// Reads the optional leading base point and prompt, which may come as (pt "text"), (pt) or
    /// ("text"). With a string first, no further string is read. A first argument of any other kind
    /// is consumed and ignored.
    /// </summary>
    void GetPointString(LispEngine L,
      ref string str, ref Point2d basept, ref Cons args,
      bool checkArgSentinel = true)
    {
      if (args != null)
      {
        object obj = null;
        L.GetArg(ref args, ref obj, true);
        if (obj is Cons)
        {
          basept = ConsToPoint(L, (Cons)obj);
          if (args != null)
            L.GetStringArg(ref args, ref str);
        }
        else if (obj is string)
          str = (string)obj;

        if (checkArgSentinel)
          L.CheckArgSentinel(args);
      }
    }
    /// <summary>
    /// Arguments are ([base] [prompt]). Asks for an angle, measured from the base point when one is
    /// given. Cancel aborts the script; other results that are not OK give nil.
    /// </summary>
    object LispGetAngle(LispEngine L, Cons args)
    {
      string str = ajm.dkb();
      Point2d basepoint = null;

      GetPointString(L, ref str, ref basepoint, ref args);

      double ang;
      var res = CoreAPI.GetAngle(out ang, basepoint, str);
      if (res == InputResult.Cancel)
        throw new QuitException();
      if (res == InputResult.OK)
        return ang;
      return null;
    }

    /// <summary>
    /// Arguments are (entities base dest). Translates each entity by dest minus base, so moving
    /// from (1 1) to (4 5) shifts everything by (3 4).
    /// </summary>
    object LISPMove(LispEngine L, Cons args)
    {
      var ents = GetEntitiesArg(L, ref args);
      var bpt = GetPointArg(L, ref args);
      var dpt = GetPointArg(L, ref args);
      L.CheckArgSentinel(args);

      foreach (var ent in ents)
        ent.Data.Transform(Matrix2d.CreateTranslation(dpt.x - bpt.x, dpt.y - bpt.y));
      return null;
    }
    /// <summary>
    /// Arguments are (entities angle base). Transforms each entity with the rotation matrix built
    /// from the angle and the base point.
    /// </summary>
    object LISPRotate(LispEngine L, Cons args)
    {
      var ents = GetEntitiesArg(L, ref args);
      double ang = 0;
      L.GetNumberArg(ref args, ref ang);
      var bpt = GetPointArg(L, ref args);
      L.CheckArgSentinel(args);

      foreach (var ent in ents)
        ent.Data.Transform(Matrix2d.CreateRotation(ang, bpt));
      return null;
    }
    /// <summary>
    /// Arguments are (entities p1 p2). Transforms each entity with the mirroring matrix built from
    /// the two points.
    /// </summary>
    object LISPMirror(LispEngine L, Cons args)
    {
      var ents = GetEntitiesArg(L, ref args);
      var bpt = GetPointArg(L, ref args);
      var dpt = GetPointArg(L, ref args);
      L.CheckArgSentinel(args);

      foreach (var ent in ents)
        ent.Data.Transform(Matrix2d.CreateMirroring(bpt, dpt));
      return null;
    }
    /// <summary>
    /// Arguments are (entities sx sy base). Separate factors allow uneven scaling, so (2 1) doubles
    /// only the x direction, with base passed as the scaling point.
    /// </summary>
    object LISPScale(LispEngine L, Cons args)
    {
      var ents = GetEntitiesArg(L, ref args);
      double sx = 1.0, sy = 1.0;
      L.GetNumberArg(ref args, ref sx);
      L.GetNumberArg(ref args, ref sy);
      var bpt = GetPointArg(L, ref args);
      L.CheckArgSentinel(args);

      foreach (var ent in ents)
        ent.Data.Transform(Matrix2d.CreateScaling(sx, sy, bpt));
      return null;
    }
    /// <summary>
    /// Argument is (entities). Adds a copy of each entity to the current drawing and returns the
    /// new entities. An empty argument gives nil.
    /// </summary>
    object LISPCopy(LispEngine L, Cons args)
    {
      bool islist;
      // islist tells whether the caller passed a list, which decides the shape of the result.
      var ents = GetEntitiesArg(L, ref args, out islist);
      L.CheckArgSentinel(args);
      if (ents.Count <= 0)
        return null;

      // A single entity that was not passed as a list returns one entity, not a one-element list.
      if (!islist && ents.Count == 1)
        return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ents[0].Data.Copy());

      // Reversed for the same reason: prepending restores the input order.
      ents.Reverse();
      Cons res = null;
      foreach (var ent in ents)
        res = new Cons(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ent.Data.Copy()), res);
      return res;
    }
    /// <summary>
    /// Argument is (entities). Erases the given entities from the current drawing in one call.
    /// </summary>
    object LISPDelete(LispEngine L, Cons args)
    {
      var ents = GetEntitiesArg(L, ref args);
      L.CheckArgSentinel(args);
      CoreAPI.CurrentDrawing.EraseEntities(ents);
      return null;
    }
    /// <summary>
    /// Arguments are (path). Opens the file as a drawing through CommandOpen and returns nil. Given
    /// (path point-or-nil), it inserts the file into the current drawing under a fresh GUID id and
    /// returns the entities that were added.
    /// </summary>
    object LISPOpen(LispEngine L, Cons args)
    {
      string path = ajm.dkb();
      L.GetStringArg(ref args, ref path);

      if (args != null)
      {
        // insert
        Set<LinkListNode<Entity>> oldents = new Set<LinkListNode<Entity>>();
        // Snapshot of the existing entities. After the insert, anything absent from this set is
        // taken to be new.
        CoreAPI.TraverseEntities(e => oldents.Add(e));


        // allownil lets the second argument be nil, which inserts with the first boolean flag true
        // and no point. A real point passes that flag as false.
        var insertionPoint = GetPointArg(L, ref args, true);
        if (insertionPoint == null)
          CoreAPI.InsertFile(path, Guid.NewGuid().ToString(), null, true, true, true);
        else
          CoreAPI.InsertFile(path, Guid.NewGuid().ToString(), insertionPoint, false, true, true);

        L.CheckArgSentinel(args);

        List<object> newents = new List<object>();
        CoreAPI.TraverseEntities(e =>
        {
          if (!oldents.Contains(e))
            newents.Add(e);
        });

        return ArrayToList(newents);
      }

      L.CheckArgSentinel(args);
      CommandOpen.Apply(path, false, false, true);
      return null;
    }
    /// <summary>
    /// Arguments are (path id point-or-nil autoscale ignore-colors ignore-extents). Inserts the
    /// file and returns the entities it added, or nil when InsertFile fails.
    /// </summary>
    object LISPInsertFile(LispEngine L, Cons args)
    {
      string path = null;
      string id = null;
      L.GetStringArg(ref args, ref path);
      L.GetStringArg(ref args, ref id);
      var insertionPoint = GetPointArg(L, ref args, true);
      var autoscale = GetBoolArg(L, ref args);
      var ignoreColors = GetBoolArg(L, ref args);
      var ignoreExtents = GetBoolArg(L, ref args);

      // With no insertion point and no autoscale, the file is placed at the bottom-right of the
      // current extents, 10 units to the right when there is something to the right of.
      if (insertionPoint == null && autoscale == false)
      {
        var ext = DirectDrawUtil.ExtentsAll(true, false);
        // If the extents have bottom-right corner (100 0) and width 50, the insertion point is
        // (110 0).
        insertionPoint = ext.BottomRight;
        if (ext.Width > 0)
          insertionPoint.x += 10;
      }

      // The entity set is taken just before the insert, so the later comparison picks out only
      // what the insert added.
      Set<LinkListNode<Entity>> oldents = new Set<LinkListNode<Entity>>();
      CoreAPI.TraverseEntities(e => oldents.Add(e));

      if (!CoreAPI.InsertFile(path, id, insertionPoint, autoscale, ignoreColors, ignoreExtents))
        return null;

      List<object> newents = new List<object>();
      CoreAPI.TraverseEntities(e =>
      {
        if (!oldents.Contains(e))
          newents.Add(e);
      });

      return ArrayToList(newents);
    }
    /// <summary>
    /// Arguments are ([path]). Without a path, null is passed to CommandSaveAs.
    /// </summary>
    object LISPSaveAs(LispEngine L, Cons args)
    {
      string path = null;
      if (args != null)
        L.GetStringArg(ref args, ref path);
      L.CheckArgSentinel(args);
      CommandSaveAs.Apply(path);
      return null;
    }
    /// <summary>
    /// Arguments are (path entities). The writer is chosen by FindFileWriterForFile from the path.
    /// Without a matching writer, Errors.Error is raised with ajm.ksg() and the path.
    /// </summary>
    object LISPSave(LispEngine L, Cons args)
    {
      string path = ajm.dkb();
      L.GetStringArg(ref args, ref path);
      var ents = GetEntitiesArg(L, ref args);
      L.CheckArgSentinel(args);

      var writer = CoreAPI.FindFileWriterForFile(path);
      if (writer == null)
        Errors.Error(L, ajm.ksg() + path);

      // FileMode.Create replaces an existing file of the same name.
      using (var s = new FileStream(path, FileMode.Create))
      {
        var drawing = CoreAPI.CurrentDrawing;
        // No entities means the whole model space is written.
        if (ents == null || ents.Count <= 0)
          writer.WriteStream(s, drawing, drawing.ModelSpace.Data);
        else
        {
          var ents2 = new Set<LinkListNode<Entity>>(ents);
          writer.WriteStream(s, drawing, drawing.ModelSpace.Data, ents2);
        }
      }

      return null;
    }
    /// <summary>
    /// Arguments are (entities path width height [border [colour]]). Renders the entities to an
    /// image file through SaveImage.
    /// </summary>
    object LISPSaveImage(LispEngine L, Cons args)
    {
      // Default image size is 100 by 100 pixels with a 3-pixel border.
      int pixw = 100, pixh = 100;
      int border = 3;
      Color col = Color.Transparent;
      string path = ajm.dkb();

      var ents = GetEntitiesArg(L, ref args);
      L.GetStringArg(ref args, ref path);
      L.GetIntArg(ref args, ref pixw);
      L.GetIntArg(ref args, ref pixh);
      if (args != null)
        L.GetIntArg(ref args, ref border);
      if (args != null)
      {
        int icol = 0;
        // A non-zero colour goes through DORROTRAIntToColor to become the background.
        L.GetIntArg(ref args, ref icol);
        // A colour of 0 leaves the background transparent.
        if (icol != 0)
          col = ColorUtil.DORROTRAIntToColor(icol);
      }

      List<Entity> dents = new List<Entity>();
      foreach (var edata in ents)
        dents.Add(edata.Data);

      SaveImage(pixw, pixh, border, col, path, dents);
      return null;
    }

    protected static void SaveImage(
      int pixw, int pixh, int border, Color col,
      string filename, List<Entity> ents)
    {
      var id = new ImageDumper2();
      // The file extension picks the output format; anything not matched below is saved as PNG.
      if (filename.ToUpper().EndsWith(ajm.ksh()))
      {
        using (Bitmap bm = new Bitmap(pixw, pixh))
        {
          using (Graphics g = Graphics.FromImage(bm))
          {
            // The metafile is bound to this device context, which must stay acquired until drawing
            // finishes and is released after CreateImage.
            IntPtr hdc = g.GetHdc();
            try
            {
              using (var metafile = new Metafile(
                filename, hdc, EmfType.EmfOnly, ajm.ksi()))
              {
                // The extents are accumulated over every entity, so the metafile image frames all
                // of them together.
                Extents2d ext = new Extents2d();
                foreach (var ent in ents)
                  ext.Append(ent.Extents);

                id.CreateImage(ents, pixw, pixh, ext, metafile, border, col, true);
              }
            }
            finally
            {
              g.ReleaseHdc();
            }
          }
        }
      }
      else
      {
        // In the bitmap branch no extents are passed; CreateImage gets the entity list and sizes.
        Image bm = id.CreateImage(ents, pixw, pixh, border, col, true);
        {
          ImageFormat format = ImageFormat.Png;
          // Extensions are compared in upper case, so ".JPG" and ".jpg" match the same way.
          if (filename.ToUpper().EndsWith(ajm.ksj()))
            format = ImageFormat.Jpeg;
          else if (filename.ToUpper().EndsWith(ajm.ksk()))
            format = ImageFormat.Bmp;
          bm.Save(filename, format);
        }
      }
    }


    /// <summary>
    /// Arguments are (colour). (color 3) adds 3 to the drawing's colours, makes it current, and
    /// returns 3.
    /// </summary>
    object LISPColor(LispEngine L, Cons args)
    {
      // Without a usable argument the colour defaults to -1.
      int col = -1;
      L.GetIntArg(ref args, ref col);
      L.CheckArgSentinel(args);

      // Negative colours are not added to the colour table but are still set as current.
      if (col >= 0)
        CoreAPI.CurrentDrawing.AddColor(col);
      CoreAPI.CurrentDrawing.Variables.CurrentColor = col;

      return col;
    }

    /// <summary>
    /// Arguments are (name [colour]). Creates a layer, with colour -1 when it is omitted, and
    /// returns what AddLayer returns.
    /// </summary>
    object LISPLayer(LispEngine L, Cons args)
    {
      int col = -1;
      string name = ajm.dkb();
      L.GetStringArg(ref args, ref name);
      if (args != null)
        L.GetIntArg(ref args, ref col);

      L.CheckArgSentinel(args);

      Layer layer = new Layer(name, col);
      return CoreAPI.CurrentDrawing.AddLayer(layer, true);
    }
    /// <summary>
    /// Argument is (entities). Returns (left bottom right top) of the combined extents. GrowList
    /// appends at the tail, so the four values keep this order.
    /// </summary>
    object LISPExtents(LispEngine L, Cons args)
    {
      var ents = GetEntitiesArg(L, ref args);
      L.CheckArgSentinel(args);

      Extents2d exts = new Extents2d();
      foreach (var ent in ents)
        exts.Append(ent.Data.Extents);

      Cons res = null;

      Cons last = null;
      LispEngine.GrowList(ref last, ref res, exts.Left);
      LispEngine.GrowList(ref last, ref res, exts.Bottom);
      LispEngine.GrowList(ref last, ref res, exts.Right);
      LispEngine.GrowList(ref last, ref res, exts.Top);

      return res;
    }
    /// <summary>
    /// Returns nil when no drawing is open. Otherwise it closes the current drawing and returns T.
    /// </summary>
    object LISPCloseDrawing(LispEngine L, Cons args)
    {
      var drawing = CoreAPI.CurrentDrawing;
      if (drawing == null)
        return null;
      // Cleared so the close goes through without a save prompt.
      drawing.Modified = false;

      CommandClose.Apply(false);

      return TypeT.T;
    }
    /// <summary>
    /// Arguments are ([path]). Creates a new drawing through CommandNew and returns the new current
    /// drawing object.
    /// </summary>
    object LISPNew(LispEngine L, Cons args)
    {
      string path = ajm.dkb();
      if (args != null)
        L.GetStringArg(ref args, ref path);
      L.CheckArgSentinel(args);

      CommandNew.Apply();
      // The drawing is only renamed when a path was given.
      if (path != ajm.dkb())
      {
        CoreAPI.CurrentDrawing.FileName = path;
        CoreAPI.UpdateDisplayName();
      }

      return CoreAPI.CurrentDrawing;
    }

    /// <summary>
    /// Argument is (entity). Returns the entity's XDATA object as it is.
    /// </summary>
    object LISPXDATA(LispEngine L, Cons args)
    {
      var ent = GetEntityArg(L, ref args);
      if (ent == null)
        return null;
      return ent.Data.GetXDATA();
    }

    /// <summary>
    /// Argument is (entity). Returns the XDATA entries as (key . value) pairs, in the reverse of
    /// their enumeration order because each pair is prepended.
    /// </summary>
    object LISPXDATALIST(LispEngine L, Cons args)
    {
      var ent = GetEntityArg(L, ref args);
      if (ent == null)
        return null;

      if (ent.Data.GetXDATA() == null)
        return null;

      Cons res = null;
      foreach (var pair in ent.Data.GetXDATA())
      {
        res = new Cons(new Cons(pair.Key, pair.Value), res);
      }
      return res;
    }
    /// <summary>
    /// Arguments are (entity name). Returns the named attribute, converting points and booleans to
    /// Lisp forms; other values are returned as they are.
    /// </summary>
    object LISPGetAttribute(LispEngine L, Cons args)
    {
      string attrName = ajm.dkb();
      var ent = GetEntityArg(L, ref args);
      if (ent == null)
        return null;
      L.GetStringArg(ref args, ref attrName);
      L.CheckArgSentinel(args);
      var propval = ent.Data.GetAttribute(attrName);
      // Point attributes are returned as (x y).
      if (propval is Point2d)
      {
        var pt = propval as Point2d;
        return new Cons(pt.x, new Cons(pt.y));
      }
      if (propval is bool)
      {
        // Boolean attributes map to T or nil.
        if (!(bool)propval)
          return null;
        return TypeT.T;
      }
      return propval;
    }

    /// <summary>
    /// Arguments are (entity name value). The value is passed as received, so T stays TypeT.T and
    /// nil stays null.
    /// </summary>
    object LISPSetAttribute(LispEngine L, Cons args)
    {
      string attrname = ajm.dkb();
      object propval = null;
      var ent = GetEntityArg(L, ref args);
      if (ent == null)
        return null;
      L.GetStringArg(ref args, ref attrname);
      L.GetArg(ref args, ref propval, true);
      L.CheckArgSentinel(args);

      ent.Data.SetAttribute(attrname, propval);
      return null;
    }

    /// <summary>
    /// Reads one entity or a list of entities and keeps only those whose data is a
    /// Cam2d2.EntityPart.
    /// </summary>
    protected List<LinkListNode<Entity>> GetParts(LispEngine L, ref Cons args)
    {
      List<LinkListNode<Entity>> res = new List<LinkListNode<Entity>>();

      var ents = GetEntitiesArg(L, ref args);
      foreach (var ent in ents)
      {
        // Only entities that are parts are kept; others are dropped silently.
        var epart = ent.Data as Cam2d2.EntityPart;
        if (epart != null)
          res.Add(ent);
      }

      return res;
    }



    /// <summary>
    /// Reads and evaluates one argument. An entity node is returned; anything else, including nil,
    /// goes to BadArgumentType with ajm.ksl().
    /// </summary>
    protected LinkListNode<Entity> GetEntityArg(LispEngine L, ref Cons args)
    {
      object arg1 = null;
      L.GetArg(ref args, ref arg1, true);
      // Anything but an entity is reported as a bad argument type.
      if (arg1 != null && arg1 is LinkListNode<Entity>)
      {
        return arg1 as LinkListNode<Entity>;
      }
      Errors.BadArgumentType(L, ajm.ksl(), arg1);
      return null;
    }

    /// <summary>
    /// No arguments, or an argument that is neither a list nor an entity, gives an empty list. A
    /// list must hold only entities, or GetEntityArg reports an error.
    /// </summary>
    protected List<LinkListNode<Entity>> GetEntitiesArg(LispEngine L, ref Cons args, out bool islist)
    {
      islist = false;

      List<LinkListNode<Entity>> result = new List<LinkListNode<Entity>>();
      if (args == null)
        return result;

      object arg1 = null;
      L.GetArg(ref args, ref arg1, true);
      var clist = arg1 as Cons;
      if (clist != null)
      {
        islist = true;
        // Each GetEntityArg call consumes one element of clist, so the loop ends once every
        // element has been read.
        while (clist != null)
        {
          result.Add(GetEntityArg(L, ref clist));
        }
      }
      else if (arg1 != null && arg1 is LinkListNode<Entity>)
      {
        result.Add(arg1 as LinkListNode<Entity>);
      }
      else
        return result;
      return result;
    }
    public List<LinkListNode<Entity>> GetEntitiesArg(LispEngine L, ref Cons args)
    {
      // Callers of this overload do not need to know whether a list was passed.
      return GetEntitiesArg(L, ref args, out var islist);
    }

    /// <summary>
    /// Arguments are (dir pattern [recurse]). Returns the matching file paths, searching subfolders
    /// when recurse is non-nil.
    /// </summary>
    object LispFileFindAll(LispEngine L, Cons args)
    {
      string dir = null;
      string pattern = null;
      bool recurse = false;

      L.GetStringArg(ref args, ref dir);
      L.GetStringArg(ref args, ref pattern);
      if (args != null)
      {
        object obj = null;
        L.GetArg(ref args, ref obj, true);
        recurse = (obj != null);
      }
      L.CheckArgSentinel(args);

      var files = Directory.GetFiles(dir, pattern,
        recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
      Cons list = null;
      // Prepending returns the files in reverse of the order GetFiles produced.
      foreach (var file in files)
        list = new Cons(file, list);
      return list;
    }
    /// <summary>
    /// Arguments are (dir pattern [recurse]). Like LispFileFindAll, but it lists directories, also
    /// in reverse of the order GetDirectories produced.
    /// </summary>
    object LispDirFindAll(LispEngine L, Cons args)
    {
      string dir = null;
      string pattern = null;
      bool recurse = false;

      L.GetStringArg(ref args, ref dir);
      L.GetStringArg(ref args, ref pattern);
      if (args != null)
      {
        object obj = null;
        L.GetArg(ref args, ref obj, true);
        recurse = (obj != null);
      }
      L.CheckArgSentinel(args);

      var dirs = Directory.GetDirectories(dir, pattern,
        recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
      Cons list = null;
      foreach (var one in dirs)
        list = new Cons(one, list);
      return list;
    }

    /// <summary>
    /// Argument is (path). Deletes the file if it exists.
    /// </summary>
    object LispFileDelete(LispEngine L, Cons args)
    {
      string path = null;
      L.GetStringArg(ref args, ref path);
      if (File.Exists(path))
      {
        // T only when a file existed and was deleted.
        File.Delete(path);
        return TypeT.T;
      }
      return null;
    }
    /// <summary>
    /// Arguments are (old new [overwrite]). Returns T after a successful copy.
    /// </summary>
    object LispFileCopy(LispEngine L, Cons args)
    {
      string oldpath = null, newpath = null;
      object overwrite = null;
      L.GetStringArg(ref args, ref oldpath);
      L.GetStringArg(ref args, ref newpath);
      if (args != null)
        L.GetArg(ref args, ref overwrite, true);
      L.CheckArgSentinel(args);

      try
      {
        // Any non-nil third argument allows overwriting. Any copy failure returns nil.
        File.Copy(oldpath, newpath, overwrite != null);
      }
      catch
      {
        return null;
      }
      return TypeT.T;
    }

    /// <summary>
    /// Arguments are (filename ext [multi]). Shows the open dialog and returns forward-slash paths:
    /// a single string, or a list of strings when multi is non-nil. Cancel gives nil.
    /// </summary>
    object LispFileOpenDialog(LispEngine L, Cons args)
    {
      string fn = null, ext = null;
      GetStringArg(ref args, ref fn);
      GetStringArg(ref args, ref ext);
      object obj = null;
      if (args != null)
        GetArg(ref args, ref obj, true);
      CheckArgSentinel(args);

      if (obj != null)
      {
        // multiple
        if (!CoreAPI.SelectOpenFileName(out string fns, false, true, fn, ext))
          return null;
        // Multiple selected file names come back joined by '|'. They are split, and backslashes
        // are converted to forward slashes.
        var lst = fns.Split(new char[] { '|' });
        List<object> res = new List<object>();
        foreach (var str in lst)
          res.Add(str.Replace('\\', '/'));
        return ArrayToList(res);
      }
      else
      {
        // single
        if (!CoreAPI.SelectOpenFileName(out string fns, false, false, fn, ext))
          return null;
        return fns.Replace('\\', '/');
      }
    }
    /// <summary>
    /// Arguments are (filename ext [no-prompt]). For "C:/data/out.txt", the dialog opens in C:\data
    /// with out.txt filled in. The chosen path comes back with forward slashes.
    /// </summary>
    object LispFileSaveDialog(LispEngine L, Cons args)
    {
      string fn = null, ext = null;
      object overwrite = null;
      L.GetStringArg(ref args, ref fn);
      L.GetStringArg(ref args, ref ext);
      if (args != null)
        L.GetArg(ref args, ref overwrite, true);

      // Forward slashes are converted so the dialog receives a Windows path.
      fn = fn.Replace('/', '\\');
      var dlg = new SaveFileDialog();
      dlg.RestoreDirectory = true;
      dlg.DefaultExt = ext;
      dlg.FileName = Path.GetFileName(fn);
      dlg.InitialDirectory = Path.GetDirectoryName(fn);
      dlg.Filter = MakeFilter(ext);
      dlg.RestoreDirectory = true;
      // A non-nil third argument turns off the overwrite prompt.
      dlg.OverwritePrompt = (overwrite == null);
      if (dlg.ShowDialog() == DialogResult.OK)
      {
        return dlg.FileName.Replace('\\', '/');
      }
      return null;
    }

    /// <summary>
    /// Arguments are ([start-folder]). Shows a folder browser starting at the given folder and
    /// returns the chosen folder, or nil on cancel.
    /// </summary>
    object LispFileDirDialog(LispEngine L, Cons args)
    {
      string s = null;
      if (args != null)
      {
        L.GetStringArg(ref args, ref s);
        s = s.Replace('/', '\\');
      }
      L.CheckArgSentinel(args);

      using (FolderBrowserDialog dlg = new FolderBrowserDialog())
      {
        if (s != null)
          dlg.SelectedPath = s;

        if (dlg.ShowDialog() == DialogResult.OK)
        {
          s = dlg.SelectedPath;
        }
        else
        {
          s = null;
        }
      }
      if (s != null)
      {
        s = s.Replace('\\', '/');
        // Folder results always end with a separator.
        if (!s.EndsWith(ajm.dox()))
          s += ajm.dox();
      }
      return s;
    }
    /// <summary>
    /// Argument is (path). Creates the directory, including any missing parents, and returns the
    /// path; any error gives nil.
    /// </summary>
    object LispFileMakeDir(LispEngine L, Cons args)
    {
      string str = null;
      L.GetStringArg(ref args, ref str);
      try
      {
        Directory.CreateDirectory(str);
      }
      catch
      {
        return null;
      }
      return str;
    }
    /// <summary>
    /// Argument is (path). Returns the last write time as a date and a time joined by ajm.dne(), or
    /// nil when the file is missing.
    /// </summary>
    object LispFileTime(LispEngine L, Cons args)
    {
      string str = null;
      L.GetStringArg(ref args, ref str);
      if (!File.Exists(str))
        return null;

      var writetime = File.GetLastWriteTime(str);
      // Formatted with the current culture's short date and time patterns.
      return writetime.ToShortDateString() + ajm.dne() + writetime.ToShortTimeString();
    }
    /// <summary>
    /// Argument is (path). Returns the file's lines as a list of strings.
    /// </summary>
    object LispFileReadLines(LispEngine L, Cons args)
    {
      string str = null;
      L.GetStringArg(ref args, ref str);
      L.CheckArgSentinel(args);

      try
      {
        // Lines are read as UTF-8. Any read error returns nil.
        var lines = File.ReadAllLines(str, System.Text.Encoding.UTF8);
        List<object> l = new List<object>(lines.Length);
        foreach (var line in lines)
          l.Add(line);
        return ArrayToList(l);
      }
      catch (Exception)
      {
        return null;
      }
    }
    /// <summary>
    /// Argument is (path). Returns the file length in bytes, cast to int.
    /// </summary>
    object LispFileSize(LispEngine L, Cons args)
    {
      try
      {
        string str = string.Empty;
        L.GetStringArg(ref args, ref str);
        FileInfo fileInfo = new FileInfo(str);
        // A missing or inaccessible file gives nil through the exception.
        return (int)fileInfo.Length;
      }
      catch (Exception)
      {
        return null;
      }
    }
    /// <summary>
    /// Builds the dialog filter; ext is put into the ajm.ksn() format string once upper-cased and
    /// once lower-cased.
    /// </summary>
    static string MakeFilter(string ext)
    {
      // An empty extension gets the generic filter.
      if (ext.Trim() == ajm.dkb())
        return ajm.ksm();
      else
        return string.Format(ajm.ksn(),
          ext.ToUpper(), ext.ToLower());
    }
    /// <summary>
    /// Argument is (name). Returns the name unchanged when it is accepted, so it can be used
    /// directly.
    /// </summary>
    object LispFileValidFilename(LispEngine L, Cons args)
    {
      string fn = null;
      L.GetStringArg(ref args, ref fn);
      L.CheckArgSentinel(args);

      // Matches any character that is not allowed in a file name; such a name returns nil.
      Regex containsABadCharacter = new Regex(ajm.fnw() + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + ajm.ecc());
      if (containsABadCharacter.IsMatch(fn))
        return null;
      else
        return fn;
    }
    /// <summary>
    /// Argument is (path). Returns the path itself when the file exists, so the result works both
    /// as a test and as a value.
    /// </summary>
    object LispFileExists(LispEngine L, Cons args)
    {
      string str = null;
      L.GetStringArg(ref args, ref str);
      L.CheckArgSentinel(args);
      if (File.Exists(str))
        return str;
      else
        return null;
    }
    /// <summary>
    /// Arguments are (path [no-ext]). "a/b/c.txt" gives "c.txt", or "c" when the second argument is
    /// non-nil.
    /// </summary>
    object LispFileNameOnly(LispEngine L, Cons args)
    {
      string pth = null;
      object obj = null;
      L.GetStringArg(ref args, ref pth);
      if (args != null)
        L.GetArg(ref args, ref obj, true);
      L.CheckArgSentinel(args);

      if (obj == null)
        return System.IO.Path.GetFileName(pth);
      else
        return System.IO.Path.GetFileNameWithoutExtension(pth);
    }
    /// <summary>
    /// Argument is (path). "C:/x/y/f.txt" gives its folder "C:/x/y", after which ForceEndSlash adds
    /// the separator.
    /// </summary>
    object LispFileDirOnly(LispEngine L, Cons args)
    {
      string pth = null;
      L.GetStringArg(ref args, ref pth);
      L.CheckArgSentinel(args);

      // Returns the directory with a trailing separator and forward slashes.
      return ForceEndSlash(System.IO.Path.GetDirectoryName(pth).Replace('\\', '/'));
    }
    /// <summary>
    /// Leaves a path that already ends in ajm.drl() or ajm.dox() as it is. Otherwise it counts both
    /// slash kinds to choose which one to append.
    /// </summary>
    string ForceEndSlash(string path)
    {
      if (path.EndsWith(ajm.drl()) || path.EndsWith(ajm.dox()))
        return path;

      int numBackSlash = path.Count<char>(ch => ch == '\\');
      int numForwardSlash = path.Count<char>(ch => ch == '/');
      // Appends whichever separator the path uses more often; a tie, including a path with none,
      // gets a backslash.
      if (numBackSlash >= numForwardSlash)
        return path + ajm.drl();
      return path + ajm.dox();
    }
    /// <summary>
    /// Turns every backslash into a forward slash; the other characters are unchanged.
    /// </summary>
    string WinSlashesToUnixSlashes(string path)
    {
      path = path.Replace('\\', '/');
      return path;
    }

    /// <summary>
    /// Static, so one marker is shared by every CoreLisp instance and by the overlay handler.
    /// </summary>
    static Point2d marker = null;
    /// <summary>
    /// Static companion to marker. LispCadMarker sets it and MarkerExitCallback resets it to
    /// 0xFFFFFF.
    /// </summary>
    static int markerColor = 0xFFFFFF;

    /// <summary>
    /// Argument is (name). Returns an environment value chosen by the upper-cased name: drawing
    /// folder or file name, program folders, the running script's folder, temp path, user name,
    /// version, language, visible world rectangle, unit flag or HMI file. Unknown names give nil.
    /// </summary>
    object LispGetVar(LispEngine L, Cons args)
    {
      string varname = null;
      L.GetStringArg(ref args, ref varname);
      // Variable names are matched case-insensitively.
      varname = varname.ToUpper();
      if (varname == ajm.kso())
      {
        // Both drawing-path names read the ajm.kte() temp variable of the current drawing,
        // defaulting to ajm.dkb().
        string actualpath = CoreAPI.CurrentDrawing.GetTempVar(ajm.kte(), ajm.dkb());
        // An unsaved drawing has no path, so the result is empty instead of an exception from path
        // parsing.
        if (actualpath == ajm.dkb())
          return ajm.dkb();
        actualpath = System.IO.Path.GetDirectoryName(actualpath);
        return WinSlashesToUnixSlashes(ForceEndSlash(actualpath));
      }
      if (varname == ajm.ksp())
      {
        string actualpath = CoreAPI.CurrentDrawing.GetTempVar(ajm.kte(), ajm.dkb());
        if (actualpath == ajm.dkb())
          return ajm.dkb();
        actualpath = System.IO.Path.GetFileName(actualpath);
        return actualpath;
      }
      if (varname == ajm.ksq())
        return WinSlashesToUnixSlashes(ForceEndSlash(CoreAPI.PathData));
      if (varname == ajm.ksr())
        return WinSlashesToUnixSlashes(ForceEndSlash(CoreAPI.PathShared));
      if (varname == ajm.kss())
        return WinSlashesToUnixSlashes(ForceEndSlash(CoreAPI.PathBin));
      if (varname == ajm.kst())
        return WinSlashesToUnixSlashes(ForceEndSlash(CoreAPI.PathRoot));
      if (varname == ajm.ksu())
        return WinSlashesToUnixSlashes(CallstackPathTop(L));
      if (varname == ajm.ksv())
        return WinSlashesToUnixSlashes(ForceEndSlash(System.IO.Path.GetTempPath()));
      if (varname == ajm.ksw())
        return System.Environment.UserName;
      if (varname == ajm.ksx())
        return CoreAPI.VersionString;
      if (varname == ajm.ksy())
        return CoreAPI.VersionDate;
      if (varname == ajm.ksz())
        return CoreAPI.CurrentDrawing.FileName;
      if (varname == ajm.kta())
        return Translator.TwoLetterLanguage;
      if (varname == ajm.ktb())
      {
        var r = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);
        // The visible world rectangle is returned as (left bottom right top), the same order
        // LISPExtents uses.
        return ArrayToList(new List<object>() { r.Left, r.Bottom, r.Right, r.Top });
      }
      if (varname == ajm.ktc())
      {
        // -1 when no drawing is open, 0 for millimetres, 1 for any other unit system.
        if (CoreAPI.CurrentDrawing == null)
          return -1;
        return CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric ? 0 : 1;
      }
      if (varname == ajm.ktd())
      {
        // The HMI file name is only given while the HMI is visible; otherwise the result is
        // ajm.dkb().
        if (CoreAPI.SystemVariables.HMIVisble)
          return CoreAPI.SystemVariables.HMIFileName;
        return ajm.dkb();
      }
      return null;
    }
    /// <summary>
    /// Arguments are (haystack needle). ("abcabc" "ca") gives 2.
    /// </summary>
    object LispSearch(LispEngine L, Cons args)
    {
      string haystack = null;
      string needle = null;
      L.GetStringArg(ref args, ref haystack);
      L.GetStringArg(ref args, ref needle);
      L.CheckArgSentinel(args);

      // Returns the zero-based position of the first match, or nil when the needle is absent.
      int idx = haystack.IndexOf(needle);
      if (idx == -1)
        return null;
      return idx;
    }
    /// <summary>
    /// Returns the folder, with a trailing separator, of the first entry in the execution stack
    /// whose SourceDescription names an existing file. Entries are checked in ToArray order, and
    /// the result is nil when none qualifies.
    /// </summary>
    string CallstackPathTop(LispEngine L)
    {
      // find most recently loaded lisp file top level
      foreach (var cons in L.ExecStack.ToArray())
      {
        if (cons != null)
        {
          if (cons.SourceDescription != null)
          {
            string path = cons.SourceDescription;
            if (File.Exists(path))
            {
              return ForceEndSlash(System.IO.Path.GetDirectoryName(path));
            }
          }
        }
      }

      return null;
    }
    /// <summary>
    /// Arguments are (text printer), with the text first. Sends the text raw to the named printer
    /// through RawPrinterHelper.
    /// </summary>
    object LISPPrintString(LispEngine L, Cons args)
    {
      string printer = null;
      string msg = null;
      L.GetStringArg(ref args, ref msg);
      L.GetStringArg(ref args, ref printer);
      L.CheckArgSentinel(args);

      RawPrinterHelper.SendStringToPrinter(printer, msg);
      return null;
    }
    /// <summary>
    /// Arguments are (path printer), with the path first. Sends the file raw to the named printer.
    /// </summary>
    object LISPPrintFile(LispEngine L, Cons args)
    {
      string printer = null;
      string path = null;
      L.GetStringArg(ref args, ref path);
      L.GetStringArg(ref args, ref printer);
      L.CheckArgSentinel(args);

      RawPrinterHelper.SendFileToPrinter(printer, path);
      return null;
    }
    /// <summary>
    /// Script standard output goes through this method, so each write opens its own message box.
    /// </summary>
    void stdout(string str)
    {
      System.Windows.Forms.MessageBox.Show(str);
    }

    /// <summary>
    /// Argument is (entities). Replaces each entity in the current drawing with a fresh copy of its
    /// own data.
    /// </summary>
    object LISPSelfReplace(LispEngine L, Cons args)
    {
      var ents = GetEntitiesArg(L, ref args);
      L.CheckArgSentinel(args);

      foreach (var ent in ents)
      {
        CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ent, ent.Data.Copy());
      }
      return null;
    }
    /// <summary>
    /// Takes no arguments. Returns the clipboard text, or nil when the clipboard holds no text.
    /// </summary>
    object LISPClipGet(LispEngine L, Cons args)
    {
      L.CheckArgSentinel(args);
      if (!Clipboard.ContainsText())
        return null;
      return Clipboard.GetText();
    }
    /// <summary>
    /// Argument is (text). Puts the text on the clipboard and returns it.
    /// </summary>
    object LISPClipSet(LispEngine L, Cons args)
    {
      string txt = null;
      L.GetStringArg(ref args, ref txt);
      L.CheckArgSentinel(args);

      Clipboard.SetText(txt);
      return txt;
    }
    /// <summary>
    /// Loads an image from a file path or from Base64 data, and returns null when neither works.
    /// </summary>
    public static Image ImageFromFileOrBase64(string data)
    {
      try
      {
        // A path to an existing file takes priority; only otherwise is the string treated as
        // Base64 image data.
        if (System.IO.File.Exists(data))
        {
          var res = Image.FromFile(data);
          return res;
        }
      }
      catch
      {
      }

      // An existing file that fails to load is not final: its exception is swallowed and the
      // string is then tried as Base64.
      try
      {
        byte[] buff = Convert.FromBase64String(data);
        // The stream stays open for the lifetime of the image, as GDI+ requires.
        MemoryStream ms = new MemoryStream(buff);
        {
          return Image.FromStream(ms);
        }
      }
      catch
      {
      }

      return null;
    }


  }
}
