using System.ComponentModel;

namespace DALVEREX.Nest
{
   /// <summary>
   /// Settings for the NestR11 nesting run
   /// </summary>
   public class NestR11Settings
   {
       /// <summary>
       /// DefaultValue here only tells designers and property grids what to treat as unchanged. It
       /// must be kept equal to the field initializer, or a reset will give a different value from
       /// a fresh object.
       /// </summary>
       private int steps = 1000;
       /// <summary>
       /// Number of steps
       /// </summary>
       [Description("Number of steps")]
       [DefaultValue(1000)]
       public int Steps
       {
           get { return steps; }
           set { steps = value; }
       }

       private int neighborhood = 10;
       /// <summary>
       /// Search neighborhood
       /// </summary>
       [Description("Search neighborhood")]
       [DefaultValue(10)]
       public int Neighborhood
       {
           get { return neighborhood; }
           set { neighborhood = value; }
       }

       private int tabu = 1000;
       /// <summary>
       /// Tabu size
       /// </summary>
       [Description("Tabu size")]
       [DefaultValue(1000)]
       public int Tabu
       {
           get { return tabu; }
           set { tabu = value; }
       }

       /// <summary>
       /// The setter does no range check, so zero or negative values are stored unchanged. The
       /// default is 0.001.
       /// </summary>
       private double simplify = 0.001;
       /// <summary>
       /// Simplification
       /// </summary>
       [Description("Simplification")]
       [DefaultValue(0.001)]
       public double Simplify
       {
           get { return simplify; }
           set { simplify = value; }
       }

       /// <summary>
       /// This is false by default, so only corners other than outside corners are open to
       /// simplification unless this is switched on.
       /// </summary>
       private bool simplifyout = false;
       /// <summary>
       /// Allow simplification of outside corners
       /// </summary>
       [Description("Allow outside corners to be simplified")]
       [DefaultValue(false)]
       public bool SimplifyOutside
       {
           get { return simplifyout; }
           set { simplifyout = value; }
       }

       /// <summary>
       /// The setters do no validation, so zero or negative sizes pass through as set.
       /// </summary>
       private int nfpcache = 100000;
       /// <summary>
       /// NFP Cache Size
       /// </summary>
       [Description("NFP Cache size")]
       [DefaultValue(100000)]
       public int NFPCache
       {
           get { return nfpcache; }
           set { nfpcache = value; }
       }

       /// <summary>
       /// The attribute text gives the scale: 0 aims at the centre of gravity, 1 at the top. The
       /// default 0.1 stays close to the centre-of-gravity end.
       /// </summary>
       private double cgfactor = 0.1;
       /// <summary>
       /// CG Control Factor
       /// </summary>
       [Description("CG control factor 0=CG 1=Top")]
       [DefaultValue(0.1)]
       public double CGFactor
       {
           get { return cgfactor; }
           // No clamp is applied, so values outside 0 to 1 are stored as given.
           set {  cgfactor = value; }
       }
   }

   /// <summary>
   /// Weights of the transformations used by the optimizer.
   /// </summary>
   public class NestR11Optimizer
   {
       /// <summary>
       /// These weights carry no DefaultValue attribute, unlike the settings class, so a property
       /// grid shows every one of them in bold as changed. The defaults add up to 90:
       /// 15+10+2+2+1+20+20+10+10.
       /// </summary>
       private int swap1 = 15;
       /// <summary>
       /// Perform one swap of two parts
       /// </summary>
       [Description("Perform one swap of two parts")]
       public int Swap1
       {
           get { return swap1; }
           set { swap1 = value; }
       }

       private int swap2 = 10;
       /// <summary>
       /// Perform two swaps of two parts
       /// </summary>
       [Description("Perform two swaps of two parts")]
       public int Swap2
       {
           get { return swap2; }
           set { swap2 = value; }
       }

       private int swap3 = 2;
       /// <summary>
       /// Perform three swaps of two parts
       /// </summary>
       [Description("Perform three swaps of two parts")]
       public int Swap3
       {
           get { return swap3; }
           set { swap3 = value; }
       }

       private int swap4 = 2;
       /// <summary>
       /// Perform four swaps of two parts
       /// </summary>
       [Description("Perform four swaps of two parts")]
       public int Swap4
       {
           get { return swap4; }
           set { swap4 = value; }
       }

       private int swapn = 1;
       /// <summary>
       /// Perform N swaps of two parts
       /// </summary>
       [Description("Perform N swaps of two parts")]
       public int Swapn
       {
           get { return swapn; }
           set { swapn = value; }
       }

       private int pair = 20;
       /// <summary>
       /// Pair a part
       /// </summary>
       [Description("Pair a part")]
       public int Pair
       {
           get { return pair; }
           set { pair = value; }
       }

       /// <summary>
       /// Split undoes what Pair builds. Both default to 20, so by default neither move is favoured
       /// over the other.
       /// </summary>
       private int split = 20;
       /// <summary>
       /// Break a pair of parts
       /// </summary>
       [Description("Break a pair")]
       public int Split
       {
           get { return split; }
           set { split = value; }
       }

       private int join = 10;
       /// <summary>
       /// Collect parts of the same type
       /// </summary>
       [Description("Collect parts of same type")]
       public int Join
       {
           get { return join; }
           set { join = value; }
       }

       private int sort = 10;
       /// <summary>
       /// Sort parts by area with randomization
       /// </summary>
       [Description("Sort parts by area with small randomization")]
       public int Sort
       {
           get { return sort; }
           set { sort = value; }
       }
   }

}
