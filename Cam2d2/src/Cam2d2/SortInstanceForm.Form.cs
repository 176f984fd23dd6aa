/*
 * Lets the user reorder the operations of one part instance. The list on the left mirrors the
 * part's operations, and a redraw hook highlights the selected one in the drawing. Apply runs the
 * form inside a non-modal input loop until Close sets DlgAction. Pressing Sort reads the combo
 * index and builds a point sorter for it. It reorders point-like operations by their start points
 * and cut contours through LevSort, then writes the points first and the contours after back into
 * the part. The list and its highlight paths are rebuilt after every sort so their indices stay
 * parallel to the operations.
 */
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2
{
    public partial class SortInstanceForm : Form, IHelpIDOverride
    {
        LinkListNode<Entity> partnode;
        EntityPart Part;
        /// <summary>
        /// Shared edit state. Sort calls NewPart on it and then reads EditedPart, so Part is
        /// re-read from here on every list rebuild rather than kept from the constructor.
        /// </summary>
        CommandEditPart.SharedVariables shared;
        /// <summary>
        /// One outline per list item, in the same order as GroupList, so a list index picks its
        /// path directly.
        /// </summary>
        List<GFXPath> paths = new List<GFXPath>();
        /// <summary>
        /// Zero while the dialog should keep running; the Close button sets it to 1 to end the loop
        /// in Apply.
        /// </summary>
        public int DlgAction;
        public SortInstanceForm(LinkListNode<Entity> partnode)
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            this.partnode = partnode;
            Part = partnode.Data as EntityPart;
            shared = new CommandEditPart.SharedVariables();
            shared.EditedPart = Part; 
            shared.entity = partnode;
        }

        #region Properties

        public string HelpID { get { return 12532.HelpID(); } }

        #endregion

        #region Methods
        public static void Apply(LinkListNode<Entity> partnode)
        {
            using (SortInstanceForm ff = new SortInstanceForm(partnode))
            {
                InputNonModalDialog dlg = new InputNonModalDialog(ff);
                // Activate is called again after each OK so the user can sort repeatedly. The loop
                // ends when Activate returns anything but OK or when Close has set DlgAction, and
                // the using block then disposes the form.
                while (dlg.Activate() == InputResult.OK)
                    if (ff.DlgAction != 0)
                        break;
            }
        }

        #endregion

        private void SortInstanceForm_Load(object sender, EventArgs e)
        {
            UpdateList();
        }

        private void UpdateList()
        {
            GroupList.Items.Clear();
            paths.Clear();
            Part = shared.EditedPart;
            // Names and outlines are filled in the same loop, one entry each per operation; each
            // outline is moved by the part matrix into drawing coordinates.
            for (int i = 0; i < Part.Part.OperationsCount; i++)
            {
                PrepBase p = Part.Part.OperationsGet(i);
                // Unnamed operations show their ToString text instead of the placeholder name.
                if (p.Name == Strings2.Unnamed)
                    GroupList.Items.Add(p.ToString());
                else
                    GroupList.Items.Add(p.Name);
                Region2d r = p.ToRegion();
                r.Transform(Part.Matrix);
                paths.Add(r.ToPath());
            }
            // Removing before adding keeps exactly one subscription, even though UpdateList runs
            // again after every sort.
            SystemEvents.OnRedrawWorld -= SystemEvents_OnRedrawWorld;
            SystemEvents.OnRedrawWorld += SystemEvents_OnRedrawWorld;
        }

        private void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
        {
            int idx = GroupList.SelectedIndex;
            // With no selection the index is -1 and nothing is drawn.
            if (idx < 0)
                return;

            e.painter.Color = 0xFFFF00;
            e.painter.LineWidth = 3.0;
            e.painter.DrawPathT(paths[idx]);
        }

        private void SortInstanceForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Detaching here stops redraws from reaching a closed form.
            SystemEvents.OnRedrawWorld -= SystemEvents_OnRedrawWorld;
        }

        private void GroupList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Forces a redraw so the highlight follows the new selection.
            CoreAPI.Redraw();
        }

        private void Sort(int sortid)
        {
            if (sortid == 1)
            {
                // Only ZigZag asks for extra settings, and cancelling its dialog returns before
                // the part is touched. The chosen values are written back under the same keys that
                // GetSorter reads.
                using (UserConfig uc = new UserConfig(9975.CommandKey(), false, false))
                {
                    ZigZagForm zf = new ZigZagForm();
                    zf.ZigZag = uc.Bool(7392.Key(), true);
                    zf.Horizontal = uc.Bool(7395.Key(), true);
                    zf.RegGrid = uc.Bool(10141.Key(), false);
                    zf.StartCorner = (SheetCorner)uc.Int(7396.Key(), 0);
                    zf.RegAcc = uc.Real(10329.Key(), 3.0);
                    if (zf.ShowDialog() != DialogResult.OK)
                        return;
                    uc[7392.Key()] = zf.ZigZag;
                    uc[7395.Key()] = zf.Horizontal;
                    uc[7396.Key()] = zf.StartCorner;
                    uc[10141.Key()] = zf.RegGrid;
                    uc[10329.Key()] = zf.RegAcc;
                    zf.RegGrid = uc.Bool(10141.Key(), false);
                }
            }
            // NewPart runs before the part is read, so all following work uses the EditedPart it
            // leaves in shared.
            shared.NewPart(false, false);
            EntityPart p = shared.EditedPart;
            Extents2d ext = p.Part.Part.Original.Extents;
            List<Point2d> unord = new List<Point2d>();
            List<Poly2d> unorp = new List<Poly2d>();
            Dictionary<Poly2d, int> unorp2 = new Dictionary<Poly2d, int>();
            Dictionary<Point2d, Queue<int>> unord2 = new Dictionary<Point2d, Queue<int>>();
            List<PrepBase> ords = new List<PrepBase>();
            // Split and index
            for (int i = 0; i < p.Part.OperationsCount; i++)
            {
                // Cut operations and cutting points become polylines tagged with a reference
                // point: the midpoint for open shapes, the cut start for closed ones. unorp2 maps
                // each polyline back to its operation index.
                if (p.Part.OperationsGet(i) is PrepCut)
                {
                    PrepCut c = p.Part.OperationsGet(i) as PrepCut;
                    Poly2d pp = null;
                    if (c.Source == CuttingSource.OtherObject)
                        pp = p.Part.Part.OtherObjects[c.Index].ToPoly();
                    else
                        pp = p.Part.Part.Geometry[c.Index].ToPoly();
                    if (!pp.Closed) pp.Tag = pp.Midpoint();
                    else pp.Tag = c.CutStart;
                    unorp.Add(pp);
                    unorp2[pp] = i;
                }
                else if (p.Part.OperationsGet(i) is PrepRapid)
                {
                }
                else if (p.Part.OperationsGet(i) is PrepPoint)
                {
                    PrepPoint pp = p.Part.OperationsGet(i) as PrepPoint;
                    if (pp.Type == PointType.Cutting)
                    {
                        Poly2d ppp = null;
                        if (pp.Source == CuttingSource.OtherObject)
                            ppp = p.Part.Part.OtherObjects[pp.Index].ToPoly();
                        else
                            ppp = p.Part.Part.Geometry[pp.Index].ToPoly();
                        if (!ppp.Closed) ppp.Tag = ppp.Midpoint();
                        else ppp.Tag = pp.CutStart;
                        unorp.Add(ppp);
                        unorp2[ppp] = i;
                    }
                    else
                    {
                        Point2d pt = p.Part.OperationsGet(i).CutStart;
                        unord.Add(pt);
                        // A queue per point keeps duplicates apart. If operations 2 and 5 share a
                        // start point, the queue holds 2 then 5, and each time that point appears
                        // in the sorted output the next index is dequeued.
                        if (!unord2.TryGetValue(pt, out Queue<int> q)) unord2[pt] = q = new Queue<int>();
                        q.Enqueue(i);
                    }
                } 
                else
                {
                    // Any other operation type is sorted by its cut start, using the same queueing
                    // as cutting-free points.
                    Point2d pt = p.Part.OperationsGet(i).CutStart;
                    unord.Add(pt);
                    if (!unord2.TryGetValue(pt, out Queue<int> q)) unord2[pt] = q = new Queue<int>();
                    q.Enqueue(i);
                }
            }
            Point2d lastpos, endpos;
            // Start and end corners come from the machine's default zero corner.
            SetCorners(ext, out lastpos, out endpos);


            PointSort sort = GetSorter(sortid, ext, unord);
            // Ids 4 and 5 get no sorter, so Sort returns with the operation list left as it is.
            if (sort == null) return;
            var np = sort.Sort(unord, lastpos, endpos);
            List<PrepBase> nord = new List<PrepBase>();
            foreach (var pp in np)
                nord.Add(p.Part.OperationsGet(unord2[pp].Dequeue()));

            // Contours are ordered by LevSort with the same sorter and corners and mapped back
            // through unorp2.
            var npm = LevSort.Sort(unorp, sort, lastpos, endpos);
            List<PrepBase> nordm = new List<PrepBase>();
            foreach (var pp in npm)
                nordm.Add(p.Part.OperationsGet(unorp2[pp]));

            // Point operations go first, then contours. PrepRapid operations were put in neither
            // list, so they are not in the rebuilt list.
            p.Part.OperationsClear();
            p.Part.OperationsSet(nord);
            p.Part.OperationsAddRange(nordm);
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }

        private PointSort GetSorter(int sortid, Extents2d box, List<Point2d> points)
        {
            // Ids follow the SortCombo item order: 0 Closest, 1 ZigZag, 2 From left, 3 From right,
            // 4 Decreasing, 5 Increasing, 6 Spread. Any other value, including -1 for no
            // selection, falls back to Closest.
            PointSort ps = null;
            // Closest
            if (sortid == 0)
            {
                ps = new PointSortClosest();
            }
            // ZigZag
            else if (sortid == 1)
            {
                using (UserConfig uc = new UserConfig(9975.CommandKey(), false, false))
                {
                    ps = new PointSortZigZag(uc.Bool(7392.Key(), true), uc.Bool(7395.Key(), true),
                        (SheetCorner)uc.Int(7396.Key(), 0), uc.Bool(10141.Key(), false),
                        uc.Real(10329.Key(), 3.0));
                }
            }
            // From left
            else if (sortid == 2)
            {
                // Side sorts use a tolerance of 0.1% of the box width, e.g. 2 for a part 2000
                // wide.
                ps = new PointSortSide(true, box.Width * .001);
            }
            // From right
            else if (sortid == 3)
            {
                ps = new PointSortSide(false, box.Width * .001);
            }
            else if (sortid == 4 || sortid == 5)
            {

            }
            else if (sortid == 6)
            {
                ps = new PointSortSpread();
            }
            else
            {
                ps = new PointSortClosest();
            }
            return ps;
        }
        private void SetCorners(Extents2d box, out Point2d lastpos, out Point2d endpos)
        {
            CamAPI.GetMatMacOrDefault(out Material2 mat, out Machine2 mac);
            // The default is a lower-left start and an upper-right end; each other zero corner
            // starts at that corner and ends at the diagonally opposite one.
            lastpos = new Point2d(box.BottomLeft);
            endpos = box.TopRight;
            if (mac.DefaultZeroCorner == SheetCorner.UpperLeft)
            {
                lastpos = new Point2d(box.TopLeft);
                endpos = box.BottomRight;
            }
            else if (mac.DefaultZeroCorner == SheetCorner.LowerRight)
            {
                lastpos = new Point2d(box.BottomRight);
                endpos = box.TopLeft;
            }
            else if (mac.DefaultZeroCorner == SheetCorner.UpperRight)
            {
                lastpos = new Point2d(box.TopRight);
                endpos = box.BottomLeft;
            }
        }


        private void button2_Click(object sender, EventArgs e)
        {
            DlgAction = 1;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The form is hidden while sorting, which may show the ZigZag settings dialog. The
            // list is rebuilt afterwards so names and highlight paths match the new order.
            Visible = false;
            int sortid = SortCombo.SelectedIndex;
            Sort(sortid);
            UpdateList();
            Visible = true;
        }
    }
}
