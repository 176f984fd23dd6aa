/*
 * Hit-test codes count up from HTERROR -2. Some names are aliases: HTSIZE equals HTGROWBOX 4, and
 * HTREDUCE equals HTMINBUTTON 8.
 */
namespace CustomControls.OS
{
    public enum HitTest
    {
        HTERROR = -2,
        HTTRANSPARENT,
        HTNOWHERE,
        HTCLIENT,
        HTCAPTION,
        HTSYSMENU,
        HTGROWBOX,
        HTSIZE = 4,
        HTMENU,
        HTHSCROLL,
        HTVSCROLL,
        HTMINBUTTON,
        HTMAXBUTTON,
        HTLEFT,
        HTRIGHT,
        HTTOP,
        HTTOPLEFT,
        HTTOPRIGHT,
        HTBOTTOM,
        HTBOTTOMLEFT,
        HTBOTTOMRIGHT,
        HTBORDER,
        HTREDUCE = 8,
        HTZOOM,
        /// <summary>
        /// HTSIZEFIRST and HTSIZELAST span HTLEFT 10 through HTBOTTOMRIGHT 17.
        /// </summary>
        HTSIZEFIRST = 10,
        HTSIZELAST = 17,
        HTOBJECT = 19,
        HTCLOSE,
        HTHELP
    }
}
