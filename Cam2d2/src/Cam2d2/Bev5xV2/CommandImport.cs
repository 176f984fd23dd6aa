/*
 * Defines the Import command, which stores a response value on the main form and then closes that
 * form.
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
    /// Closes the form and returns the curve-import response.
    /// </summary>
    class CommandImport
    {
        [Command("Import")]
        public static void ImportCurves()
        {
            
            // The response is assigned before Close so it is already set when the form shuts.
            BevAPI.MainForm.Response = ad.ajm.jnz();
            BevAPI.MainForm.Close();
        }
    }
}
