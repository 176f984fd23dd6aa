namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The kinds of source files the translation texts are collected from.
    /// </summary>
    public enum LTFFileType
    {
        Lisp
    }
}
