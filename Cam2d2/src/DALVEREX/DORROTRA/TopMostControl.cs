using System.Windows.Forms;
using CustomControls.OS;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{    
}
