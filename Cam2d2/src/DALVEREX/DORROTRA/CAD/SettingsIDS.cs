/*
 * Names of the dimension settings: decimal places for lengths and angles, arrow length, first and
 * next snap, layer, line and text colours, scale and value scale, zero suppression, text gap and
 * height, and dim_wit_off and dim_wit_ext.
 */
namespace DALVEREX.DORROTRA.CAD
{
    public static class SettingsIDS
    {
        public static readonly string dim_ang_dec_pla = "";
        public static readonly string dim_arrow_len = "";
        public static readonly string dim_dec_pla = "";
        public static readonly string dim_first_snap = "";
        public static readonly string dim_layer = "";
        public static readonly string dim_line_color = "";
        public static readonly string dim_next_snap = "";
        public static readonly string dim_scale = "";
        public static readonly string dim_suppress_zeroes = "";
        public static readonly string dim_text_color = "";
        public static readonly string dim_text_gap = "";
        public static readonly string dim_txt_height = "";
        public static readonly string dim_val_scale = "";
        public static readonly string dim_wit_ext = "";
        public static readonly string dim_wit_off = "";
    }
}
