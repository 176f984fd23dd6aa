/*
 * How a selection starts: reselect, use the existing one, shell box, or select all.
 */
namespace DALVEREX.DORROTRA
{
    public enum InputSelectStyle { Reselect, UseExisting, ShellBoxSelection , SelectAll };
}
