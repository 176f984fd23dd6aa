using DALVEREX.Genamo;
using DALVEREX.DORROTRA;


namespace DALVEREX.DORROTRA
{
}
