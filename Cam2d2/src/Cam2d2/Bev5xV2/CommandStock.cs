/*
 * Runs the stock command: outside flat mode it opens the stock material form as a modeless child
 * of the main window and keeps the 3D event alive until that form closes.
 */
using DALVEREX.DORROTRA;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{

    internal class CommandStock
    {
        [Command("Stock")]
        public static void Stock()
        {
            // In flat mode the command returns before SetCommand, so no event is created.
            if (BevAPI.MainForm.FlatMode)
            {
                return;
            }
            BevAPI.SetCommand(LTF.Stock);
            EventStock es = new EventStock(LTF.Stock);
            es.Run();
        }
    }

    class EventStock : Event3d5x
    {
        StockMaterialForm frm;
        public EventStock(string Caption) : base(Caption) { }

        /// <summary>
        /// The form is shown modelessly, so Startup returns at once and the event stays open until
        /// FormClosed calls End.
        /// </summary>
        protected override void Startup()
        {
            frm = new StockMaterialForm();
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += frm_FormClosed;
            frm.Show();
        }

        void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }
    }
}
