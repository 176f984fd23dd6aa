/*
 * Runs a nest computation once its dialog appears and lets the user accept or discard the result.
 * The constructor only stores the inputs and builds the controls; Shown posts Compute through
 * BeginInvoke, so it runs after the Shown handlers return rather than inside them. Compute unlocks
 * and launches the order, waits for it, registers the returned solution against the part and sheet
 * maps, and fills in the text and the OK button. Highlight and Accept then read FinalSolution,
 * which starts as an empty solution.
 */
namespace NestCNSMelbelia
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using DALVEREX.DORROTRA;
    using Turtle;

    /// <summary>
    /// The nest result: the engine computes the order for the settings' run time when the form is
    /// shown; the view shows the sheets and the placed parts (Highlight) while the form is open.
    /// Accept puts the solution in the drawing (FinalSolution says what it placed); Cancel puts
    /// nothing.
    /// </summary>
    class ResultForm : Form
    {
        public NestingForm nstfrm;
        public Solution FinalSolution;

        readonly CNS.Order order;
        readonly Dictionary<CNS.Part, PartProperties> dictparts;
        readonly Dictionary<CNS.Sheet, SheetProperties> dictsheets;
        readonly NestSettings settings;
        readonly bool debug;
        readonly Label info = new Label();
        readonly Button accept = new Button();

        public ResultForm(CNS.Order order, Dictionary<CNS.Part, PartProperties> dictparts, Dictionary<CNS.Sheet, SheetProperties> dictsheets, NestSettings settings, bool debug)
        {
            this.order = order;
            this.dictparts = dictparts;
            this.dictsheets = dictsheets;
            this.settings = settings;
            this.debug = debug;
            // FinalSolution is never null, so Highlight can read it before Compute has finished.
            FinalSolution = new Solution(LTF.EmptyString, default(CNS.Solution));

            ClientSize = new System.Drawing.Size(300, 150);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Text = LTF.CNSNest;
            info.SetBounds(10, 10, 280, 95);
            Controls.Add(info);
            accept.Text = LTF.OK;
            accept.SetBounds(130, 115, 75, 25);
            // OK stays disabled until Compute registers a solution, so Accept only runs on a real
            // result.
            accept.Enabled = false;
            accept.Click += (s, e) => Accept();
            Controls.Add(accept);
            // Cancel's DialogResult closes a modal form; the Close call also covers a modeless
            // show.
            Button cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
            cancel.SetBounds(215, 115, 75, 25);
            cancel.Click += (s, e) => Close();
            Controls.Add(cancel);
            Shown += (s, e) => BeginInvoke((Action)Compute);
        }

        void Compute()
        {
            Cursor = Cursors.WaitCursor;
            // The order is unlocked with the nest code before any problem file is written or any
            // computation is launched.
            CNS.UnLockLaunchingOrder(order, CoreAPI.GetNestCode());
            if (debug)
                CNS.GenerateLaunchingOrderProblem(order, CoreAPI.PathData + @"\order.txt");
            // The run time comes from settings.Runtime; the solution is read only after the wait
            // call returns.
            CNS.Computation comp = CNS.LaunchLocalComputation(order, settings.Runtime);
            CNS.WaitComputationTermination(comp);
            // Example: part quantities 3 and 2 give 5, the total shown after the slash.
            int totparts = 0;
            foreach (PartProperties p in dictparts.Values)
                totparts += p.Quantity;
            Solution s = LISPMelbelia.RegisterSolution(CNS.GetSolution(comp), dictsheets, dictparts, totparts);
            Cursor = Cursors.Default;
            // With no registered solution the cursor is already restored, OK stays disabled and
            // FinalSolution stays empty, so only Cancel can close the form.
            if (s == null)
            {
                info.Text = LTF.No_Candidate;
                return;
            }
            FinalSolution = s;
            // Four lines: placed parts over the total, sheets with layouts in parentheses, the
            // ratio, then LastWidth by LastHeight.
            info.Text = s.Parts + " / " + s.totparts + "\n" + s.Sheets + " (" + s.Layouts + ")\n" + s.Ratio + "\n" + s.LastWidth + " x " + s.LastHeight;
            accept.Enabled = true;
            // Asks the view to repaint with the new solution.
            CoreAPI.Redraw();
        }

        void Accept()
        {
            // The solution is placed before the OK result is set, so a caller that checks
            // DialogResult finds it already in the drawing.
            FinalSolution.AddToDrawing(10, true, false, new List<List<object>>());
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Draws the solution's sheets and placed parts over the view.
        /// </summary>
        public void Highlight(Painter p)
        {
            // Each sheet is outlined in white first and its parts in yellow after, so the parts
            // draw over their sheet.
            foreach (SolutionSheet ss in FinalSolution.SheetSolutions)
            {
                p.Color = ColorUtil.White;
                foreach (GFXPath path in ss.SheetPaths)
                    p.DrawPathT(path);
                p.Color = ColorUtil.Yellow;
                foreach (GFXPath path in ss.PartPaths)
                    p.DrawPathT(path);
            }
        }
    }
}
