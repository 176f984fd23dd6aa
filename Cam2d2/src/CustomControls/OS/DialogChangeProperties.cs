/*
 * CDM_GETSPEC equals CDM_FIRST 0x464, and each later member counts up to CDM_SETDEFEXT 0x46A.
 */
namespace CustomControls.OS
{
    public enum DialogChangeProperties
    {
        CDM_FIRST = 0x464,
        CDM_GETSPEC = 0x464,
        CDM_GETFILEPATH,
        CDM_GETFOLDERPATH,
        CDM_GETFOLDERIDLIST,
        CDM_SETCONTROLTEXT,
        CDM_HIDECONTROL,
        CDM_SETDEFEXT
    }
}
