using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{    
}
