/*
 * A command with no selection or geometry work; it only hands the main form a fixed response value
 * and then closes that form.
 */
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using DALVEREX.Genamo;
using System.Windows.Forms;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Closes the form and returns the part-polygon import response.
    /// </summary>
    class CommandImportPartPoly
    {
        [Command("ImportPartPolys")]
        public static void ImportPP()
        {
            
            // The response is assigned before Close so it is already set by the time the form
            // closes.
            BevAPI.MainForm.Response = ad.ajm.joa();
            BevAPI.MainForm.Close();
        }
    }
}
