/*
 * Control IDs for a file dialog, such as ButtonOpen 1 and ButtonCancel 2. The values are not in
 * listed order: ComboFileName 1148 comes before ComboFileType 1136.
 */
namespace CustomControls.Controls
{
    public enum ControlsID
    {
        ButtonOpen = 1,
        ButtonCancel = 2,
        ButtonHelp = 1038,
        GroupFolder = 1088,
        LabelFileType = 1089,
        LabelFileName = 1090,
        LabelLookIn = 1091,
        DefaultView = 1121,
        LeftToolBar = 1184,
        ComboFileName = 1148,
        ComboFileType = 1136,
        ComboFolder = 1137,
        CheckBoxReadOnly = 1040
    }
}
