/*
 * Holds one named set of cutting settings as a mutable, serializable object. It covers abrasive
 * waterjet, plain water, plasma, oxyfuel and laser tool values, plus a lock flag and a lock ID. An
 * instance can be built empty, copied property by property from another instance, or filled from a
 * full positional argument list.
 */
using System;
using DALVEREX.DORROTRA;


namespace Cam2d2
{
    [Serializable]
    public class CuttingParameters
    {
        /// <summary>
        /// Stays at -1 after the parameterless constructor. The copy constructor and the full
        /// constructor both overwrite it.
        /// </summary>
        public int LockedID { get; set; } = -1;

        /// <summary>
        /// Name stays null and every other numeric setting stays zero. The two assignments here
        /// only restate those defaults explicitly.
        /// </summary>
        public CuttingParameters()
        {
            UseMixingTube = false;
            AWJAdditionalKerf = 0;
        }

        /// <summary>
        /// Copies every property of cp one by one, including Locked and LockedID. Reassigning a
        /// property on the new instance leaves cp unchanged. A null cp throws on the first access.
        /// </summary>
        public CuttingParameters(CuttingParameters cp)
        {
            Name = cp.Name;
            AWJToolDiameter = cp.AWJToolDiameter;
            AWJAdditionalKerf = cp.AWJAdditionalKerf;
            UseMixingTube = cp.UseMixingTube;
            AWJPressure = cp.AWJPressure;
            AWJRealPressure = cp.AWJRealPressure;
            AWJOrifice = cp.AWJOrifice;
            AWJAbrasiveQuality = cp.AWJAbrasiveQuality;
            AWJAbrasiveFlow = cp.AWJAbrasiveFlow;
            AWJMixingTube = cp.AWJMixingTube;
            WaterToolDiameter = cp.WaterToolDiameter;
            WaterPressure = cp.WaterPressure;
            PlasmaToolDiameter = cp.PlasmaToolDiameter;
            OxyfuelToolDiameter = cp.OxyfuelToolDiameter;
            LaserToolDiameter = cp.LaserToolDiameter;
            Locked = cp.Locked;
            LockedID = cp.LockedID;
        }

        /// <summary>
        /// Arguments map by position: awjbtd fills AWJAdditionalKerf, gtd fills OxyfuelToolDiameter
        /// and umt fills UseMixingTube. When lockedid is omitted it defaults to -1.
        /// </summary>
        public CuttingParameters(string name, double awjtd, double awjbtd, double awjp, double awjo, AbrasiveQuality awjq, double awjaf, double awjmt, double wtd, double wp, double ptd, double gtd, double ltd, bool umt, bool locked, int lockedid = -1)
        {
            Name = name;
            AWJToolDiameter = awjtd;
            AWJAdditionalKerf = awjbtd;
            UseMixingTube = umt;
            AWJPressure = awjp;
            // AWJRealPressure starts equal to the nominal pressure awjp, because no separate
            // argument sets it.
            AWJRealPressure = awjp;
            AWJOrifice = awjo;
            AWJAbrasiveQuality = awjq;
            AWJAbrasiveFlow = awjaf;
            AWJMixingTube = awjmt;
            WaterToolDiameter = wtd;
            WaterPressure = wp;
            PlasmaToolDiameter = ptd;
            OxyfuelToolDiameter = gtd;
            LaserToolDiameter = ltd;
            Locked = locked;
            LockedID = lockedid;
        }

        public bool Locked { get; set; }

        public string Name { get; set; }

        public double AWJToolDiameter { get; set; }

        public double AWJAdditionalKerf { get; set; }

        public bool UseMixingTube { get; set; }

        public double AWJPressure { get; set; }

        public double AWJRealPressure { get; set; }

        public double AWJOrifice { get; set; }

        public AbrasiveQuality AWJAbrasiveQuality { get; set; }

        public double AWJAbrasiveFlow { get; set; }

        public double AWJMixingTube { get; set; }

        public double WaterToolDiameter { get; set; }

        public double WaterPressure { get; set; }

        public double PlasmaToolDiameter { get; set; }

        public double OxyfuelToolDiameter { get; set; }

        public double LaserToolDiameter { get; set; }
    }
}
