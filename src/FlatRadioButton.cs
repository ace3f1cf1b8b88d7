/*
 * Draws a radio button entirely itself, using colors from ThemeColors. The mouse overrides track
 * hover and press state and invalidate the control so it repaints. OnPaint clears the background
 * and fills a circle whose color follows that state. It then adds an inner dot when checked and
 * draws the text to the right, using muted colors when the control is disabled.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public sealed class FlatRadioButton : RadioButton
{
    private bool isHovered;
    private bool isPressed;
    private Color normalColor = ThemeColors.Gray230;
    private Color hoverColor = ThemeColors.Gray218;
    private Color pressedColor = ThemeColors.Gray192;
    private Color checkColor = ThemeColors.BlackQuaternary;

    public FlatRadioButton()
    {
        // UserPaint hands all drawing to OnPaint. AllPaintingInWmPaint with OptimizedDoubleBuffer
        // paints through an off-screen buffer to avoid flicker, and ResizeRedraw repaints on every
        // size change.
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        AutoSize = true;
        BackColor = ThemeColors.WhiteColor;
    }

    private Color GetNormalColor()
    {
        return normalColor;
    }
    private void SetNormalColor(Color value)
    {
        normalColor = value;
    }

    private Color GetHoverColor()
    {
        return hoverColor;
    }
    private void SetHoverColor(Color value)
    {
        hoverColor = value;
    }

    private Color GetPressedColor()
    {
        return pressedColor;
    }
    private void SetPressedColor(Color value)
    {
        pressedColor = value;
    }

    private Color GetCheckColor()
    {
        return checkColor;
    }
    private void SetCheckColor(Color value)
    {
        checkColor = value;
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        base.OnMouseEnter(e);
        isHovered = true;
        Invalidate();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        isHovered = false;
        Invalidate();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        isPressed = true;
        Invalidate();
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        isPressed = false;
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics graphics = e.Graphics;
        using(Brush backBrush = new SolidBrush(BackColor))
            graphics.FillRectangle(backBrush, ClientRectangle);

        // Integer division sets the dot inset; for example, if SpacingLarge is 16, the circle is
        // 15 pixels, the inset is 3, and the dot is 9 by 9.
        int circleSize = ThemeColors.SpacingLarge - 1;
        int dotInset = circleSize / 4;
        // Center the circle vertically
        int circleTop = (Height - circleSize) / 2;
        Rectangle circle = new Rectangle(0, circleTop, circleSize, circleSize);
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        // Pressed takes priority over hovered, which takes priority over the normal color.
        using(Brush circleBrush = new SolidBrush( isPressed ? GetPressedColor() : isHovered ? GetHoverColor() : GetNormalColor() ))
            graphics.FillEllipse(circleBrush, circle);
        if( Checked )
        {
            var dot = new Rectangle(circle.Left + dotInset, circle.Top + dotInset, circle.Width - 2 * dotInset, circle.Height - 2 * dotInset);
            using(Brush dotBrush = new SolidBrush(Enabled ? GetCheckColor() : ThemeColors.GrayMuted))
                graphics.FillEllipse(dotBrush, dot);
        }
        // Text starts one pixel past the circle plus SpacingSmall and fills the remaining width.
        // NoPadding keeps TextRenderer from adding its own margin inside those bounds.
        int textLeft = circleSize + ThemeColors.SpacingSmall + 1;
        var textBounds = new Rectangle(textLeft, 0, Width - textLeft, Height);
        TextRenderer.DrawText(graphics, Text, Font, textBounds, Enabled ? ThemeColors.BlackTertiary : ThemeColors.GrayAlternate, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
    }
}
