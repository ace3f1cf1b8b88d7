/*
 * Hosts a borderless TextBox inside a Panel and paints its own up and down arrows to the right,
 * keeping a decimal value clamped between a minimum and a maximum. Typing, Enter and leaving the
 * box all go through EnforceBounds, which parses the text, clamps it and passes it to SetValue.
 * Pressing an arrow steps once through ApplyIncrement, and a timer keeps stepping while the button
 * stays held. SetValue stores the value, rewrites the text through ForcelUpdate unless _Typing is
 * set, and invokes the change handlers. OnLayout computes _ButtonsRect, and both mouse handling
 * and painting split it at its vertical midpoint into an up half and a down half.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;


public sealed class DecimalSpinner : Panel
{
    private TextBox _TextBox;
    /// <summary>
    /// Set only in OnLayout; until the first layout it is empty, so Contains is false and clicks or
    /// moves hit no button.
    /// </summary>
    private Rectangle _ButtonsRect;
    private bool _UpPressed;
    private bool _DownPressed;
    private bool _UpHover;
    private bool _DownHover;
    private Timer _HoldTimer;
    /// <summary>
    /// True from a mouse down on the arrows until mouse up or focus loss; HoldTimer_Tick steps only
    /// while it is set.
    /// </summary>
    private bool _Holding;
    /// <summary>
    /// Set only for the length of TextChanged, so ForcelUpdate leaves the text the user is typing
    /// alone.
    /// </summary>
    private bool _Typing;

    decimal _Value;
    int _DecimalPlaces;
    EventHandler _ValueChanged;

    decimal m_Minimum = 0;
    decimal m_Maximum = 100;
    decimal m_Increment = 1;


    public DecimalSpinner()
    {
        // User painting with double buffering lets OnPaint draw the arrows itself without flicker.
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        BorderStyle = BorderStyle.None;

        _TextBox = new TextBox
        {
            BorderStyle = BorderStyle.None,
            ForeColor = ThemeColors.BlackTertiary,
            BackColor = ThemeColors.Gray230,
            TextAlign = HorizontalAlignment.Left,
            TabStop = false
        };

        _TextBox.TextChanged += TextBox_TextChanged;
        _TextBox.KeyDown += TextBox_KeyDown;
        _TextBox.Leave += TextBox_Leave;
        Controls.Add(_TextBox);

        MouseClick += Panel_MouseClick;
        MouseDown += GlobalMouseDown;
        MouseUp += GlobalMouseUp;
        MouseMove += GlobalMouseMove;
        MouseLeave += GlobalMouseLeave;
        Leave += ForceMouseUp;

        // Repeat interval in milliseconds while an arrow is held.
        _HoldTimer = new Timer { Interval = 250 };
        _HoldTimer.Tick += HoldTimer_Tick;

        // _Value already starts at 0, so this takes SetValue's else branch, which writes "0" into
        // the box because there are 0 decimal places.
        SetValue(0);
    }
  
    /// <summary>
    /// Only the getter is overridden, so whatever BackColor is assigned, this theme colour is
    /// reported and used by g.Clear in OnPaint.
    /// </summary>
    public override Color BackColor => ThemeColors.Gray230;
    public override Color ForeColor => ThemeColors.BlackTertiary;

    #region Layout

    Padding ButtonsPadding() => ThemeColors.InnerPadding;

    void TextBox_TextChanged(object sender, EventArgs e)
    {
        // Each edit is parsed and taken as the clamped value at once, but the text is left as typed;
        // Enter or leaving the box rewrites it in fixed-decimal format.
        _Typing = true;
        EnforceBounds();
        _Typing = false;
    }

    void TextBox_Leave(object sender, EventArgs e)
    {
        EnforceBounds();
    }

    void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
        // _Typing is false here, so the SetValue inside EnforceBounds rewrites the text in F
        // format, for example "5" becomes "5.0000" with 4 places.
        if (e.KeyCode == Keys.Return)
            EnforceBounds();
    }

    void Panel_MouseClick(object sender, MouseEventArgs e)
    {
        // Any click on the panel, the arrows included, moves focus into the text box.
        _TextBox.Focus();
    }

    private void GlobalMouseDown(object sender, MouseEventArgs e)
    {
        if (_ButtonsRect.Contains(e.Location))
        {
            // For example, with Top 2 and Height 18, midY is 11: y 10 is the up half and y 11 is
            // the down half.
            int midY = _ButtonsRect.Top + _ButtonsRect.Height / 2;
            if (e.Y < midY)
                _UpPressed = true;
            else
                _DownPressed = true;

            _Holding = true;
            // One step at once on press; the timer adds the repeats.
            ApplyIncrement();
            _HoldTimer.Start();
            Invalidate();
        }
    }

    private void GlobalMouseUp(object sender, MouseEventArgs e)
    {
        _UpPressed = _DownPressed = _Holding = false;
        _HoldTimer.Stop();
        Invalidate();
    }

    private void GlobalMouseMove(object sender, MouseEventArgs e)
    {
        // Hover is tracked only while not holding. During a hold, leaving the arrows clears the
        // pressed flags and stops the timer, but _Holding stays true, so moving back in does not
        // resume stepping until a new mouse down.
        if (!_Holding)
        {
            int midY = _ButtonsRect.Top + _ButtonsRect.Height / 2;
            bool wasUp = _UpHover;
            bool wasDown = _DownHover;

            if (_ButtonsRect.Contains(e.Location))
            {
                _UpHover = e.Y < midY;
                _DownHover = !_UpHover;
            }
            else
                _UpHover = _DownHover = false;

            // Repaints only when a hover flag changes, not on every move.
            if (wasUp != _UpHover || wasDown != _DownHover)
                Invalidate();
        }
        else
        {
            if (!_ButtonsRect.Contains(e.Location))
            {
                _UpPressed = _DownPressed = false;
                _HoldTimer.Stop();
                Invalidate();
            }
        }
    }

    private void GlobalMouseLeave(object sender, EventArgs e)
    {
        if (_UpHover || _DownHover)
        {
            _UpHover = _DownHover = false;
            Invalidate();
        }
    }

    private void ForceMouseUp(object sender, EventArgs e)
    {
        // Focus leaving ends a hold as a mouse up would, in case that mouse up is never seen; any
        // ticks that are still queued do nothing because HoldTimer_Tick checks _Holding.
        _UpPressed = _DownPressed = _Holding = false;
        _HoldTimer.Stop();
    }

    private void HoldTimer_Tick(object sender, EventArgs e)
    {
        if (!_Holding) return;
        ApplyIncrement();
    }

    void ApplyIncrement()
    {
        // The step is clamped here, and SetValue clamps again: value 99.5 with step 1 and max 100
        // gives min(100.5, 100) = 100.
        if (_UpPressed) SetValue(Math.Min(GetCurrentValue() + GetStep(), GetMaximum()));
        else if (_DownPressed) SetValue(Math.Max(GetCurrentValue() - GetStep(), GetMinimum()));
        // SetValue has just rewritten the text, so the caret is put back at its end.
        _TextBox.SelectionStart = _TextBox.Text.Length;
        _TextBox.SelectionLength = 0;
    }

    private void EnforceBounds()
    {
        // Empty text, a lone "." or a lone "-" is left alone, so the user can clear the box or
        // start typing a fraction or a negative number.
        if (string.IsNullOrWhiteSpace(_TextBox.Text) || _TextBox.Text == "." || _TextBox.Text == "-")
            return;

        // The parse uses the current culture. Out-of-range text is clamped but, while typing,
        // stays on screen as typed: "150" with max 100 stores 100 and still shows "150".
        if (decimal.TryParse(_TextBox.Text, out decimal d))
        {
            d = Math.Max(GetMinimum(), Math.Min(GetMaximum(), d));
            SetValue(d);
        }
        else
        {
            // fallback to last known
            _TextBox.Text = GetCurrentValue().ToString($"F{GetDecimalPlaces()}");
            _TextBox.SelectionStart = _TextBox.Text.Length;
        }
    }

    protected override void OnLayout(LayoutEventArgs levent)
    {
        base.OnLayout(levent);

        var p = ButtonsPadding();
        int left = p.Left, top = p.Top;
        int right = p.Right, bottom = p.Bottom;

        int buttonWidth = 16;
        // For example, Width 72 with padding 2 on each side gives innerWidth 68, textWidth 52 and
        // a button rect starting at x 54.
        int innerWidth = Width - left - right;
        int innerHeight = Height - top - bottom;
        // Max(0) keeps the width from going negative when the control is narrower than the padding
        // plus the 16-pixel arrow column.
        int textWidth = Math.Max(0, innerWidth - buttonWidth);
        int textHeight = _TextBox.PreferredHeight;
        int textY = top + (innerHeight - textHeight) / 2 + 1;

        _TextBox.Location = new Point(left, textY);
        _TextBox.Size = new Size(textWidth, textHeight);

        // The rect is 4 pixels wider than buttonWidth, so it reaches into the right padding.
        _ButtonsRect = new Rectangle(left + textWidth, top, buttonWidth + 4, innerHeight);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        var g = e.Graphics;
        g.Clear(BackColor);
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

        // Precedence is disabled, then pressed, then hover, then normal; the same order is used
        // for downColor.
        Color upColor = !Enabled ? ThemeColors.Gray180
                                 : _UpPressed ? ThemeColors.Gray70
                                 : _UpHover ? ThemeColors.Gray110
                                 : ThemeColors.Gray150;

        Color downColor = !Enabled ? ThemeColors.Gray180
                                 : _DownPressed ? ThemeColors.Gray70
                                 : _DownHover ? ThemeColors.Gray110
                                 : ThemeColors.Gray150;

        var upRect = new Rectangle(_ButtonsRect.Left, _ButtonsRect.Top, _ButtonsRect.Width, _ButtonsRect.Height / 2);
        // Both halves are Height/2 tall, so with an odd height such as 19 the bottom row is drawn
        // in neither half.
        var downRect = new Rectangle(_ButtonsRect.Left, _ButtonsRect.Top + _ButtonsRect.Height / 2, _ButtonsRect.Width, _ButtonsRect.Height / 2);

        DrawCaret(g, upRect, upColor, SpinDirection.Up, _UpPressed, _UpHover);
        DrawCaret(g, downRect, downColor, SpinDirection.Down, _DownPressed, _DownHover);
    }

    enum SpinDirection { Up, Down }

    /// <summary>
    /// Draws a chevron as two lines meeting at a vertex, 8 pixels wide and 4 pixels tall, centred
    /// in r; for Up the vertex is above the ends.
    /// </summary>
    void DrawCaret(Graphics g, Rectangle r, Color color, SpinDirection dir, bool pressed, bool hovered)
    {
        using (var pen = new Pen(color, 1.6f))
        {
            pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            int centerX = r.Left + r.Width / 2;
            int centerY = r.Top + r.Height / 2;
            int aw = 4;  // horizontal half-width
            int ah = 2;  // vertical half-height

            Point vertex, left, right;
            if (dir == SpinDirection.Up)
            {
                left = new Point(centerX - aw, centerY + ah);
                vertex = new Point(centerX, centerY - ah);
                right = new Point(centerX + aw, centerY + ah);
            }
            else // Down
            {
                left = new Point(centerX - aw, centerY - ah);
                vertex = new Point(centerX, centerY + ah);
                right = new Point(centerX + aw, centerY - ah);
            }

            g.DrawLine(pen, left, vertex);
            g.DrawLine(pen, right, vertex);
        }
    }

    /// <summary>
    /// Formats with F and the decimal-places count; for example 12.5 with 4 places becomes
    /// "12.5000".
    /// </summary>
    void ForcelUpdate()
    {
        if (_Typing) return;
        _TextBox.Text = GetCurrentValue().ToString($"F{(GetDecimalPlaces())}");
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
        int h;
        using (var g = CreateGraphics())
            h = (int)Math.Ceiling(g.MeasureString("8", Font).Height);
        // Height is one measured line of "8" in the current font plus the vertical padding; width
        // is at least 80.
        return new Size(Math.Max(80, proposedSize.Width), h + ButtonsPadding().Vertical);
    }
    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
        // Any requested height is replaced by the preferred height, and the Height flag is
        // cleared, so the designer's 22 is not kept.
        int preferred = GetPreferredSize(new Size(width, height)).Height;
        base.SetBoundsCore(x, y, width, preferred, specified & ~BoundsSpecified.Height);
    }

    #endregion

    #region Properties

    public decimal GetMinimum() => m_Minimum;
    /// <summary>
    /// Pulls _Value up to the new minimum directly, so SetValue's change handlers are not invoked.
    /// </summary>
    public void SetMinimum(decimal value)
    {
        m_Minimum = value;
        _Value = Math.Max(_Value, m_Minimum);
        ForcelUpdate();
    }

    public decimal GetMaximum() => m_Maximum;
    /// <summary>
    /// Pulls _Value down to the new maximum directly, likewise without invoking the change
    /// handlers.
    /// </summary>
    public void SetMaximum(decimal value)
    {
        m_Maximum = value;
        _Value = Math.Min(_Value, m_Maximum);
        ForcelUpdate();
    }

    public decimal GetCurrentValue() => _Value;
    public void SetValue(decimal value)
    {
        // If the minimum exceeds the maximum, the minimum wins: min 10 and max 5 always yield 10.
        var clamped = Math.Max(GetMinimum(), Math.Min(GetMaximum(), value));
        if (_Value != clamped)
        {
            _Value = clamped;
            ForcelUpdate();
            _ValueChanged?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            // The text is rewritten even when the value is unchanged, which reformats typed text
            // on Enter or Leave.
            ForcelUpdate();
        }
    }

    public int GetDecimalPlaces() => _DecimalPlaces;
    public void SetDecimalPlaces(int value)
    {
        // Changes only the formatting; the stored value is not rounded.
        _DecimalPlaces = value;
        ForcelUpdate();
    }

    public decimal GetStep() => m_Increment;
    public void SetStep(decimal inc) => m_Increment = inc;

    public bool GetReadOnly() => _TextBox.ReadOnly;
    public void SetReadOnly(bool readOnly) => _TextBox.ReadOnly = readOnly;

    public override Font Font
    {
        get => base.Font;
        set
        {
            // The text box gets the same font, and relayout re-centres it at its new preferred
            // height.
            base.Font = value;
            _TextBox.Font = value;
            PerformLayout();
        }
    }

    #endregion

    #region Events

    public void AddValueChangedHandler(EventHandler handler)
    {
        // Handlers run only from SetValue, and only when the clamped value changes.
        _ValueChanged += handler;
    }

    public void RemoveValueChangedHandler(EventHandler handler)
    {
        _ValueChanged -= handler;
    }

    #endregion

    public void FocusTextBox()
    {
        _TextBox?.Focus();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Stops the timer and unhooks every handler before the text box is removed and
            // disposed.
            _HoldTimer.Tick -= HoldTimer_Tick;
            _HoldTimer?.Stop();
            _HoldTimer?.Dispose();

            _TextBox.TextChanged -= TextBox_TextChanged;
            _TextBox.KeyDown -= TextBox_KeyDown;
            _TextBox.Leave -= TextBox_Leave;
            this.MouseClick -= Panel_MouseClick;
            this.MouseDown -= GlobalMouseDown;
            this.MouseUp -= GlobalMouseUp;
            this.MouseMove -= GlobalMouseMove;
            this.MouseLeave -= GlobalMouseLeave;
            this.Leave -= ForceMouseUp;

            if (_TextBox != null)
                this.Controls.Remove(_TextBox);

            _TextBox?.Dispose();
        }

        base.Dispose(disposing);
    }
}
