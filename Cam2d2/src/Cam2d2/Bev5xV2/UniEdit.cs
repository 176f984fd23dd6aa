/*
 * Small helper types. Two wrappers give a toolpath or any value a display string for lists. A
 * snapshot stores and restores the viewport's entity and block sets along with the last picked
 * point. Two sorted maps look up a value at a key by binary search, with linear interpolation
 * between neighbouring keys.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    internal class ToolpathItem
    {
      public EntityToolPath tp;
      public bool DrawDot;
      public devDept.Eyeshot.Entities.CompositeCurve Curve;
      /// <summary>
      /// The block named by tp.BlockName must be a ToolPathBlock in the viewport; otherwise the
      /// cast gives null and the next line throws. The curve is moved by the toolpath's
      /// transformation so it sits where the toolpath is placed.
      /// </summary>
      public ToolpathItem(EntityToolPath tp)
      {
        this.tp = tp;
        var blk = BevAPI.Viewport.Blocks[tp.BlockName] as ToolPathBlock;
        Curve = blk.SubCurve.ToCompositeCurve();
        Curve.TransformBy(tp.Transformation);
      }

      public int Position
      {
        get
        {
          return tp.Position;
        }
        set
        {
          tp.Position = value;
        }
      }
      /// <summary>
      /// Slave toolpaths show "[S]"; others show their Settings.Slaves value in brackets.
      /// </summary>
      public override string ToString()
      {
        if (tp == null)
          return "NULL";
        if (tp.Slave)
        {
          return tp.Name + "[S]";
        }
        return tp.Name + " [" + tp.Settings.Slaves.ToString() + "]";
      }
    }

    public class ComboBoxItem<T>
    {
      public string Name;
      public T value;
      public ComboBoxItem(string Name, T value)
      {
        this.Name = Name;
        this.value = value;
      }
      public override string ToString()
      {
        return Name;
      }

    }
    /// <summary>
    /// The immutable dictionaries cannot change after capture, but the entity and block objects in
    /// them are held by reference.
    /// </summary>
    class UndoSnapshot
    {
      public System.Collections.Immutable.ImmutableDictionary<devDept.Eyeshot.Entities.Entity, bool> ents;
      public System.Collections.Immutable.ImmutableDictionary<devDept.Eyeshot.Block, string> blks;
      string name;
      public bool micro;
      public Point3D lastpt;
      public UndoSnapshot(System.Collections.Immutable.ImmutableDictionary<devDept.Eyeshot.Entities.Entity, bool> ents, System.Collections.Immutable.ImmutableDictionary<devDept.Eyeshot.Block, string> blks, string name,bool micro)
      {
        this.ents = ents;
        this.blks = blks;
        this.name = name;
        this.micro = micro;
        // Cloned so that later point picks do not change the stored point.
        this.lastpt = GetPoint.LastPoint.Clone() as Point3D;
      }

      /// <summary>
      /// Replaces the viewport's blocks and then its entities with the stored sets, and writes the
      /// same immutable maps back to blks and ents so those fields match the collections. The point
      /// is cloned again so one snapshot can be restored more than once.
      /// </summary>
      public void Restore()
      {
        BevAPI.Viewport.Blocks.Clear();
        foreach (var kvp in blks)
        {
          BevAPI.Viewport.Blocks.TryAdd(kvp.Key);
        }
        BevAPI.Viewport.blks = blks;
        BevAPI.Viewport.Entities.Clear();
        foreach (var e in ents.Keys)
        {
          BevAPI.Viewport.Entities.Add(e);
        }
        BevAPI.Viewport.ents = ents;
        GetPoint.LastPoint = lastpt.Clone() as Point3D;
      }

      public override string ToString()
      {
        return name;
      }
    }
    /// <summary>
    /// Keys are clamped to the range 0 to 1, and the list is kept sorted by key after every Add.
    /// </summary>
    public class VecMap
    {
      public List<KeyValuePair<double, Vector3D>> Items = new List<KeyValuePair<double, Vector3D>>();


      public VecMap()
      {

      }

      /// <summary>
      /// OrderBy is a stable sort, so entries with equal keys keep their insertion order, which the
      /// first/last choice in Get relies on.
      /// </summary>
      void Sort()
      {
        var sorted = Items.OrderBy(a => a.Key).ToList();
        Items.Clear();
        Items.AddRange(sorted);
      }

      public int Count
      {
        get { return Items.Count; }
      }

      /// <summary>
      /// Out-of-range keys are clamped: -0.2 is stored as 0 and 1.5 as 1. The vector is copied so
      /// later changes to val do not reach the map.
      /// </summary>
      public void Add(double key, Vector3D val)
      {
        if (key < 0) key = 0;
        if (key > 1.0) key = 1.0;

        Items.Add(new KeyValuePair<double, Vector3D>(key, new Vector3D(val.X, val.Y, val.Z)));
        Sort();
      }
      /// <summary>
      /// An empty map returns the Z axis. Keys at or beyond either end return a copy of that end's
      /// vector.
      /// </summary>
      public Vector3D Get(double key, bool first = true)
      {
        int low = 0;
        int high = Count - 1;

        if (high < 0)
          return Vector3D.AxisZ;

        if (key <= Items[low].Key)
          return Items[low].Value.Clone() as Vector3D;
        if (key >= Items[high].Key)
          return Items[high].Value.Clone() as Vector3D;
        while (low < high)
        {
          int mid = (low + high) / 2;
          // For a key stored more than once, first picks the earliest entry and otherwise the
          // latest. With keys 0, 0.5, 0.5, 1 and key 0.5, mid is 1; the backward scan meets 0 and
          // returns index 1, while the forward scan meets 1 and returns index 2.
          if (DALVEREX.Genamo.Calc.Equals(key, Items[mid].Key))
          {
            if (first)
            {
              for (int i = mid - 1; i >= 0; i--)
              {
                if (!DALVEREX.Genamo.Calc.Equals(key, Items[i].Key)) return Items[i + 1].Value.Clone() as Vector3D;
              }

            }
            else
            {
              for (int i = mid + 1; i < Items.Count; i++)
              {
                if (!DALVEREX.Genamo.Calc.Equals(key, Items[i].Key)) return Items[i - 1].Value.Clone() as Vector3D;
              }

            }
            return Items[mid].Value.Clone() as Vector3D;
          }
          // mid equals low only when high is low + 1, so key lies strictly between two neighbours.
          // With neighbour keys 0.2 and 0.6 and key 0.3, d is 0.25.
          if (mid == low)
          {
            var d = (key - Items[low].Key) / (Items[high].Key - Items[low].Key);
            return BevAPI.Interpolate(Items[low].Value, Items[high].Value, d);
          }

          // The tolerance makes a key within 1e-06 above the middle key still narrow the range
          // downward.
          if (DALVEREX.Genamo.Calc.LessEqual(key, Items[mid].Key, 1e-06))
          {
            high = mid;
          }
          else
          {
            low = mid;
          }

        }
        return Vector3D.AxisZ;
      }

      internal void Clear()
      {
        Items.Clear();
      }
    }

    /// <summary>
    /// Unlike VecMap, keys are not clamped and lookup compares keys exactly. List.Sort is not
    /// stable, so the order of entries with equal keys is not kept.
    /// </summary>
    public class DoubleMap
    {
      public List<KeyValuePair<double, double>> Items = new List<KeyValuePair<double, double>>();


      public DoubleMap()
      {

      }

      public DoubleMap(DoubleMap dm)
      {
        foreach (var kvp in dm.Items)
        {
          Items.Add(new KeyValuePair<double, double>(kvp.Key, kvp.Value));
        }
        Sort();
      }
      void Sort()
      {
        Items.Sort((a, b) => a.Key.CompareTo(b.Key));
      }

      public int Count
      {
        get { return Items.Count; }
      }

      public void Add(double key, double val)
      {
        Items.Add(new KeyValuePair<double, double>(key, val));
        Sort();
      }
      /// <summary>
      /// An empty map returns 0. With entries 0→10 and 2→20, key 0.5 gives d = 0.25 and a result of
      /// 10 + 0.25 × 10 = 12.5.
      /// </summary>
      public double Get(double key)
      {
        int low = 0;
        int high = Count - 1;

        if (high < 0)
          return 0;

        if (key <= Items[low].Key)
          return Items[low].Value;
        if (key >= Items[high].Key)
          return Items[high].Value;
        while (low < high)
        {
          int mid = (low + high) / 2;
          if (key == Items[mid].Key)
          {
            return Items[mid].Value;
          }
          if (mid == low)
          {
            var d = (key - Items[low].Key) / (Items[high].Key - Items[low].Key);
            return Items[low].Value+ d*(Items[high].Value-Items[low].Value);
          }

          if (key < Items[mid].Key)
          {
            high = mid;
          }
          else
          {
            low = mid;
          }

        }
        return Items[0].Value;

      }

      internal void Clear()
      {
        Items.Clear();
      }

      /// <summary>
      /// Both bounds are exclusive, so keys equal to par_prev or par_cur do not count.
      /// </summary>
      internal bool HasValueBetween(double par_prev, double par_cur)
      {
        foreach (var kvp in Items)
        {
          if (kvp.Key > par_prev && kvp.Key < par_cur)
            return true;
        }
        return false;
      }

      /// <summary>
      /// Uses the same exclusive bounds and returns matches in key order.
      /// </summary>
      internal List<KeyValuePair<double, double>> GetBetween(double p0, double p1)
      {
        List<KeyValuePair<double, double>> items = new List<KeyValuePair<double, double>>();
        foreach (var kvp in Items)
        {
          if (kvp.Key > p0 && kvp.Key < p1)
          {
            items.Add(kvp);
          }
        }
        return items;
      }
    }
}
