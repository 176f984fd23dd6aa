/*
 * CDN_INITDONE equals CDN_FIRST, and each later code is one lower, ending at 4294966689; stored as
 * long, the values stay positive.
 */
namespace CustomControls.OS
{
    public enum DialogChangeStatus : long
    {
        CDN_FIRST = 4294966695u,
        CDN_INITDONE = 4294966695u,
        CDN_SELCHANGE = 4294966694u,
        CDN_FOLDERCHANGE = 4294966693u,
        CDN_SHAREVIOLATION = 4294966692u,
        CDN_HELP = 4294966691u,
        CDN_FILEOK = 4294966690u,
        CDN_TYPECHANGE = 4294966689u
    }
}
