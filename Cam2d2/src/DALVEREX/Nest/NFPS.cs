/******************************************************************************
/ NFPS.cs - Contains definitions as part of the 
/    nesting library for DORROTRA to provide:
/    NFPSGroup - A group of parts, each with the variant encoded in a Span Grid for fast collision check
/       NFPSVariant - A variant for NFPSGroup that contains all the information needed for nesting a variant
/    NFPSTabuCache - A nesting cache used to assist in speed up of repeated patterns
******************************************************************************/
using System;
using System.Collections.Generic;

using DALVEREX.Genamo;

using DALVEREX.DORROTRA.Nest2;

namespace DALVEREX.Nest
{
  /// <summary>
  /// NFPSGroup
  /// A group of parts, with Span Grid information encoded for each variant of the collective shape
  /// This can take the form of a single part (unpaired), or a collective shape of 2 parts(paired)
  /// </summary>
  public class NFPSGroup
  {
    /// <summary>
    /// The grid size is read when a grid is created, so changing it later leaves existing grids
    /// unchanged.
    /// </summary>
    public static double GridSize = 1.0; // granularity of grid used for calculating roughly
  
    // The parts that make up this group
    public List<NFPSPart> Parts=new List<NFPSPart>();
    public double Area;      // Combined area of all parts in this group
    public double Length;    // Combined length of all parts in this group

    /// <summary>
    /// Number of tools for nfps group
    /// </summary>
    public int Tools = 1;
  
    // The grids for each variant
    public List<SpanGrid2> grids = new List<SpanGrid2>();
    public string TabuString=""; // Unique string used to detect duplicate part combinations for tabu search
    private List<List<int>> PartRots = new List<List<int>>();
    private List<List<Vector2d>> PartOff = new List<List<Vector2d>>();

    /// <summary>
    /// extra tool distance -> The distance between the drills only
    /// </summary>
    public List<double> Tooldist = new List<double>();

    /// <summary>
    /// Default constructor
    /// </summary>
    public NFPSGroup()
    {
    }
  
    /// <summary>
    /// Ordinary constructor - Creates NFPSGroup with a single part
    /// </summary>
    /// <param name="p"></param>
    public NFPSGroup(NFPSPart p)
    {
      CreateSinglePart(p);
      TabuString = CalcTabu();
    }
    
    /// <summary>
    /// Constructor with combined tools via single part
    /// </summary>
    /// <param name="p"></param>
    /// <param name="tools"></param>
    /// <param name="ts"></param>
    public NFPSGroup(NFPSPart p, int tools, ToolSetup ts)
    {
      if(tools <=1)
      {
        CreateSinglePart(p);
        TabuString = CalcTabu();
        return;
      }
    }

    /// <summary>
    /// Constructor with paired parts
    /// </summary>
    /// <param name="p"></param>
    /// <param name="rot1"></param>
    /// <param name="rot2"></param>
    /// <param name="type"></param>
    public NFPSGroup(NFPSPart p,
                     int rot1, int rot2,
                     PairType type)
    {
      Area = p.area*2.0;
      Length = p.length*2.0;
      Parts.Add(p);
      Parts.Add(p);
      SpanGrid2 grid1;
      SpanGrid2 grid2;
      grid1 = SpanGrid2.Create(p.Regions[rot1], GridSize, false);
      grid2 = SpanGrid2.Create(p.Regions[rot2], GridSize, false);
      Vector2d offset = grid1.Pair(grid2, type);
      // Each rots entry holds an angle in radians (First) and a flip flag (Second).
      double r1 = p.rots[rot1].First;
      bool flip1 = p.rots[rot1].Second;
      double r2 = p.rots[rot2].First;
      bool flip2 = p.rots[rot2].Second;
      PartRots.Add(new List<int>());
      PartRots.Add(new List<int>());
      PartOff.Add(new List<Vector2d>());
      PartOff.Add(new List<Vector2d>());
      // Try each quarter turn of the pair as a whole. A variant is kept only when both rotated
      // orientations exist on the part, so a pair can have fewer than four variants. PartRots[0],
      // PartRots[1], PartOff and grids are appended together, so one index selects the same
      // variant in all of them.
      for (int i = 0; i < 4; i++)
      {
        int idx1 = p.RotIndexOf(r1 + i * Math.PI / 2.0, flip1);
        int idx2 = p.RotIndexOf(r2 + i * Math.PI / 2.0, flip2);
        if (idx1 >= 0 && idx2 >= 0)
        {
          Vector2d simple_rot_off = new Vector2d(offset);
          // The second part's offset is turned by the same angle as the pair, so the two parts
          // keep their relative placement. For example, offset (4,0) at a half turn becomes
          // (-4,0).
          simple_rot_off.Rotate(i * Math.PI/2.0);

          // We can store a simple rotation because we know it is a
          // rotation applied to the original. Thus only rotation indexes
          // are necessary in the NFPSVariant to reconstruct the original
          PartRots[0].Add(idx1);
          PartRots[1].Add(idx2);
          // The first part stays at the group origin, and only the second part is offset.
          PartOff[0].Add(new Vector2d(0,0));
          PartOff[1].Add(simple_rot_off);
          Region2d reg1 = new Region2d(p.Regions[idx1]);
          Region2d reg2 = new Region2d(p.Regions[idx2]);
          reg2.Translate(simple_rot_off);
          // The grid is built from the union of both regions, so collision checks treat the pair
          // as one shape.
          reg1.Add(reg2);
          SpanGrid2 grid;
          grid = SpanGrid2.Create(reg1, GridSize, false);
          grids.Add(grid);
        }
      }
      TabuString = CalcTabu();
      return;
    }

    /// <summary>
    /// Unique key string for tabu search
    /// </summary>
    /// <returns></returns>
    string CalcTabu()
    {
      // Each part uses its variant 0 rotation, so every part needs at least one variant. For
      // example, part Idx 7 paired with rotations 2 and 5 gives "7:2:7:5".
      string tabu = "";
      for (int i = 0; i < Parts.Count; i++)
      {
        if (i > 0)
          tabu = tabu + ":";
        tabu = tabu + Parts[i].Idx.ToString() + ":" + PartRots[i][0];
      }
      return (tabu);
    }

    /// <summary>
    /// Add a part with a fixed rotation and offset to this group
    /// </summary>
    /// <param name="p"></param>
    /// <param name="rot"></param>
    /// <param name="off"></param>
    public void Add(NFPSPart p, int rot, Vector2d off)
    {
      // A part added here has a rotation and offset for variant 0 only. GetVariants with a higher
      // index needs entries at that index for every part.
      Area += p.area;
      Length += p.length;
      Parts.Add(p);
      PartRots.Add(new List<int>());
      PartRots[PartRots.Count - 1].Add(rot);
      PartOff.Add(new List<Vector2d>());
      PartOff[PartOff.Count - 1].Add(new Vector2d(off));
    }

    /// <summary>
    /// Get Variants for variant idx which can be used for nfp calculaitons and nesting.
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public List<NFPSVariant> GetVariants(int idx)
    {
      List<NFPSVariant> vars = new List<NFPSVariant>();
      for (int i = 0; i < Parts.Count; i++)
      {
        NFPSVariant v = new NFPSVariant(Parts[i], PartRots[i][idx], PartOff[i][idx]);
        // When Tools is above 1, Tooldist needs an entry for every variant index requested.
        if(Tools > 1)
        {
          v.tools = Tools;
          v.tooldist = Tooldist[idx];
        }
        vars.Add(v);
      }
      return (vars);
    }

    /// <summary>
    /// If a part is paired, the Center of Gravity Height for both
    /// the variants of the pair are the same, so no need to offset
    /// both parts in a pairing.
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public double CGH(int idx)
    {
      // This is the height of the variant grid above its base point. Both parts of a pair share
      // one grid, so the value is the same for both.
      return ( grids[idx].Height - grids[idx].BasePoint.y );
    }
  
    /// <summary>
    /// Is this variant of the NFPS a paired part ?
    /// </summary>
    public bool Paired
    {
      get 
      {  
        return(this.Parts.Count>1);  
      }
    }
  
    /// <summary>
    /// The priority of the part
    /// </summary>
    public int Priority
    {
      get 
      {  
        return(this.Parts[0].Priority);  
      }
    }
  
    /// <summary>
    /// The number of variants that this matched shape has.
    /// </summary>
    public int Variants
    {
      get
      {
        return(grids.Count);
      }
    }

    public void ResetLastPos()
    {
      foreach(SpanGrid2 grid in grids)
        grid.LastRow = 0;
    }

    // CreateSinglePart - create a NFPSGroup with a single part
    void CreateSinglePart(NFPSPart p)
    {
      Area = p.area;
      Length = p.length;
      Parts.Add(p);
      PartRots.Add(new List<int>());
      PartOff.Add(new List<Vector2d>());
      // There is one variant per rotation, each with a zero offset. Variant i therefore uses
      // rotation index i.
      for( int i = 0 ; i < p.rots.Count ; i++)
      {
        PartRots[0].Add(i);
        PartOff[0].Add(new Vector2d(0,0));
        SpanGrid2 grid;
        grid = SpanGrid2.Create(p.Regions[i], GridSize, false);
        grids.Add(grid);
      }
    }

  }
  
  /// <summary>
  /// NFPS - NFP Group Variant
  /// A single definitive part containing the Part and Rotation of the Part along with offset
  /// <para>Uses:</para> 
  /// <para>- Nest directly if unpaired</para>
  /// <para>- Extract two-parts of paired part</para>
  /// <para>- To reconstruct a variant that matches the 'group' shape</para>
  /// </summary>
  public class NFPSVariant : DALVEREX.Genamo.IExtents2d
  {
    public NFPSPart part;
    public int           idx;    // Rotation Index
    private Vector2d     off;    // Offset from part origin to align it with Group Origin

    private Extents2d    extent=new Extents2d( );
    public int tools = 1;
    public Point2d       pos=new Point2d(0.0, 0.0);      //Location of this part in the .NFPS
    public double tooldist;


    public NFPSVariant(NFPSPart part, int idx,Vector2d off)
    {
      this.part=part;
      this.idx=idx;
      this.off = new Vector2d(off);
      // The extent is copied so that moving this variant leaves the part's stored extents
      // untouched.
      this.extent = new Extents2d(part.Extents[idx]);
    }

    /// <summary>
    /// The position includes the group offset. For example, pt (10,5) with off (3,0) gives pos
    /// (13,5).
    /// </summary>
    public void MoveTo(Point2d pt)
    {
      double new_x = pt.x + off.x;
      double new_y = pt.y + off.y;
      // The extent is moved by the change from the previous position, so it stays in step with pos
      // across repeated moves.
      this.extent.Translate( new_x - this.pos.x, new_y - this.pos.y);
      pos.x = new_x;
      pos.y = new_y;
    }

    public Extents2d Extents
    {
      get 
      {  
        return(this.extent);  
      }
    }
  }
  
  /// <summary>
  /// NFPSTabuCache - Cache of NFP Solutions to speed up exact placement when similar placements come up.
  /// </summary>
  public class NFPSTabuCache
  {
    int maxitems;
    Dictionary<int, LinkedListNode<int>> dict = new Dictionary<int, LinkedListNode<int>>();
    LinkedList<int> list = new LinkedList<int>();

    public NFPSTabuCache(int num_cached_items)
    {
      this.maxitems = num_cached_items;
    }

    public bool Contains(int key)
    {
      // Only the dictionary is checked, and the order of keys in the list is left unchanged.
      return (dict.ContainsKey(key));
    }

    public void Add(int key)
    {
      // The newest key goes to the front of the list, and the oldest sits at the back.
      dict[key] = list.AddFirst(key);

      // A limit of zero or less means the cache is never trimmed.
      if (maxitems > 0)
      {
        while (Count > maxitems)
        {
          // Trimming removes keys from the back, oldest first, from both the list and the
          // dictionary so the two stay consistent.
          var lastitem = list.Last;
          dict.Remove(lastitem.Value);
          list.Remove(lastitem);
        }
      }
    }

    public int Count
    {
      get
      {
        return list.Count;
      }
    }

    public void Clear()
    {
      list.Clear();
      dict.Clear();
    }
  }
}
