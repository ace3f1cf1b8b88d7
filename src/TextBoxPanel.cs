/*
 * A borderless Panel holding one borderless TextBox in theme colors. Its height is fixed by
 * measuring a looked-up string in the text box's font, plus the theme's outer padding. OnLayout
 * places the TextBox inside that padding, and SetBoundsCore and GetPreferredSize force the same
 * height for any requested bounds, so callers effectively set only position and width. Text, font,
 * read-only state and TextChanged are forwarded to the inner box, and clicks on the panel focus
 * the box with the caret at the end.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public sealed class TextBoxPanel : Panel
{
    private TextBox textBoxTextInput;
    private EventHandler textBoxTextInputTextChangedHandler;

    public TextBoxPanel()
    {
        this.AutoSize = false;
        this.BorderStyle = BorderStyle.None;
        this.textBoxTextInput = new TextBox
        {
            BorderStyle = BorderStyle.None,
            AutoCompleteMode = AutoCompleteMode.Suggest,
            AutoCompleteSource = AutoCompleteSource.RecentlyUsedList,
            Dock = DockStyle.Fill,
            ForeColor = ThemeColors.BlackTertiary,
            Text = this.Text,
            WordWrap = false,
            BackColor = ThemeColors.Gray230,
            AcceptsReturn = false
        };

        this.BackColor = ThemeColors.Gray230;
        this.Controls.Add(textBoxTextInput);
        this.MouseClick += TextBoxForInput_MouseClick;
        this.SetStyle(ControlStyles.ResizeRedraw, true);
    }

    /// <summary>
    /// These getters return fixed theme colors whatever is assigned through the setters, including
    /// the assignment in the constructor.
    /// </summary>
    public override Color BackColor => ThemeColors.Gray230;
    public override Color ForeColor => ThemeColors.BlackTertiary;

    private Padding TextBoxPadding()
    {
        return ThemeColors.OuterPadding;
    }

    protected override void OnLayout(LayoutEventArgs levent)
    {
        base.OnLayout(levent);
        if (this.textBoxTextInput != null)
        {
            // Manually layout our Panel to hold TextBox properly.
            // Set options into the inner textbox and keep position (for padding).
            this.textBoxTextInput.Bounds = new Rectangle(this.TextBoxPadding().Left, this.TextBoxPadding().Top, this.Width - this.TextBoxPadding().Horizontal, this.GetPreferredTextBoxHeight());
            // Then we resize our Panel to the Height of the TextBox, plus padding; 
            // because we need the padding shown behind.
            this.Height = this.textBoxTextInput.Height + this.TextBoxPadding().Vertical;
        }
    }
    
    /// <summary>
    /// The height argument is discarded and replaced with the preferred height, while x, y and
    /// width pass through. For example, a measured text height of 17 with a vertical padding of 6
    /// gives 23 for any requested height.
    /// </summary>
    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
        int optionalHeight = this.GetPreferredSize(new Size(width, height)).Height;
        base.SetBoundsCore(x, y, width, optionalHeight, specified & ~BoundsSpecified.Height);
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
        int textHeight = this.GetPreferredTextBoxHeight();
        Size calculatedSize = new Size(proposedSize.Width, textHeight + this.TextBoxPadding().Vertical);
        return calculatedSize;
    }

    private int GetPreferredTextBoxHeight()
    {
        // The height is measured from a fixed looked-up string rather than the current text, so it
        // does not change as the user types.
        string text = StringLookup.LookupString(-1523882360);
        Font font = this.GetFont();
        Size textSize = TextRenderer.MeasureText(text, font);
        return textSize.Height;
    }

    /// <summary>
    /// Only clicks on the panel's own surface, mainly the padding around the box, reach this
    /// handler. It puts the caret after the last character with nothing selected.
    /// </summary>
    private void TextBoxForInput_MouseClick(object sender, MouseEventArgs e)
    {
        if (this.textBoxTextInput != null)
        {
            this.textBoxTextInput.Focus();
            this.textBoxTextInput.SelectionStart = this.textBoxTextInput.Text.Length;
            this.textBoxTextInput.SelectionLength = 0;
        }
    }

    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Appearance")]
    [System.ComponentModel.Description("The actual text value entered by the user.")]
    public override string Text
    {
        // Returns an empty string while the inner box does not exist yet, as during construction.
        get { return this.textBoxTextInput?.Text ?? string.Empty; }
        set { if (this.textBoxTextInput != null) this.textBoxTextInput.Text = value; }
    }

    public Font GetFont()
    {
        return this.textBoxTextInput?.Font;
    }

    public void SetFont(Font font)
    {
        if (this.textBoxTextInput != null) this.textBoxTextInput.Font = font;
    }

    public bool IsReadOnly()
    {
        return this.textBoxTextInput.ReadOnly;
    }

    /// <summary>
    /// Making it read-only also takes the box out of the tab order, clears the active form's
    /// focused control and dims the text; making it editable again puts both back.
    /// </summary>
    public void SetReadOnly(bool value)
    {
        this.textBoxTextInput.ReadOnly = value;
        if (this.textBoxTextInput.ReadOnly)
        {
            this.textBoxTextInput.TabStop = false;
            // Remove focus.
            if (Form.ActiveForm != null) Form.ActiveForm.ActiveControl = null;
            // Dim the foreground color as the text is no longer editable.
            this.textBoxTextInput.ForeColor = ThemeColors.Gray80;
        }
        else
        {
            this.textBoxTextInput.TabStop = true;
            this.textBoxTextInput.ForeColor = ThemeColors.BlackTertiary;
        }
    }

    /// <summary>
    /// Only the most recently added handler is remembered for Dispose. Adding two keeps both
    /// subscribed, but only the last is detached when the panel is disposed.
    /// </summary>
    public void AddTextChangedHandler(EventHandler handler)
    {
        this.textBoxTextInputTextChangedHandler = handler;
        this.textBoxTextInput.TextChanged += handler;
    }

    public void RemoveTextChangedHandler(EventHandler handler)
    {
        // The remembered handler is cleared even when the handler passed in is a different one.
        this.textBoxTextInput.TextChanged -= handler;
        this.textBoxTextInputTextChangedHandler = null;
    }

    public void FocusInput()
    {
        this.textBoxTextInput.Focus();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The remembered TextChanged handler is detached before the inner box is disposed, and
            // base disposal runs last in every case.
            this.MouseClick -= TextBoxForInput_MouseClick;
            if (this.textBoxTextInput != null)
            {
                if (this.textBoxTextInputTextChangedHandler != null)
                {
                    this.textBoxTextInput.TextChanged -= this.textBoxTextInputTextChangedHandler;
                    this.textBoxTextInputTextChangedHandler = null;
                }
                this.textBoxTextInput.Dispose();
            }
        }
        base.Dispose(disposing);
    }
}
