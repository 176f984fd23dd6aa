/*
 * Writes program text for processing events and mirrors the tool path into the CAD view. Line, arc
 * and rapid events format coordinates and feeds through the base helpers, then add a matching line
 * or arc on the cut layer. The field oldp carries the last end point between these three handlers,
 * so each new preview line starts where the previous movement ended; the handlers therefore have
 * to be called in path order. Most other events write one fixed resource line and ignore their
 * data, while piercing and quality also print values.
 */
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System;

namespace Cam2d2.PostProcess {
    public class PostProcessorISOStd : PostProcessorAbstract {
        /// <summary>
        /// Last end point of a line, arc or rapid; it starts at the origin, so the first preview
        /// line is drawn from there.
        /// </summary>
        Point2d oldp = Point2d.Origo;

        public PostProcessorISOStd(DALVEREX.DORROTRA.Drawing drawing, Machine2 machine, Material2 material, ProcessUserOptions options)
            : base(drawing, machine, material, options) { }

        public override void OnChangeBarGram(ProcDataChangeBarGram d) {
            // None of the handlers in this class add line numbers or FormatMessage comments.
            OutputLine(Cam2d2ResStr.kmk_7iwjoa);
        }
        
        public override void OnArc(ProcDataArc d) {
            // Lead-in and lead-out arcs produce no output and no preview, and oldp is not moved,
            // so the next preview line starts from the last written point.
            if (d.Flags.HasFlag(SegmentFlags.LeadIn) || d.Flags.HasFlag(SegmentFlags.LeadOut)) return;
            bool arccw = d.Arc.Direction == Direction.Clockwise;
            // The machine option inverts the direction choice, which swaps which of the two
            // resource prefixes is written.
            if (Machine.AxisSwapG2G3) arccw = !arccw;
            OutputLine((arccw ? Cam2d2ResStr.kmk_9kn8wq : Cam2d2ResStr.kmk_otenqr) + FormatDist(d.Arc.X2) + Cam2d2ResStr.kmk_jmrxwu + FormatDist(d.Arc.Y2) + Cam2d2ResStr.kmk_37twgk + FormatDist(d.I) + Cam2d2ResStr.kmk_ut_8xg + FormatDist(d.J) + Cam2d2ResStr.kmk_u271p7 + FormatFeed(d.Feed));
            var np = d.Arc.End;
            // The arc object is passed whole, so this preview does not use oldp.
            CadAPI.AddArc(d.Arc, DALVEREX.DORROTRA.LayerType.CutLayer);
            this.oldp = np;
        }
        
        public override void OnBeginPart(ProcDataBeginPart d) {
            OutputLine(Cam2d2ResStr.kmk_tm7oqr);
        }

        public override void OnChangeMode(ProcDataChangeMode d) {
            OutputLine(Cam2d2ResStr.kmk_6_qywe);
        }

        public override void OnChangeTool(ProcDataChangeTool d) {
            OutputLine(Cam2d2ResStr.kmk_1yss9_);
        }

        public override void OnCutOff(ProcDataCutOff d) {
            OutputLine(Cam2d2ResStr.kmk_makx9x);
        }

        public override void OnDrilling(ProcDataDrilling d) {
            OutputLine(Cam2d2ResStr.kmk_thspek);
        }

        public override void OnFeedMode(ProcDataFeedMode d) {
            OutputLine(Cam2d2ResStr.kmk_t_agww);
        }

        public override void OnFooter(ProcDataFooter d) {
            OutputLine(Cam2d2ResStr.kmk_sds5jx);
        }

        public override void OnHeader(ProcDataHeader d) {
            OutputLine(Cam2d2ResStr.kmk_em0_pa);
            OutputLine(Cam2d2ResStr.kmk_4_v40j);
            
            // The unit line is chosen from d.Metric, not from InchOutput.
            if (d.Metric) OutputLine(Cam2d2ResStr.kmk_sv3zke);
            else OutputLine(Cam2d2ResStr.kmk_xe_g7i);
            
            OutputLine(Cam2d2ResStr.kmk_h5i51o);
            OutputLine(Cam2d2ResStr.kmk_xdzrx4);
            OutputLine(Cam2d2ResStr.kmk_xdzrx5);
        }

        public override void OnInkjetText(ProcDataInkjetText d) {
            OutputLine(Cam2d2ResStr.kmk_x_6on_);
        }

        public override void OnLine(ProcDataLine d) {
            // Lead-in and lead-out lines are skipped in the same way as in OnArc.
            if (d.Flags.HasFlag(SegmentFlags.LeadIn) || d.Flags.HasFlag(SegmentFlags.LeadOut)) return;
            OutputLine(Cam2d2ResStr.kmk_hgtct2 + FormatDist(d.Pos.X) + Cam2d2ResStr.kmk_jmrxwu + FormatDist(d.Pos.Y) + Cam2d2ResStr.kmk_u271p7 + FormatFeed(d.Feed));
            var np = new DALVEREX.Genamo.Point2d(d.Pos.x, d.Pos.y);
            // Draws the preview segment from the previous end point to this target; after a rapid
            // to (10,0), a line to (10,20) draws the segment from (10,0) to (10,20).
            CadAPI.AddLine(oldp, np, DALVEREX.DORROTRA.LayerType.CutLayer);
            this.oldp = np;
        }

        public override void OnMarkOn(ProcDataMarkOn d) {
            OutputLine(Cam2d2ResStr.kmk_3hmscu);
        }

        public override void OnMeasure(ProcDataMeasure d) {
            OutputLine(Cam2d2ResStr.kmk_vglejf);
        }

        public override void OnPiercing(ProcDataPiercing d) {
            // Edge and piercing mode are written as their ToString text between resource
            // fragments.
            OutputLine(Cam2d2ResStr.kmk_xoewv9 + d.Edge.ToString() + Cam2d2ResStr.kmk_yymjwl + d.PiercingMode.ToString() + Cam2d2ResStr.kmk__u2xska);
        }
        
        public override void OnProcessFinal(ProcDataFinal d) {
            OutputLine(Cam2d2ResStr.kmk_s8whdx);
        }
        
        public override void OnQuality(ProcDataQuality d) {
            // InitialQuality selects one of two fragments placed after the quality value.
            OutputLine(Cam2d2ResStr.kmk_wj3fp7 + d.Quality.ToString() + Cam2d2ResStr.kmk_yymjwl + (d.InitialQuality ? Cam2d2ResStr.kmk__qc4if : Cam2d2ResStr.kmk_vsiruu ) + Cam2d2ResStr.kmk__u2xska);
        }

        public override void OnRapid(ProcDataRapid d) {
            // Rapids carry no feed and, unlike lines and arcs, are not skipped by segment flags.
            OutputLine(Cam2d2ResStr.kmk_z8hcly + FormatDist(d.Pos.X) + Cam2d2ResStr.kmk_jmrxwu + FormatDist(d.Pos.Y));
            var np = new DALVEREX.Genamo.Point2d(d.Pos.x, d.Pos.y);
            // Rapid moves are drawn on the cut layer as well, the same as cutting moves.
            CadAPI.AddLine(oldp, np, DALVEREX.DORROTRA.LayerType.CutLayer);
            this.oldp = np;
        }

        public override void OnRewind(ProcDataRewind d) {
            OutputLine(Cam2d2ResStr.kmk_0t4rv8);
        }

        public override void OnRotax(ProcDataRotax d) {
            OutputLine(Cam2d2ResStr.kmk_kprduv);
        }

        public override void OnStartRapid(ProcDataStartRapid d) {
            OutputLine(Cam2d2ResStr.kmk_ynqc_3);
        }

        public override void OnStop(ProcDataStop d) {
            OutputLine(Cam2d2ResStr.kmk_37pwa1);
        }

        public override void OnText(ProcDataText d) {
            OutputLine(Cam2d2ResStr.kmk_om0vyb);
        }
        
        public override void OnTilt(ProcDataTilt d) {
            OutputLine(Cam2d2ResStr.kmk_fipbs_);
        }

        public override void OnToolDown(ProcDataToolDown d) {
            OutputLine(Cam2d2ResStr.kmk_4n5wgf);
        }

        public override void OnToolUp(ProcDataToolUp d) {
            OutputLine(Cam2d2ResStr.kmk_75p0x1);
        }
    }

}
