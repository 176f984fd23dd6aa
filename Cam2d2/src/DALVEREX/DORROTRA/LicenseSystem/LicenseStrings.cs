/*
 * Adds static extension members to the string type, so code in this assembly calls them as
 * string.name(). Most return string.Empty. Five of them, duv, jjm, jjv, jjx and jjz, return
 * whatever the same-named member of ad.ajm returns. The class is internal, so these members are
 * visible only inside this assembly. Nothing is cached, and each call is evaluated anew.
 */
namespace DALVEREX.DORROTRA.LicenseSystem
{
    /// <summary>
    /// The hidden strings that the licence system's files read as string.xyz(): the same kind of
    /// holder as ad.ajm, never filled here, so each gives an empty string (those that ajm holds
    /// are read from it).
    /// </summary>
    internal static class LicenseStrings
    {
        /// <summary>
        /// An extension block whose members are static adds them to the type itself rather than to
        /// instances: callers write string.acm(), not s.acm(). Such a block needs a compiler that
        /// supports extension blocks and must sit in a top-level, non-generic static class like
        /// this one.
        /// </summary>
        extension(string)
        {
            // An expression-bodied member that returns string.Empty on every call.
            public static string acm() => string.Empty;
            public static string ast() => string.Empty;
            // Forwards to ad.ajm.duv(), so the value comes from there and is read again on every
            // call.
            public static string duv() => ad.ajm.duv();
            public static string jhn() => string.Empty;
            public static string jho() => string.Empty;
            public static string jhp() => string.Empty;
            public static string jhq() => string.Empty;
            public static string jhr() => string.Empty;
            public static string jhs() => string.Empty;
            public static string jht() => string.Empty;
            public static string jhu() => string.Empty;
            public static string jhv() => string.Empty;
            public static string jhw() => string.Empty;
            public static string jhx() => string.Empty;
            public static string jhy() => string.Empty;
            public static string jhz() => string.Empty;
            public static string jia() => string.Empty;
            public static string jib() => string.Empty;
            public static string jic() => string.Empty;
            public static string jie() => string.Empty;
            public static string jif() => string.Empty;
            public static string jig() => string.Empty;
            public static string jih() => string.Empty;
            public static string jii() => string.Empty;
            public static string jij() => string.Empty;
            public static string jik() => string.Empty;
            public static string jil() => string.Empty;
            public static string jim() => string.Empty;
            public static string jin() => string.Empty;
            public static string jio() => string.Empty;
            public static string jip() => string.Empty;
            public static string jiq() => string.Empty;
            public static string jir() => string.Empty;
            public static string jis() => string.Empty;
            public static string jix() => string.Empty;
            public static string jiy() => string.Empty;
            public static string jiz() => string.Empty;
            public static string jja() => string.Empty;
            public static string jjb() => string.Empty;
            public static string jjc() => string.Empty;
            public static string jjd() => string.Empty;
            public static string jje() => string.Empty;
            public static string jjf() => string.Empty;
            public static string jjg() => string.Empty;
            public static string jjh() => string.Empty;
            public static string jji() => string.Empty;
            public static string jjj() => string.Empty;
            public static string jjk() => string.Empty;
            public static string jjl() => string.Empty;
            // The second forwarding member; its result comes from ad.ajm.jjm().
            public static string jjm() => ad.ajm.jjm();
            public static string jjn() => string.Empty;
            public static string jjo() => string.Empty;
            public static string jjq() => string.Empty;
            public static string jjr() => string.Empty;
            public static string jjs() => string.Empty;
            public static string jjt() => string.Empty;
            public static string jju() => string.Empty;
            // Forwards, as jjx and jjz below also do. These three and duv and jjm are the only
            // members here that do not return string.Empty directly.
            public static string jjv() => ad.ajm.jjv();
            public static string jjw() => string.Empty;
            // Forwards to ad.ajm.jjx().
            public static string jjx() => ad.ajm.jjx();
            public static string jjy() => string.Empty;
            // Forwards to ad.ajm.jjz().
            public static string jjz() => ad.ajm.jjz();
            public static string jlm() => string.Empty;
            public static string jln() => string.Empty;
            public static string qag() => string.Empty;
            public static string qah() => string.Empty;
            public static string qai() => string.Empty;
            public static string qaj() => string.Empty;
            public static string qam() => string.Empty;
            public static string qan() => string.Empty;
            public static string qao() => string.Empty;
            public static string qaq() => string.Empty;
            // A name used here must not match a static member of string itself, because the type's
            // own member is found first and the extension would never be reached.
            public static string yhh() => string.Empty;
            public static string yhi() => string.Empty;
            public static string yhj() => string.Empty;
            public static string yhk() => string.Empty;
            public static string yhl() => string.Empty;
            public static string yhm() => string.Empty;
            public static string yhn() => string.Empty;
            public static string yho() => string.Empty;
            public static string yhp() => string.Empty;
            public static string yhq() => string.Empty;
            public static string yhr() => string.Empty;
            public static string yhs() => string.Empty;
            // Callers find a new member through the string type, so adding one needs no change
            // outside this block.
            public static string yht() => string.Empty;
        }
    }
}
