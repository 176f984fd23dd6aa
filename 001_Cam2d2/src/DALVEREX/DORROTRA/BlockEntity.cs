using DALVEREX.Properties;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{    
}
