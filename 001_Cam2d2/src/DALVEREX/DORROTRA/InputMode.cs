namespace DALVEREX.DORROTRA
{
}
