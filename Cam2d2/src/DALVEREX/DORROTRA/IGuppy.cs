/*
 * Exposes the Guppy GUI toolkit to the embedded Lisp engine as a set of GP: functions that build,
 * configure, query and show dialogs and their widgets. Each constructor function takes a parent
 * container, creates the widget, wires its Guppy events to shared handlers, then applies any
 * trailing keyword/value attribute pairs through InternalSetAttribs, which GP:SET? also uses after
 * creation. Per-widget data such as the Lisp callback, the engine and a modal flag is kept in a
 * dictionary in the widget's Tag through Store and Get. ActionCallback and EventWindowClosed read
 * that dictionary to call Lisp back with the widget as the only argument. Entering an input widget
 * records its current value in engine variables, so a Lisp callback can read it with GP:OLD-VALUE
 * or put it back with GP:RESTORE-VALUE.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GuppyGUI;
using DORROTRA.ILISP;
using Button = GuppyGUI.Button;
using Label = GuppyGUI.Label;
using LinkLabel = GuppyGUI.LinkLabel;
using ListBox = GuppyGUI.ListBox;
using RadioButton = GuppyGUI.RadioButton;
using TabPage = GuppyGUI.TabPage;
using Image = GuppyGUI.Image;

namespace DALVEREX.DORROTRA
{
    //
    // ILisp interface to Guppy
    //
    public static partial class IGuppy
    {
        /// <summary>
        /// Registers every GP: function with the engine and must run before Lisp code calls any of
        /// them. It also binds the Lisp variables V, X, Y, %X and %Y to fixed integers.
        /// </summary>
        public static void Init(LispEngine L)
        {
            // Guppy is opened here, before any registered function can create a widget.
            Guppy.Open();
            L.Defun("GP:DIALOG", LispGPDialog);
            L.Defun("GP:BUTTON", LispGPButton);
            L.Defun("GP:EDIT", LispGPEdit);
            L.Defun("GP:MEMO", LispGPMemo);
            L.Defun("GP:ROW", LispGPRow);
            L.Defun("GP:COLUMN", LispGPColumn);
            L.Defun("GP:LABEL", LispGPLabel);
            L.Defun("GP:LINKLABEL", LispGPLinkLabel);
            L.Defun("GP:FRAME", LispGPFrame);
            L.Defun("GP:CHOICE", LispGPChoice);
            L.Defun("GP:LISTBOX", LispGPListBox);
            L.Defun("GP:FILL", LispGPFill);
            L.Defun("GP:TOGGLE", LispGPToggle);
            L.Defun("GP:TOGGLEBUTTON", LispGPToggleButton);
            L.Defun("GP:RADIOBUTTON", LispGPRadioButton);
            L.Defun("GP:TRACKBAR", LispGPTrackBar);
            L.Defun("GP:TABS", LispGPTabs);
            L.Defun("GP:TABPAGE", LispGPTabPage);
            L.Defun("GP:SHOWMODAL", LispGPShowModal);
            L.Defun("GP:SHOW", LispGPShow);
            L.Defun("GP:MESSAGE", LispGPMessage);
            L.Defun("GP:SET?", LispGPSetQ);
            L.Defun("GP:GET?", LispGPGetQ);
            L.Defun("GP:CLOSE", LispGPClose);
            L.Defun("GP:FOCUS", LispGPFocus);
            L.Defun("GP:OLD-VALUE", LispGPOldValue);
            L.Defun("GP:APPEND", LispGPAppend);
            L.Defun("GP:REMOVE", LispGPRemove);
            L.Defun("GP:IMAGE", LispGPImage);
            L.Defun("GP:RESTORE-VALUE", LispGPRestore);
            L.Defun("GP:YESNO", LispGPYesNo);
            L.Defun("GP:RGBINT", LispGPRGBInt);
            L["V"]=0;
            L["X"]=1;
            L["Y"]=2;
            L["%X"]=4;
            L["%Y"]=8;
        }

        /// <summary>
        /// Reads the next argument and returns it only if it is a Guppy widget. Anything else, nil
        /// included, is reported as a bad "gp-widget" argument; the null return is reached only if
        /// that error call returns.
        /// </summary>
        static Widget GetWidgetArg(LispEngine L, ref Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            if(arg is Widget)
                return arg as Widget;
            Errors.BadArgumentType(L, "gp-widget", arg);
            return null;
        }
        /// <summary>
        /// Unlike the widget reader, nil is accepted here and returns null, so an IMAGE attribute
        /// given nil clears the image.
        /// </summary>
        static Image GetImageArg(LispEngine L, ref Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            if (arg == null)
                return null;
            if (arg is Image)
                return arg as Image;
            Errors.BadArgumentType(L, "IMAGE", arg);
            return null;
        }

        /// <summary>
        /// Narrows a widget argument to the required subtype, such as CompositeWidget for parents
        /// or Window for show and close. A widget of the wrong type gets the same "gp-widget" error
        /// as a non-widget.
        /// </summary>
        static T GetWidgetArg<T>(LispEngine L, ref Cons args) where T : Widget
        {
            Widget widget = GetWidgetArg(L, ref args);
            if (widget is T)
                return widget as T;
            Errors.BadArgumentType(L, "gp-widget", widget);
            return null;
        }
        /// <summary>
        /// Follows Lisp truth: any non-nil value, including 0 or an empty string, gives true, and
        /// only nil gives false.
        /// </summary>
        static bool GetBoolArg(LispEngine L, ref Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            return arg != null;
        }
        static int GetIntArg(LispEngine L, ref Cons args)
        {
            int val = 0;
            L.GetIntArg(ref args, ref val);
            return val;
        }
        static double GetNumberArg(LispEngine L, ref Cons args)
        {
            double val = 0;
            L.GetNumberArg(ref args, ref val);
            return val;
        }
        /// <summary>
        /// Converts a Lisp list to strings by printing each element with PrincString, so numbers
        /// and symbols are accepted as item texts. A nil or non-list argument yields an empty
        /// array, and the walk stops at the first tail that is not a cons.
        /// </summary>
        static string[] GetListOfStringsArg(LispEngine L, ref Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            Cons list = arg as Cons;
            List<string> ls = new List<string>();
            Cons next = list;
            while (next != null)
            {
                ls.Add(LispEngine.PrincString(next.Car));
                next = next.Cdr as Cons;
            }
            return ls.ToArray();
        }
        static string GetStringArg(LispEngine L, ref Cons args)
        {
            string val = null;
            L.GetStringArg(ref args, ref val);
            return val;
        }
        static object GetArg(LispEngine L, ref Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            return arg;
        }
        static LispFunction GetFuncArg(LispEngine L, ref Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            LispFunction f = arg as LispFunction;
            if (f != null)
                return f;
            Errors.BadArgumentType(L, "function-designator", arg);
            return null;
        }

        /// <summary>
        /// Builds a top-level dialog window titled by the first argument, with a column layout,
        /// default margin and gap, and no title-bar decorations until CHROME, MINIMIZE or MAXIMIZE
        /// adds them. Escape closes it with an empty-string response, and closing it may call its
        /// Lisp callback through EventWindowClosed.
        /// </summary>
        static object LispGPDialog(LispEngine L, Cons args)
        {
            string label = null;
            L.GetStringArg(ref args, ref label);
            Window res = new Window(label);
            res.AutoDispose = false;
            // Flags start at zero because the CHROME, MINIMIZE and MAXIMIZE attributes only OR
            // bits in; a dialog therefore shows just the decorations asked for.
            res.DecorationFlags = 0;
            res.Margin = new Margin(Guppy.DefaultMargin);
            res.Gap = Guppy.DefaultGap;
            // The column defaults are set before the attributes are applied, so VERTICAL or %X
            // given by the caller override them.
            SetDefaultContainer(res, true);
            InternalSetAttribs(L, res, ref args);
            //close on escape
            res.EvRawKeyDown += (GuppyKeyArgs e) =>
            {
                if (e.Key.KeyCode == KeyCode.Escape)
                    res.Close("");
            };
            // The handler is attached after the attributes, but it reads the callback from the Tag
            // only when the close happens, so a BUTTON-CALLBACK given now or later by GP:SET? is
            // found.
            res.EvClosed += EventWindowClosed;
            return res;
        }

        /// <summary>
        /// Calls the window's Lisp callback when a window closes while its ISMODAL entry is true.
        /// GP:SHOW and GP:SHOWMODAL set that entry to true, while GP:CLOSE and a clicked button
        /// with a Response set it to false. So, for example, a modal dialog closed with Escape
        /// calls its callback with the window, but one closed by GP:CLOSE does not. A window that
        /// was never shown has no entry and is skipped.
        /// </summary>
        static void EventWindowClosed(GuppyEventArgs e)
        {
            Window w = e.Sender as Window;
            if (w == null)
                return;

            // The stored value is a boxed bool, which the as-cast unwraps to a nullable bool; a
            // missing entry gives null.
            bool? rv = Get(w, "ISMODAL") as bool?;
            if (rv == null)
                return;
            if (rv.Value == true)
            {
                LispFunction f = Get(w, "**LISP-CALLBACK**") as LispFunction;
                if (f != null)
                {
                    LispEngine L = Get(w, "LISP") as LispEngine;
                    if (L != null)
                    {
                        Cons args = new Cons(e.Sender as Widget);
                        // A Lisp error is caught here and shown as a message box, so it does not
                        // travel back into the GUI event code that raised the close.
                        try
                        {
                            L.CallLispFunction(f, args);
                        }
                        catch (LispException ex)
                        {
                            GuppyGUI.Guppy.Message("IGuppy EventWindowClosed", ex.Message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Takes two strings and passes the first as Guppy.Message's first argument and the second
        /// as the text; the text is also the return value.
        /// </summary>
        static object LispGPMessage(LispEngine L, Cons args)
        {
            string parent = null;
            string message = null;
            L.GetStringArg(ref args, ref parent);
            L.GetStringArg(ref args, ref message);
            Guppy.Message(parent, message);
            return message;
        }
        /// <summary>
        /// The click handler is attached before the attributes are applied, so a BUTTON-CALLBACK
        /// attribute only has to store the function in the Tag for clicks to reach it.
        /// </summary>
        static object LispGPButton(LispEngine L, Cons args)
        {
            string caption = null;
            CompositeWidget containerwidget = GetWidgetArg<CompositeWidget>(L, ref args);
            L.GetStringArg(ref args, ref caption);
            Button res = new Button(containerwidget, caption);
            res.EvClicked += ActionCallback;
            InternalSetAttribs(L, res, ref args);
            return res;
        }

        /// <summary>
        /// Creates a list box filled from the second argument's list of strings; a nil list gives
        /// an empty box.
        /// </summary>
        static object LispGPListBox(LispEngine L, Cons args)
        {
            CompositeWidget containerwidget = GetWidgetArg<CompositeWidget>(L, ref args);
            ListBox res = new ListBox(containerwidget);
            string[] texts = GetListOfStringsArg(L, ref args);
            foreach (string text in texts)
                res.Append(text);
            // On entry the selected index becomes the old value for GP:OLD-VALUE and
            // GP:RESTORE-VALUE. This handler also clears failed_validate, so a pending validation
            // block set by GP:RESTORE-VALUE does not carry over to this list.
            res.EvEnter += (GuppyEventArgs s) =>
            {
                failed_validate = false;
                SetOldValue(L, ((ListBox)s.Sender).SelectedIndex, res);
            };
            // Selection changes go to the shared ActionCallback, which calls this widget's
            // callback, or the window's callback if this widget has none.
            res.EvChanged += ActionCallback;
            InternalSetAttribs(L, res, ref args);
            return res;
        }

        /// <summary>
        /// Same pattern as the list box, but the widget is a Choice and its enter handler does not
        /// touch failed_validate.
        /// </summary>
        static object LispGPChoice(LispEngine L, Cons args)
        {
            CompositeWidget containerwidget = GetWidgetArg<CompositeWidget>(L, ref args);
            Choice res = new Choice(containerwidget);
            string[] texts = GetListOfStringsArg(L, ref args);
            foreach (string text in texts)
                res.Append(text);
            res.EvEnter += (GuppyEventArgs s) =>
            {
                SetOldValue(L, ((Choice)s.Sender).SelectedIndex, res);
            };
            res.EvChanged += ActionCallback;
            InternalSetAttribs(L, res, ref args);
            return res;
        }
        /// <summary>
        /// Fill is created in the given container and configured only through the general attribute
        /// names, because InternalSetAttribs ends its type chain at Fill.
        /// </summary>
        static object LispGPFill(LispEngine L, Cons args)
        {
            Fill res = new Fill(GetWidgetArg<CompositeWidget>(L, ref args));
            InternalSetAttribs(L, res, ref args);
            return res;
        }
        /// <summary>
        /// Creates a check-style Toggle; the false third argument is the only difference from
        /// GP:TOGGLEBUTTON. Its checked state on entry is recorded as the old value.
        /// </summary>
        static object LispGPToggle(LispEngine L, Cons args)
        {
            string label = null;
            CompositeWidget cw = GetWidgetArg<CompositeWidget>(L, ref args);
            L.GetStringArg(ref args, ref label);
            Toggle res = new Toggle(cw, label, false);
            res.EvEnter += (GuppyEventArgs s) =>
            {
                SetOldValue(L, ((Toggle)s.Sender).Checked, res);
            };
            res.EvChanged += ActionCallback;
            InternalSetAttribs(L, res, ref args);
            return res;
        }
        /// <summary>
        /// Same as GP:TOGGLE except that true is passed as the Toggle constructor's third argument.
        /// </summary>
        static object LispGPToggleButton(LispEngine L, Cons args)
        {
            string label = null;
            CompositeWidget cw = GetWidgetArg<CompositeWidget>(L, ref args);
            L.GetStringArg(ref args, ref label);
            Toggle res = new Toggle(cw, label, true);
            res.EvEnter += (GuppyEventArgs s) =>
            {
                SetOldValue(L, ((Toggle)s.Sender).Checked, res);
            };
            res.EvChanged += ActionCallback;
            InternalSetAttribs(L, res, ref args);;
            return res;
        }
        /// <summary>
        /// A change of the selected page goes through ActionCallback, so a BUTTON-CALLBACK on the
        /// Tabs or on its window is called with the Tabs widget.
        /// </summary>
        static object LispGPTabs(LispEngine L, Cons args)
        {
            Tabs tabs = new Tabs(GetWidgetArg<CompositeWidget>(L, ref args));
            tabs.EvChanged += ActionCallback;
            InternalSetAttribs(L, tabs, ref args);
            return tabs;
        }
        /// <summary>
        /// The parent must be a Tabs widget; any other widget is rejected by
        /// GetWidgetArg&lt;Tabs&gt;. The page gets the default margin and a column layout before
        /// its attributes are applied.
        /// </summary>
        static object LispGPTabPage(LispEngine L, Cons args)
        {
            string caption = null;
            Tabs tabs = GetWidgetArg<Tabs>(L, ref args);
            L.GetStringArg(ref args, ref caption);
            TabPage page = new TabPage(tabs, caption);
            page.Margin = new Margin(Guppy.DefaultMargin);
            SetDefaultContainer(page, true);
            InternalSetAttribs(L, page, ref args);
            return page;
        }
        static object LispGPRadioButton(LispEngine L, Cons args)
        {
            string text = null;
            CompositeWidget containerwidget = GetWidgetArg<CompositeWidget>(L, ref args);
            L.GetStringArg(ref args, ref text);
            RadioButton res = new RadioButton(containerwidget, text);
            res.EvEnter += (GuppyEventArgs s) =>
            {
                SetOldValue(L, ((RadioButton)s.Sender).Checked, res);
            };
            res.EvChanged += ActionCallback;  
            InternalSetAttribs(L, res, ref args);
            return res;
        }
        /// <summary>
        /// The second argument is read as a truth value: any non-nil value passes true to the
        /// Valuator constructor. VALUE, MIN and MAX are then set as doubles.
        /// </summary>
        static object LispGPTrackBar(LispEngine L, Cons args)
        {
            object arg = null;
            CompositeWidget containerwidget = GetWidgetArg<CompositeWidget>(L, ref args);
            L.GetArg(ref args, ref arg, true);
            Valuator trackbar = new Valuator(containerwidget, arg!=null);
            trackbar.EvChanged += ActionCallback;
            InternalSetAttribs(L, trackbar, ref args);
            return trackbar;
        }
        static object LispGPLabel(LispEngine L, Cons args)
        {
            string label = null;
            CompositeWidget containerwidget = GetWidgetArg<CompositeWidget>(L, ref args);
            L.GetStringArg(ref args, ref label);
            Label res = new Label(containerwidget, label);
            res.EvClicked += ActionCallback;
            InternalSetAttribs(L, res, ref args);
            return res;
        }
        static object LispGPLinkLabel(LispEngine L, Cons args)
        {
            string label = null;
            CompositeWidget containerwidget = GetWidgetArg<CompositeWidget>(L, ref args);
            L.GetStringArg(ref args, ref label);
            // The link starts with an empty URL; the URL attribute sets it.
            LinkLabel res=new LinkLabel(containerwidget, label, "");
            InternalSetAttribs(L, res, ref args);
            return res;
        }
        static object LispGPFrame(LispEngine L, Cons args)
        {
            string label = null;
            CompositeWidget containerwidget = GetWidgetArg<CompositeWidget>(L, ref args);
            L.GetStringArg(ref args, ref label);
            Frame res = new Frame(containerwidget, label, true);
            SetDefaultContainer(res, true);
            InternalSetAttribs(L, res, ref args);
            return res;
        }

        /// <summary>
        /// An edit reports to Lisp when focus leaves it, not on each keystroke, since
        /// ActionCallback is attached to EvLeave. Its text on entry becomes the old value.
        /// </summary>
        static object LispGPEdit(LispEngine L, Cons args)
        {
            CompositeWidget containerwidget = GetWidgetArg<CompositeWidget>(L, ref args);
            Edit res = new Edit(containerwidget);
            res.EvEnter += (GuppyEventArgs s) =>
            {
                SetOldValue(L, ((Edit)s.Sender).Text, res);
            };
            res.EvLeave += ActionCallback;
            // Works with GP:RESTORE-VALUE, which sets failed_validate after putting the old text
            // back. The next validation of an edit or memo is then blocked, and the flag is reset
            // at once so only that one validation is blocked.
            res.EvValidating += (GuppyEventArgs s) => {
                    s.Block = failed_validate;
                    failed_validate = false;
            };
            InternalSetAttribs(L, res, ref args);
            return res;
        }
        /// <summary>
        /// Mirrors GP:EDIT for multi-line text, using Memo.Value instead of Text for the old value
        /// and the VALUE attribute.
        /// </summary>
        static object LispGPMemo(LispEngine L, Cons args)
        {
            CompositeWidget containerwidget = GetWidgetArg<CompositeWidget>(L, ref args);
            Memo res = new Memo(containerwidget);
            res.EvEnter += (GuppyEventArgs s) =>
            {
                SetOldValue(L, ((Memo)s.Sender).Value, res);
            };
            res.EvLeave += ActionCallback;
            res.EvValidating += (GuppyEventArgs s) => {
                s.Block = failed_validate;
                failed_validate = false;
            };
            InternalSetAttribs(L, res, ref args);
            return res;
        }
        /// <summary>
        /// A row is a frame with an empty caption whose children are laid out horizontally;
        /// GP:COLUMN differs only in being vertical with children expanding in X.
        /// </summary>
        static object LispGPRow(LispEngine L, Cons args)
        {
            Frame res = new Frame(GetWidgetArg<CompositeWidget>(L, ref args), "", false);
            SetDefaultContainer(res, false);
            InternalSetAttribs(L, res, ref args);
            return res;
        }

        static object LispGPColumn(LispEngine L, Cons args)
        {
            Frame res = new Frame(GetWidgetArg<CompositeWidget>(L, ref args), "", false);
            SetDefaultContainer(res, true);
            InternalSetAttribs(L, res, ref args);
            return res;
        }
        /// <summary>
        /// Marks the dialog as modal so that closing it by any route other than GP:CLOSE or a
        /// Response button calls its callback in EventWindowClosed. The result of ShowModal is
        /// returned to Lisp.
        /// </summary>
        static object LispGPShowModal(LispEngine L, Cons args)
        {
            Window dlg = GetWidgetArg<Window>(L, ref args);
            Store(dlg, "ISMODAL", true);
            return dlg.ShowModal();
        }
        /// <summary>
        /// Sets the same ISMODAL flag as GP:SHOWMODAL. The window is shown only when its native
        /// object is a Windows Forms Form; it is then wrapped in InputNonModalDialog and activated.
        /// Nil is always returned.
        /// </summary>
        static object LispGPShow(LispEngine L, Cons args)
        {
            Window dlg = GetWidgetArg<Window>(L, ref args);
            Store(dlg, "ISMODAL", true);
            System.Windows.Forms.Form f = dlg.DriverWindow.NativeObject as System.Windows.Forms.Form;
            if (f != null)
            {
                dlg.Show();
                InputNonModalDialog diag = new InputNonModalDialog(f);
                diag.Activate();
            }
            return null;
        }
        //setup storage for private member data (but don't destroy existing info)
        static bool Store(GuppyGUI.Widget w, params object[] args)
        {
            // Writes name/value pairs into the widget's Tag dictionary, creating the dictionary
            // when the Tag does not already hold one. It returns true only when a new dictionary
            // was made. Arguments at even positions are names and the ones after them are values,
            // so Store(button, "LISP", L, "**LISP-CALLBACK**", f) writes two entries. Other keys
            // already present are kept.
            bool added = true;
            if (w.Tag is Dictionary<string, object>)
                added = false;
            else
            {
                w.Tag = new Dictionary<string, object>();
                added = true;
            }
            for (int i = 0; i < args.Length; i += 2)
            {
                string s = args[i] as string;
                (w.Tag as Dictionary<string, object>)[s] = args[i + 1];
            }
            return added;
        }

        /// <summary>
        /// Returns null both when the widget has no dictionary and when the name is absent, so a
        /// stored null cannot be told apart from a missing entry.
        /// </summary>
        static object Get(GuppyGUI.Widget w, string name)
        {
            object val;
            Dictionary<string, object> d = w.Tag as Dictionary<string, object>;
            if (d == null)
                return null;
            if (d.TryGetValue(name, out val))
                return val;
            return null;
        }
        /// <summary>
        /// A column turns on ChildrenExpandX, but a row only sets Vertical to false and leaves
        /// ChildrenExpandX as it was.
        /// </summary>
        static void SetDefaultContainer(CompositeWidget cw, bool column)
        {
            if (column)
            {
                cw.Vertical = true;
                cw.ChildrenExpandX = true;
            }
            else
                cw.Vertical = false;
        }
        /// <summary>
        /// Consumes keyword/value pairs from args until the list is empty. Names are upper-cased,
        /// so they match regardless of case. Each name is checked against the general widget names,
        /// then the composite names, then the names of the first widget type in the else-if chain
        /// that matches. These groups share no names, so a recognised name consumes exactly one
        /// value. A name that no switch handles consumes no value, so whatever follows it is read
        /// as the next name.
        /// </summary>
        static void InternalSetAttribs(LispEngine L, Widget w, ref Cons args)
        {
            if (w == null)
                return;
            while (args != null)
            {
                Symbol code = null;
                L.GetSymbolArg(ref args, ref code, false);
                string name = code.Name.ToUpper();
                switch (name)
                {
                    case "EXPANDX":
                        w.ExpandX=GetBoolArg(L,ref args);
                        break;
                    case "EXPANDY":
                        w.ExpandY= GetBoolArg(L, ref args);
                        break;
                    case "UNIFORMWIDTH":
                        w.UniformWidth = GetBoolArg(L, ref args);
                        break;
                    case "UNIFORMHEIGHT":
                        w.UniformHeight = GetBoolArg(L, ref args);
                        break;
                    case "ALIGN":
                        // The integer is cast directly to LayoutAlign, so it must be one of that
                        // enum's values.
                        w.Align = (LayoutAlign)GetIntArg(L, ref args);
                        break;
                    case "WIDTH":
                        // Only one dimension changes: WIDTH 200 on a 100 by 30 widget gives 200 by
                        // 30.
                        w.Size = new Size2i(GetIntArg(L, ref args), w.Size.Height);
                        break;
                    case "HEIGHT":
                        w.Size = new Size2i(w.Size.Width, GetIntArg(L, ref args));
                        break;
                    case "ENABLED":
                        w.Enabled = GetBoolArg(L, ref args);
                        break;
                    case "VISIBLE":
                        w.Visible = GetBoolArg(L, ref args);
                        break;
                    case "TIP":
                        w.Tip = GetStringArg(L, ref args);
                        break;
                    case "BGCOLOR":
                        // The colour integer is split as 0xRRGGBB by GetColorArg and applied only
                        // if the widget's native object is a Windows Forms control.
                        SetBGColor(w, GetColorArg(L, ref args));
                        break;
                    case "FGCOLOR":
                        SetFGColor(w, GetColorArg(L, ref args));
                        break;
                }
                if (w is CompositeWidget)
                {
                    CompositeWidget cw = w as CompositeWidget;
                    switch (name)
                    {
                        case "VERTICAL":
                            cw.Vertical = GetBoolArg(L, ref args);
                            break;
                        // %X and %Y set whether a container's children expand, while EXPANDX and
                        // EXPANDY above set it for the widget itself.
                        case "%X":
                            cw.ChildrenExpandX = GetBoolArg(L, ref args);
                            break;
                        case "%Y":
                            cw.ChildrenExpandY = GetBoolArg(L, ref args);
                            break;
                        case "WRAP":
                            cw.WrapCount = GetIntArg(L, ref args);
                            break;
                        case "%UNIFORMWIDTH":
                            cw.ChildrenUniformWidth = GetBoolArg(L, ref args);
                            break;
                        case "%UNIFORMHEIGHT":
                            cw.ChildrenUniformHeight = GetBoolArg(L, ref args);
                            break;
                        case "%ALIGN":
                            cw.ChildrenAlign = (LayoutAlign)GetIntArg(L, ref args);
                            break;
                        case "GAP":
                            cw.Gap = GetIntArg(L, ref args);
                            break;
                    }
                }
                if (w is Button)
                {
                    Button button = w as Button;
                    switch (name)
                    {
                        case "LABEL":
                            button.Caption = GetStringArg(L, ref args);
                            break;
                        case "BUTTON-CALLBACK":
                            // Both the engine and the function are stored, because the GUI event
                            // handlers receive only the widget and need the engine to make the
                            // call.
                            Store(button, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                            break;
                        case "RESPONSE":
                            // Any Lisp value can be a response. A button with a non-nil Response
                            // also marks its window as non-modal when clicked, in ActionCallback.
                            button.Response = GetArg(L, ref args);
                            break;
                        case "DEFAULT":
                            button.Default = GetBoolArg(L, ref args);
                            break;
                        case "IMAGE":
                            button.Image = GetImageArg(L, ref args);
                            break;
                         case "FLAT":
                            button.Flat = GetBoolArg(L, ref args);
                            break;
                    }
                }
                else if (w is Choice)
                {
                    Choice choice=w as Choice;
                    switch (name)
                    {
                        case "VALUE":
                            // Sets the selected index as given; SetItems is what adjusts the index
                            // after the items are replaced.
                            choice.SelectedIndex=GetIntArg(L, ref args);
                            break;
                        case "BUTTON-CALLBACK":
                            Store(choice, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                        break;
                        case "ITEMS":
                            SetItems(choice, GetListOfStringsArg(L, ref args));
                            break;
                    }
                }
                else if (w is Edit)
                {
                    Edit edit = w as Edit;
                    switch (name)
                    {
                        case "VALUE":
                            // The value is printed with PrincString, so a number such as 42
                            // becomes the text "42".
                            edit.Text = LispEngine.PrincString(GetArg(L, ref args));
                            break;
                        case "BUTTON-CALLBACK":
                            Store(edit, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                            break;
                        case "SIMULATETAB":
                            edit.EnterSimulateTab = GetBoolArg(L, ref args);
                            break;
                    }
                }
                else if (w is Memo)
                {
                    Memo memo = w as Memo;
                    switch (name)
                    {
                        case "VALUE":
                            memo.Value = LispEngine.PrincString(GetArg(L, ref args));
                            break;
                        case "BUTTON-CALLBACK":
                            Store(memo, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                            break;
                        case "VSCROLL":
                            memo.VScroll = GetBoolArg(L, ref args);
                            break;
                        case "HSCROLL":
                            memo.HScroll = GetBoolArg(L, ref args);
                            break;
                    }
                }
                else if (w is Fill)
                    ;
                else if (w is Frame)
                {
                    Frame frame = w as Frame;
                    switch (name)
                    {
                        case "LABEL":
                            frame.Caption = GetStringArg(L, ref args);
                            break;
                    }
                }
                else if (w is Label)
                {
                    Label label = w as Label;
                    switch (name)
                    {
                        case "LABEL":
                            label.Caption = GetStringArg(L, ref args);
                            break;
                        case "BUTTON-CALLBACK":
                            Store(label, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                           break;
                    }
                }
                else if (w is LinkLabel)
                {
                    LinkLabel ll = w as LinkLabel;
                    switch (name)
                    {
                        case "LABEL":
                            ll.Caption = GetStringArg(L, ref args);
                            break;
                        case "URL":
                            ll.URL = GetStringArg(L, ref args);
                            break;
                    }
                }
                else if (w is ListBox)
                {
                    ListBox listbox = w as ListBox;
                    switch (name)
                    {
                        case "VALUE":
                            listbox.SelectedIndex = GetIntArg(L, ref args);
                            break;
                        case "BUTTON-CALLBACK":
                            Store(listbox, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                            break;
                        case "MULTISELECT":
                            listbox.MultiSelect = GetBoolArg(L, ref args);
                            break;
                        case "ITEMS":
                            SetItems(listbox, GetListOfStringsArg(L, ref args));
                            break;
                    }
                }
                else if (w is Window)
                {
                    Window window = w as Window;
                    switch (name)
                    {
                        case "LABEL":
                            window.Caption = GetStringArg(L, ref args);
                            break;
                        case "BUTTON-CALLBACK":
                            Store(window, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                            break;
                        case "CHROME":
                            // Each of CHROME, MINIMIZE and MAXIMIZE can only add its flag; giving
                            // nil leaves the flags unchanged. For example, CHROME T followed by
                            // MAXIMIZE T on a new dialog leaves Close and Maximize set.
                            window.DecorationFlags |= GetBoolArg(L, ref args) ? DecorationFlags.Close : 0;
                            break;
                        case "MINIMIZE":
                            window.DecorationFlags |= GetBoolArg(L, ref args) ? DecorationFlags.Minimize : 0;
                            break;
                        case "MAXIMIZE":
                            window.DecorationFlags |= GetBoolArg(L, ref args) ? DecorationFlags.Maximize : 0;
                            break;
                        case "X":
                            // As with WIDTH and HEIGHT, X and Y each replace one coordinate of the
                            // window position and keep the other.
                            window.Position = new Point2i(GetIntArg(L,ref args), window.Position.Y);
                            break;
                        case "Y":
                            window.Position = new Point2i(window.Position.X, GetIntArg(L, ref args));
                            break;
                    }
                }
                else if (w is Toggle)
                {
                    Toggle toggle = w as Toggle;
                    switch (name)
                    {
                        case "LABEL":
                            toggle.Caption = GetStringArg(L, ref args);
                            break;
                        case "VALUE":
                            toggle.Checked=GetBoolArg(L, ref args);
                            break;
                        case "BUTTON-CALLBACK":
                            Store(toggle, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                            break;
                        case "IMAGE":
                            toggle.Image = GetImageArg(L, ref args);
                            break;
                    }
                }
                else if (w is RadioButton)
                {
                    RadioButton rad=w as RadioButton;
                    switch (name)
                    {
                        case "VALUE":
                            rad.Checked = GetBoolArg(L, ref args);
                            break;
                        case "LABEL":
                            rad.Caption = GetStringArg(L, ref args);
                            break;
                        case "BUTTON-CALLBACK":
                            Store(rad, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                            break;
                        case "BUTTON":
                            rad.Button = GetBoolArg(L, ref args);
                            break;
                    }
                }
                else if (w is Tabs)
                {
                    Tabs tabs = w as Tabs;
                    switch (name)
                    {
                        case "VALUE":
                            tabs.SelectedIndex = GetIntArg(L, ref args);
                            break;
                        case "BUTTON-CALLBACK":
                            Store(tabs, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                            break;
                    }
                }
                else if (w is Valuator)
                {
                    Valuator trackbar = w as Valuator;
                    switch (name)
                    {
                        case "VALUE":
                            // Valuator values are read as numbers, so fractional values are kept,
                            // unlike the integer VALUE of lists and tabs.
                            trackbar.Value = GetNumberArg(L, ref args);
                            break;
                        case "BUTTON-CALLBACK":
                            Store(trackbar, "LISP", L, "**LISP-CALLBACK**", GetFuncArg(L, ref args));
                            break;
                        case "MIN":
                            trackbar.Min = GetNumberArg(L, ref args);
                            break;
                        case "MAX":
                            trackbar.Max = GetNumberArg(L, ref args);
                            break;
                    }
                }
            }
        }
        static void SetItems(Choice choice, string[] v)
        {
            // Keeps the old selected index when it is still in range after the items are replaced,
            // and otherwise selects the first item. For example, index 3 with a new list of two
            // items selects 0, and index 1 with three items stays 1. With no new items the index
            // set is -1 when it was -1, and otherwise nothing is set.
            var selidx = choice.SelectedIndex;
            choice.Clear();
            foreach (var s in v)
                choice.Append(s);
            if (selidx < 0 && choice.Count > 0)
                choice.SelectedIndex = 0;
            else
            if(choice.Count>selidx)
                choice.SelectedIndex=selidx;
            else
            {
                if (choice.Count > 0)
                    choice.SelectedIndex = 0;
            }
        }
        static void SetItems(ListBox listbox, string[] v)
        {
            // Unlike the Choice version, no selection is restored after the items are replaced.
            listbox.Clear();
            foreach (var s in v)
                listbox.Append(s);
        }
        /// <summary>
        /// Returns the choice's items in order as a Lisp list, for the ITEMS query.
        /// </summary>
        static Cons GetItems(Choice choice)
        {
            List<object> items = new List<object>();
            for (int i = 0; i < choice.Count; i++)
            {
                items.Add(choice[i]);
            }
            return LispEngine.ArrayToList(items);
        }
        static void SetBGColor(Widget w, Color color)
        {
            // Widgets whose native object is not a Windows Forms control are left unchanged.
            Control c = w.NativeObject as Control;
            if (c == null)
                return;
            c.BackColor = color;
        }
        static void SetFGColor(Widget w, Color color)
        {
            Control c = w.NativeObject as Control;
            if (c == null)
                return;
            c.ForeColor = color;
        }
        /// <summary>
        /// Splits an integer as 0xRRGGBB into an opaque colour, the inverse of GP:RGBINT. For
        /// example, 3368601, which is 0x336699, gives red 51, green 102 and blue 153 with alpha
        /// 255. Bits above the lowest 24 are ignored.
        /// </summary>
        static Color GetColorArg(LispEngine L, ref Cons args)
        {
            int rgbcolor = GetIntArg(L, ref args);
            int r = (rgbcolor >> 16) & 0xff;
            int g = (rgbcolor >> 8) & 0xff;
            int b = rgbcolor & 0xff;
            return Color.FromArgb(0xff, r, g, b);
        }
        static void ActionCallback(GuppyEventArgs e)
        {
            //"radio button sends two change notifications on attribute change"
            try
            {
                // Only the radio button that became checked goes on, so the Lisp callback runs
                // once per selection change.
                if (e.Sender is RadioButton)
                {
                    if ((e.Sender as RadioButton).Checked == false)
                        return;
                }
                if (e.Sender is Button)
                {
                    var bt = e.Sender as Button;
                    // Clearing ISMODAL on the button's window stops EventWindowClosed from also
                    // calling the window callback when that window closes afterwards.
                    if (bt.Response != null)
                    {
                        Window parent = bt.Window;
                        if(parent!=null)
                            Store(parent, "ISMODAL", false);
                    }
                }

                Widget w = e.Sender as Widget;
                if (w != null)
                {
                    // The widget's own callback takes priority. Only when it has none is the
                    // window's callback used, still with the widget that raised the event as its
                    // single argument.
                    LispFunction f = Get(w, "**LISP-CALLBACK**") as LispFunction;
                    if (f != null)
                    {
                        LispEngine L = Get(w, "LISP") as LispEngine;
                        if (L != null)
                        {
                            Cons args = new Cons(w);
                            L.CallLispFunction(f, args);
                        }
                    }
                    else
                    {
                        //check parent window
                        Window win = w.Window;
                        if (win != null)
                        {
                            LispFunction pf = Get(win, "**LISP-CALLBACK**") as LispFunction;
                            if (pf != null)
                            {
                                LispEngine L = Get(win, "LISP") as LispEngine;
                                if (L != null)
                                {
                                    L.CallLispFunction(pf, new Cons(w));
                                }
                            }
                        }
                    }
                }
            }
            catch (LispException ex)
            {
                //Must not propagate exceptions back into Windows control!
                //Thus, catch exception, show as a Guppy modal message dialog
                GuppyGUI.Guppy.Message("IGuppy ActionCallback", ex.Message);
            }
        }
        /// <summary>
        /// Applies the remaining keyword/value pairs to an existing widget in the same way as at
        /// creation, and returns nil.
        /// </summary>
        static object LispGPSetQ(LispEngine L, Cons args)
        {
            Widget w = GetWidgetArg(L, ref args);
            InternalSetAttribs(L,w, ref args);
            return null;
        }
        /// <summary>
        /// Looks up a single attribute in the same order as InternalSetAttribs: general names, then
        /// composite names, then the names of the first matching widget type. Booleans come back as
        /// T or nil. Any name not found in these switches ends in the "No widget attribute" error.
        /// ENABLED is answered only for the types whose switch lists it.
        /// </summary>
        static object LispGPGetQ(LispEngine L, Cons args)
        {
            Widget w = GetWidgetArg(L, ref args);
            Symbol code = null;
            L.GetSymbolArg(ref args, ref code, false);
            string name = code.Name.ToUpper();
            //Widget
            switch (name)
            {
                case "EXPANDX":
                    return BoolQueryToLisp(w.ExpandX);
                case "EXPANDY":
                    return BoolQueryToLisp(w.ExpandY);
                case "UNIFORMWIDTH":
                    return BoolQueryToLisp(w.UniformWidth);
                case "UNIFORMHEIGHT":
                    return BoolQueryToLisp(w.UniformHeight);
                case "ALIGN":
                    // Align is read through Value, so it is converted to the same integer form
                    // that the ALIGN setter accepts.
                    return (int)(w.Align.Value);
                case "WIDTH":
                    return w.Size.Width;
                case "HEIGHT":
                    return w.Size.Height;
                case "VISIBLE":
                    return BoolQueryToLisp(w.Visible);
            }
            if (w is CompositeWidget)
            {
                CompositeWidget cw = w as CompositeWidget;
                switch (name)
                {
                    case "VERTICAL":
                        return BoolQueryToLisp(cw.Vertical);
                    case "WRAP":
                        return cw.WrapCount;
                    case "%UNIFORMWIDTH":
                        return BoolQueryToLisp(cw.ChildrenUniformWidth);
                    case "%UNIFORMHEIGHT":
                        return BoolQueryToLisp(cw.ChildrenUniformHeight);
                    case "%ALIGN":
                        return (int)(cw.ChildrenAlign);
                    case "GAP":
                        return cw.Gap;
                }
            }
            if (w is Edit)
            {
                Edit edit = w as Edit;
                switch (name)
                {
                    case "BUTTON-CALLBACK":
                        return Get(w,"**LISP-CALLBACK**");
                    case "VALUE":
                        return edit.Text;
                    case "ENABLED":
                        return (edit.Enabled ? TypeT.T : null);
                    case "SIMULATETAB":
                        return BoolQueryToLisp(edit.EnterSimulateTab);                     
                }
            }
            else if (w is Memo)
            {
                Memo memo = w as Memo;
                switch (name)
                {
                    case "VALUE":
                        return memo.Value;
                    case "ENABLED":
                        return (memo.Enabled ? TypeT.T : null);
                }
            }
            else if (w is RadioButton)
            {
                RadioButton rad = w as RadioButton;
                switch (name)
                {
                    case "BUTTON-CALLBACK":
                        return Get(w, "**LISP-CALLBACK**");
                    case "VALUE":
                        return rad.Checked==false ? null : TypeT.T;
                    case "LABEL":
                        return rad.Caption;
                   case "ENABLED":
                        return (rad.Enabled ? TypeT.T : null);
               }
            }
            else if (w is Toggle)
            {
                Toggle toggle = w as Toggle;
                switch (name)
                {
                    case "BUTTON-CALLBACK":
                        return Get(w, "**LISP-CALLBACK**");
                    case "LABEL":
                        return toggle.Caption;
                    case "VALUE":
                        return toggle.Checked==false ? null : TypeT.T;
                    case "ENABLED":
                        return (toggle.Enabled ? TypeT.T : null);
                }
            }
            else if (w is Choice)
            {
                Choice choice = w as Choice;
                switch (name)
                {
                    case "BUTTON-CALLBACK":
                        return Get(w,"**LISP-CALLBACK**");
                    case "VALUE":
                        return choice.SelectedIndex;
                    case "ENABLED":
                        return (choice.Enabled ? TypeT.T : null);
                    case "ITEMS":
                        return GetItems(choice);
                }
            }
            else if (w is Button)
            {
                Button bt = w as Button;
                switch (name)
                {
                    case "BUTTON-CALLBACK":
                        return Get(w, "**LISP-CALLBACK**");
                    case "LABEL":
                        return bt.Caption;
                    case "VALUE":
                        return bt.Pressed==false ? null : TypeT.T;
                    case "ENABLED":
                        return (bt.Enabled ? TypeT.T : null);
                    case "RESPONSE":
                        return bt.Response;
                    case "IMAGE":
                        // Images can be set but not read back. If the error call returns, the
                        // break leads on to the final "No widget attribute" error.
                        Errors.Error(L, "Image cannot be queried.");
                        break;
                    case "FLAT":
                        return bt.Flat;
                }
            }
            else if (w is Label)
            {
                Label label = w as Label;
                switch (name)
                {
                    case "BUTTON-CALLBACK":
                        return Get(w,"**LISP-CALLBACK**");
                    case "LABEL":
                        return label.Caption;
                }
            }
            else if (w is LinkLabel)
            {
                LinkLabel ll = w as LinkLabel;
                switch (name)
                {
                    case "URL":
                        return ll.URL;
                    case "LABEL":
                        return ll.Caption;
                }
            }
            else if (w is ListBox)
            {
                ListBox listbox = w as ListBox;
                switch (name)
                {
                    case "BUTTON-CALLBACK":
                        return Get(w,"**LISP-CALLBACK**");
                    case "VALUE":
                        // For a multi-select list this returns a list of indices rather than one
                        // index; see GetListboxValue.
                        return GetListboxValue(listbox);
                    case "ENABLED":
                        return (listbox.Enabled ? TypeT.T : null);
                    case "MULTISELECT":
                        return (listbox.MultiSelect ? TypeT.T : null); ;
                }
            }
            else if (w is Frame)
            {
                Frame frame = w as Frame;
                switch (name)
                {
                    case "LABEL":
                        return frame.Caption;
                }
            }
            else if (w is Window)
            {
                Window win = w as Window;
                switch (name)
                {
                    case "LABEL":
                        return win.Caption;
                    case "X":
                        return win.Position.X;
                    case "Y":
                        return win.Position.Y;
                }
            }
            else if (w is Tabs)
            {
                Tabs tabs=w as Tabs;
                switch (name)
                {
                    case "VALUE":
                        return tabs.SelectedIndex;
                    case "BUTTON-CALLBACK":
                        return Get(w, "**LISP-CALLBACK**");
                }
            }
            else if (w is Valuator)
            {
                Valuator trackbar = w as Valuator;
                switch (name)
                {
                    case "VALUE":
                        return trackbar.Value;
                    case "MIN":
                        return trackbar.Min;
                    case "MAX":
                        return trackbar.Max;
                    case "BUTTON-CALLBACK":
                        return Get(w,"**LISP-CALLBACK**");
                }
            }
            // Reached for any name that no branch returned, including names that have a setter but
            // no getter in this method.
            Errors.Error(L,"No widget attribute: "+name);
            return null;
        }
        static object GetListboxValue(ListBox listbox)
        {
            // In multi-select mode the result is a Lisp list of selected indices, such as (0 2)
            // when the first and third items are selected. Otherwise it is the single selected
            // index.
            if (listbox.MultiSelect)
            {
                List<int> indices = listbox.SelectedIndices;
                List<object> vals = new List<object>();
                foreach (var idx in indices)
                    vals.Add(idx);
                return LispEngine.ArrayToList(vals);      
            }
            else
            {
                return listbox.SelectedIndex;
            }
        }

        static object BoolQueryToLisp(bool? p)
        {
            // Maps a nullable bool to Lisp truth: only true gives T, while false and null both
            // give nil.
            if (p == null)
                return null;
            if (p.Value)
                return TypeT.T;
            else
                return null;
        }

        /// <summary>
        /// Clears ISMODAL before closing so that EventWindowClosed does not call the window
        /// callback for this close. The second argument is passed to Close as the response and also
        /// returned to Lisp. CheckArgSentinel rejects any further arguments.
        /// </summary>
        static object LispGPClose(LispEngine L, Cons args)
        {
            Window dlg = GetWidgetArg<Window>(L, ref args);
            Store(dlg, "ISMODAL", false);
            object o = GetArg(L, ref args);
            L.CheckArgSentinel(args);
            dlg.Close(o);
            return o;
        }
        static object LispGPFocus(LispEngine L, Cons args)
        {
            Widget widget = GetWidgetArg(L, ref args);
            if (widget == null)
                return null;
            Guppy.Focus = widget;
            // The optional second argument selects all text, and only for an Edit; for other
            // widgets it is read and ignored.
            if (args!=null && GetBoolArg(L, ref args) && widget is Edit)
                (widget as Edit).SelectAll();
            return widget;
        }

        static object LispGPOldValue(LispEngine L, Cons args)
        {
            // Returns the value recorded when an input widget was last entered, before any change
            // made since.
            return L[GP_OLDVALUE];
        }
        /// <summary>
        /// This flag is shared by all edits and memos. GP:RESTORE-VALUE sets it, and it is consumed
        /// by the next EvValidating handler or cleared when a list box is entered.
        /// </summary>
        static bool failed_validate = false;
        static void SetOldValue(LispEngine L, object what, Widget forwhich)
        {
            // Each entry overwrites both variables, so only the most recently entered widget and
            // its value are tracked.
            L[GP_OLDVALUE] = what;
            L[GP_WIDGET] = forwhich;
        }
        /// <summary>
        /// Reads back the pair written by SetOldValue, for GP:RESTORE-VALUE. The widget is null if
        /// none has been recorded or the stored value is not a widget.
        /// </summary>
        static void GetOldValue(LispEngine L, out object val, out Widget widget)
        {
            val = L[GP_OLDVALUE];
            widget = L[GP_WIDGET] as Widget;
        }

        /// <summary>
        /// Appends each remaining argument, printed as text, to a Choice or ListBox; other widget
        /// types consume the arguments without change. It returns the last value appended, or nil
        /// when there were none.
        /// </summary>
        static object LispGPAppend(LispEngine L, Cons args)
        {
            object val = null;
            Widget widget = GetWidgetArg(L, ref args);
            while (args != null)
            {
                L.GetArg(ref args, ref val, true);
                string s = LispEngine.PrincString(val);
                if (widget is Choice)
                    (widget as Choice).Append(s);
                else if (widget is ListBox)
                    (widget as ListBox).Append(s);
            }
            return val;
        }
        /// <summary>
        /// Removes the item at the given index from a Choice or ListBox and returns nil for every
        /// widget type. Any other widget is left unchanged.
        /// </summary>
        static object LispGPRemove(LispEngine L, Cons args)
        {
            Widget widget = GetWidgetArg(L, ref args);
            int index = GetIntArg(L, ref args);
            L.CheckArgSentinel(args);
            if (widget is Choice)
            {
                (widget as Choice).RemoveIndex(index);
                return null;
            }
            if (widget is ListBox)
                (widget as ListBox).RemoveIndex(index);
            return null;
        }
        /// <summary>
        /// Passes the single string to CoreLisp.ImageFromFileOrBase64 and wraps the result as a
        /// Guppy image, ready for the IMAGE attribute of buttons and toggles.
        /// </summary>
        static object LispGPImage(LispEngine L, Cons args)
        {
            string s = GetStringArg(L, ref args);
            L.CheckArgSentinel(args);
            return Image.FromImage(CoreLisp.ImageFromFileOrBase64(s));
        }
        static object LispGPRestore(LispEngine L, Cons args)
        {
            object val = null;
            Widget widget = null;
            GetOldValue(L, out val, out widget);
            if (widget != null)
            {
                // Builds the argument list (VALUE old-value) and sends it through
                // InternalSetAttribs, so the same per-type conversions as GP:SET? apply. For
                // example, an edit gets its entry text back and a list box its entry index.
                Cons newargs = new Cons(new Symbol("VALUE"), new Cons(val, null));
                InternalSetAttribs(L, widget, ref newargs);
                if (widget is Edit)
                {
                    (widget as Edit).SelectAll();
                    // For an edit, the restored text is selected and failed_validate is set so the
                    // next validation is blocked. Other widgets are given focus instead.
                    failed_validate = true;
                }
                else
                    Guppy.Focus = widget;
                return null;
            }
            return null;
        }
        static object LispGPYesNo(LispEngine L, Cons args)
        {
            string caption = null;
            object defaultval = null;
            L.GetStringArg(ref args, ref caption);
            // The optional second argument chooses the default button: non-nil makes Yes the
            // default, and nil or absent makes No the default.
            if (args != null)
                L.GetArg(ref args, ref defaultval, true);
            L.CheckArgSentinel(args);
            MessageBoxDefaultButton md = MessageBoxDefaultButton.Button2; //No default
            if (defaultval != null)
                md = MessageBoxDefaultButton.Button1;   //Yes default
            // The box uses the application's product name as its title. The result is T for Yes
            // and nil for No.
            DialogResult dr=MessageBox.Show(caption, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question,md);
            if(dr==DialogResult.Yes)
                 return L.T;
            return null;
        }
        static object LispGPRGBInt(LispEngine L, Cons args)
        {
            int red = GetIntArg(L, ref args);
            int green = GetIntArg(L, ref args);
            int blue = GetIntArg(L, ref args);
            L.CheckArgSentinel(args);
            // Packs three components into one 0xRRGGBB integer, the inverse of GetColorArg. For
            // example, 51, 102 and 153 give 3368601. Components are not clamped, so each should be
            // in 0 to 255 to round-trip.
            return (red << 16) | (green << 8) | blue;
        }


        // The engine variables that hold the value a widget had when it was entered, and the widget.
        const string GP_OLDVALUE = "*GP-OLDVALUE*";
        const string GP_WIDGET = "*GP-WIDGET*";
    }
}
