/*
 * Shows a custom message box through a set of static ShowMessage overloads. Each overload fills in
 * the arguments it lacks with fixed defaults: no owner, an empty caption, an OK button, no icon,
 * and the first button as default. It then hands all six values to MessageBoxForm.ShowMessageBox
 * and returns that DialogResult unchanged. The nested MessageBoxForm is the dialog itself: it can
 * only be built from inside the class, and it picks its button-label language from the current UI
 * culture when it is constructed. Its label tables are static arrays that are looked up once.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

public sealed partial class MessageBoxHelper
{
    /// <summary>
    /// These are public, static and writable, so any caller can change them, and the change is
    /// shared across the whole process rather than held per box.
    /// </summary>
    public static double DefaultOpacity = 0.7;
    public static double HoverOpacity = 0.9;
    public static Font MessageFont = SystemFonts.MessageBoxFont;

    /// <summary>
    /// This is the shortest form: only the text is given, so the owner is null and the caption is
    /// an empty string. Every other default matches the fuller overloads below.
    /// </summary>
    public static DialogResult ShowMessage(string text)
    {
        return MessageBoxForm.ShowMessageBox(null, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
    }

    /// <summary>
    /// Each owner-taking overload passes the window straight through, while its twin without an
    /// owner passes null.
    /// </summary>
    public static DialogResult ShowMessage(IWin32Window owner, string text)
    {
        return MessageBoxForm.ShowMessageBox(owner, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
    }

    public static DialogResult ShowMessage(string text, string caption)
    {
        return MessageBoxForm.ShowMessageBox(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
    }

    public static DialogResult ShowMessage(IWin32Window owner, string text, string caption)
    {
        return MessageBoxForm.ShowMessageBox(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
    }

    public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons)
    {
        return MessageBoxForm.ShowMessageBox(null, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
    }

    public static DialogResult ShowMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
    {
        return MessageBoxForm.ShowMessageBox(owner, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
    }

    /// <summary>
    /// From here on the icon comes from the caller; the shorter overloads always pass
    /// MessageBoxIcon.None.
    /// </summary>
    public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        return MessageBoxForm.ShowMessageBox(null, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
    }

    public static DialogResult ShowMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        return MessageBoxForm.ShowMessageBox(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
    }

    /// <summary>
    /// Only the two most complete overloads let the caller choose the default button; all the
    /// others fix it to Button1.
    /// </summary>
    public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
        return MessageBoxForm.ShowMessageBox(null, text, caption, buttons, icon, defaultButton);
    }

    public static DialogResult ShowMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
        return MessageBoxForm.ShowMessageBox(owner, text, caption, buttons, icon, defaultButton);
    }

    sealed partial class MessageBoxForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds designer-created components and may stay null, which is why Dispose checks it
        /// before use.
        /// </summary>
        System.ComponentModel.IContainer components;
        public System.Windows.Forms.Button PrimaryButton;
        public System.Windows.Forms.RichTextBox MessageText;
        public System.Windows.Forms.Panel ButtonPanel;
        public System.Windows.Forms.PictureBox IconBox;
        public System.Windows.Forms.Button SecondaryButton;
        public System.Windows.Forms.Button TertiaryButton;
        private System.Windows.Forms.MessageBoxDefaultButton defaultButton;
        int buttonCount;
        private Language language;

        /// <summary>
        /// The constructor is private, so instances come only from code inside MessageBoxForm.
        /// InitializeComponent runs first so the controls exist before key handling is hooked up.
        /// </summary>
        private MessageBoxForm()
        {
            InitializeComponent();
            // The two-letter name drops any region, so a regional German culture such as de-AT
            // still maps to German. Any culture not listed, including the invariant one, falls
            // back to English.
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "de":
                    language = Language.German;
                    break;
                case "es":
                    language = Language.Spanish;
                    break;
                case "it":
                    language = Language.Italian;
                    break;
                default:
                    language = Language.English;
                    break;
            }
            // KeyPreview lets the form's KeyUp handler see key releases even while a button or the
            // text box has focus.
            this.KeyPreview = true;
            this.KeyUp += MessageBoxForm_KeyUp;
        }


        /// <summary>
        /// Designer components are disposed only on an explicit dispose. The finalizer path
        /// (disposing false) skips them and goes straight to the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Seven results numbered 0 to 6; each ButtonLabels array below also has exactly seven
        /// entries.
        /// </summary>
        public enum ButtonResult
        {
            OK = 0,
            CANCEL = 1,
            YES = 2,
            NO = 3,
            ABORT = 4,
            RETRY = 5,
            IGNORE = 6
        }

        /// <summary>
        /// Chosen once in the constructor, with English as the fallback for any culture that is not
        /// matched.
        /// </summary>
        public enum Language
        {
            English,
            German,
            Spanish,
            Italian
        }

        /// <summary>
        /// Resolved through StringLookup once, when MessageBoxForm's static fields are initialized,
        /// and not again each time a box is shown.
        /// </summary>
        public static readonly string TitleText = StringLookup.LookupString(-1523882368),
            CaptionText = StringLookup.LookupString(-1523882331);
        /// <summary>
        /// One label table per Language value. All four tables have the same length of seven, one
        /// entry per ButtonResult value.
        /// </summary>
        public static readonly string[] ButtonLabelsEnglish = {
            StringLookup.LookupString(-1523883681),
            StringLookup.LookupString(-1523883690),
            StringLookup.LookupString(-1523883707),
            StringLookup.LookupString(-1523883650),
            StringLookup.LookupString(-1523883672),
            StringLookup.LookupString(-1523883673),
            StringLookup.LookupString(-1523883758)
    };
        public static readonly string[] ButtonLabelsGerman = {
            StringLookup.LookupString(-1523883681),
            StringLookup.LookupString(-1523883776),
            StringLookup.LookupString(-1523883728),
            StringLookup.LookupString(-1523883734),
            StringLookup.LookupString(-1523883738),
            StringLookup.LookupString(-1523883575),
            StringLookup.LookupString(-1523883526)
    };
        public static readonly string[] ButtonLabelsSpanish = {
            StringLookup.LookupString(-1523883540),
            StringLookup.LookupString(-1523883622),
            StringLookup.LookupString(-1523883637),
            StringLookup.LookupString(-1523883650),
            StringLookup.LookupString(-1523883643),
            StringLookup.LookupString(-1523883598),
            StringLookup.LookupString(-1523883612)
    };
        public static readonly string[] ButtonLabelsItalian = {
            StringLookup.LookupString(-1523883681),
            StringLookup.LookupString(-1523883947),
            StringLookup.LookupString(-1523883965),
            StringLookup.LookupString(-1523883650),
            StringLookup.LookupString(-1523883907),
            StringLookup.LookupString(-1523883921),
            StringLookup.LookupString(-1523884004)
    };
    }
}
