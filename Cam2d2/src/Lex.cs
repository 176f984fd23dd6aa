/// <summary>
/// Holder of hidden strings, of the same kind as ad.ajm; its source is not part of the program's files,
/// so each accessor that the callers name returns an empty string.
/// </summary>
internal static class Lex
{
    /// <summary>
    /// Static, parameterless and stateless: each call returns string.Empty directly, so these can
    /// be called from any thread, in any order.
    /// </summary>
    public static string CGO_write_lock() => string.Empty;
    public static string WH0_write_lock() => string.Empty;
    public static string WH1_write_lock() => string.Empty;
    public static string WH2_write_lock() => string.Empty;
    public static string WH4_write_lock() => string.Empty;
    public static string WH5_write_lock() => string.Empty;
    public static string WH6_write_lock() => string.Empty;
    public static string WH7_write_lock() => string.Empty;
    public static string WH8_write_lock() => string.Empty;
    public static string WH9_write_lock() => string.Empty;
    public static string WHl_write_lock() => string.Empty;
    public static string WHm_write_lock() => string.Empty;
    public static string WHn_write_lock() => string.Empty;
    public static string WHo_write_lock() => string.Empty;
    public static string WHp_write_lock() => string.Empty;
    public static string WHq_write_lock() => string.Empty;
    public static string WHr_write_lock() => string.Empty;
    public static string WHs_write_lock() => string.Empty;
    public static string WHt_write_lock() => string.Empty;
    public static string WHu_write_lock() => string.Empty;
    public static string WHv_write_lock() => string.Empty;
    public static string WHw_write_lock() => string.Empty;
    public static string WHx_write_lock() => string.Empty;
    public static string WHy_write_lock() => string.Empty;
    public static string WHz_write_lock() => string.Empty;
    /// <summary>
    /// Lex is internal, so these accessors are reachable only from within this assembly.
    /// </summary>
    public static string WIA_write_lock() => string.Empty;
    public static string WIB_write_lock() => string.Empty;
    public static string WID_write_lock() => string.Empty;
    public static string WIF_write_lock() => string.Empty;
    public static string WIG_write_lock() => string.Empty;
    public static string WIH_write_lock() => string.Empty;
    public static string WII_write_lock() => string.Empty;
    public static string WIJ_write_lock() => string.Empty;
    public static string WIK_write_lock() => string.Empty;
    public static string WIL_write_lock() => string.Empty;
    public static string WIM_write_lock() => string.Empty;
    public static string WIN_write_lock() => string.Empty;
    public static string WIO_write_lock() => string.Empty;
    public static string WIP_write_lock() => string.Empty;
    public static string WRb_write_lock() => string.Empty;
    public static string WdA_write_lock() => string.Empty;
    public static string jCW_write_lock() => string.Empty;
    public static string jPH_write_lock() => string.Empty;
    public static string otl_write_lock() => string.Empty;
    public static string r1S_write_lock() => string.Empty;
    /// <summary>
    /// The two save accessors follow the same pattern as the lock accessors above.
    /// </summary>
    public static string sxp6_save() => string.Empty;
    public static string sxp7_save() => string.Empty;
}
