/*
 * Custom-painted horizontal slider that maps an integer value between a minimum and a maximum onto
 * a track inset 7 px from each side. Mouse presses and left-button drags turn an x coordinate into
 * a value in MoveValue. SetValue clamps that value to the range and to a separate limit, repaints,
 * and raises ValueChanged only when the stored value changes. OnPaint and GetThumbPosition do the
 * reverse mapping, and hover and press flags choose the fill and thumb colors.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public sealed class SliderControl : Control
{
    public SliderControl()
    {
        SetStyle(
            ControlStyles.UserPaint |
            ControlStyles.ResizeRedraw |
            ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer, true);
    }

    private int _minimumValue = 0;
    public int GetMinimum()
    {
        return _minimumValue;
    }
    public void SetMinimum(int value)
    {
        // Range setters do not re-clamp the current value; only SetValue clamps.
        _minimumValue = value;
    }

    private int _maximumValue = 100;
    public int GetMaximum()
    {
        return _maximumValue;
    }
    public void SetMaximum(int value)
    {
        _maximumValue = value;
    }

    /// <summary>
    /// The limit caps values below the maximum: with range 0 to 100 and limit 80, SetValue(95)
    /// stores 80, and a drag to the far end also stops at 80.
    /// </summary>
    private int _exclusiveMaximumValue = 100;
    public int GetLimit()
    {
        return _exclusiveMaximumValue;
    }
    public void SetLimit(int value)
    {
        _exclusiveMaximumValue = value;
    }

    private int _value = 0;
    public int GetValue()
    {
        return _value;
    }
    public void SetValue(int value)
    {
        // With range 0 to 100, SetValue(-5) stores 0 and SetValue(150) stores 100. Because the
        // limit is checked after the range clamp, a limit below the minimum wins over it.
        var intValue = Math.Max(GetMinimum(), Math.Min(GetMaximum(), value));
        if (intValue > GetLimit())
        {
            intValue = GetLimit();
        }

        // An unchanged value causes no repaint and no event, so listeners are not notified twice.
        if (this._value != intValue)
        {
            this._value = intValue;
            this.Invalidate();
            this.Update();
            this.ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    // ValueChangedイベントハンドラ用フィールド
    private EventHandler ValueChanged;

    /// <summary>
    /// Lock-free add: combine the handler with the current delegate and publish it with
    /// CompareExchange, retrying if another thread replaced the field in between.
    /// </summary>
    public void AddValueChanged(EventHandler value)
    {
        EventHandler newHandler = ValueChanged;
        EventHandler oldHandler;
        do
        {
            oldHandler = newHandler;
            EventHandler replacedHandler = (EventHandler)Delegate.Combine(oldHandler, value);
            newHandler = System.Threading.Interlocked.CompareExchange(ref ValueChanged, replacedHandler, oldHandler);
        }
        while ((object)newHandler != (object)oldHandler);
    }

    /// <summary>
    /// Same retry loop for removal; removing a handler that is not subscribed leaves the list
    /// unchanged.
    /// </summary>
    public void RemoveValueChanged(EventHandler value)
    {
        EventHandler newHandler = ValueChanged;
        EventHandler oldHandler;
        do
        {
            oldHandler = newHandler;
            EventHandler removedHandler = (EventHandler)Delegate.Remove(oldHandler, value);
            newHandler = System.Threading.Interlocked.CompareExchange(ref ValueChanged, removedHandler, oldHandler);
        }
        while ((object)newHandler != (object)oldHandler);
    }

    // マウスの座標に応じてフォーカスの背景色を変更するフィールド
    private bool _isBarScroll;
    private bool _isClicked;

    protected override void OnMouseEnter(EventArgs e)
    {
        this._isBarScroll = true;
        this.Invalidate();
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        this._isBarScroll = false;
        // Leaving also clears the pressed state, so the darkest colors are dropped once the
        // pointer exits, even while a button is held.
        this._isClicked = false;
        this.Invalidate();
        base.OnMouseLeave(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        this._isClicked = true;
        // A press with any button jumps the value to the pointer, while OnMouseMove follows only
        // left-button drags.
        this.MoveValue(e.X);
        this.Invalidate();
        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        this._isClicked = false;
        this.Invalidate();
        base.OnMouseUp(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            this.MoveValue(e.X);
        }
        base.OnMouseMove(e);
    }

    // 現在地を変更→値を変更するメソッド
    private void MoveValue(int mousePositionX)
    {
        // With Width 214 the track is 200 px. Pointer x 107 gives (107 - 7) / 200 = 0.5, which is
        // 50 for range 0 to 100. Positions left of 7 give the minimum, and positions past 207 give
        // the maximum, and the result is truncated toward the minimum.
        var subtrahend = this.Width - 14;
        float minRecessiveRate = (float)(Math.Max(0, Math.Min(((mousePositionX - 7)), subtrahend))) / (float)(subtrahend);
        int newValue = GetMinimum() + (int)(minRecessiveRate * (GetMaximum() - GetMinimum()));

        if (newValue != GetValue())
        {
            this.SetValue(newValue);
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        g.Clear(this.BackColor);

        // 基本横棒の描画
        var y1 = (this.Height / 2) - 1;
        // Track: 3 px tall, from x 7 to Width - 7, centered on the vertical middle.
        var rect = new Rectangle(7, y1, (this.Width - 14), 3);
        using (var brush = new SolidBrush(ThemeColors.BaseLight))
        {
            g.FillRectangle(brush, rect);
        }

        // 現在値までの横棒の描画
        var valuePosition = GetThumbPosition();
        // The filled part runs from the track start to the thumb center.
        var subtrahend = valuePosition - 7;
        var rect2 = new Rectangle(7, y1, subtrahend, 3);
        var color = (this._isClicked ?
                ThemeColors.Gray50 :
                (this._isBarScroll ?
                    ThemeColors.Gray132 :
                    ThemeColors.Gray162));
        var toothColor = (this._isClicked ?
                ThemeColors.AccentGray50 :
                (this._isBarScroll ?
                    ThemeColors.AccentGray132 :
                    ThemeColors.AccentGray162));

        // A disabled slider overrides both the fill and the thumb color.
        if (!this.Enabled)
        {
            color = ThemeColors.Gray180;
            toothColor = ThemeColors.Gray180;
        }
        using (var brush = new SolidBrush(color))
        {
            g.FillRectangle(brush, rect2);
        }

        // スクロールバー（楕円）部分の描画
        g.SmoothingMode = SmoothingMode.AntiAlias;
        // Thumb: a 12 px circle centered on the value position and the vertical middle.
        var ellipseRectangle = new Rectangle(valuePosition - 6, (this.Height / 2) - (12 / 2), 12, 12);
        using (var brush = new SolidBrush(toothColor))
        {
            g.FillEllipse(brush, ellipseRectangle);
        }
    }

    // スクロールバー（楕円）位置ゲットメソッド
    public int GetThumbPosition()
    {
        // Reverse of MoveValue: value 50 with range 0 to 100 and Width 214 gives 7 + 0.5 × 200 =
        // 107.
        var minRecessiveRate = (float)(GetValue() - GetMinimum()) / (float)(GetMaximum() - GetMinimum());
        return 7 + (int)(minRecessiveRate * (this.Width - 14));
    }

    // コントロール位置：スクロールバー値ゲットメソッド
    public int GetValueAtPosition(int controlPositionX)
    {
        // minRecessiveRate（バーの全体の長さ・その内マウス位置）
        var subtrahend = this.Width - 14;
        // Same mapping as MoveValue, but it only reports the value: the limit is not applied and
        // nothing is stored.
        float minRecessiveRate = (float)(Math.Max(0, Math.Min(((controlPositionX - 7)), subtrahend))) / (float)(subtrahend);
        // newValue
        return GetMinimum() + (int)(minRecessiveRate * (GetMaximum() - GetMinimum()));
    }
}
