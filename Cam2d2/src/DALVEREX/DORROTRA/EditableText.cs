using System.Drawing.Drawing2D;
using DALVEREX.Genamo;


namespace DALVEREX.DORROTRA
{
}
