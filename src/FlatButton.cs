using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Flat push button drawn in the theme colors. The image and the text are drawn as one block,
/// image first, centered in the button; OnPaint never calls the base.
/// </summary>
public sealed class FlatButton : Button
{
    private bool isHovered;
    private bool isPressed;

    public FlatButton()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        FlatStyle = FlatStyle.Flat;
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

    protected override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        Invalidate();
    }

    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics graphics = e.Graphics;
        // Pressed wins over hover; a disabled button shows the lightest gray.
        Color backColor = !Enabled ? ThemeColors.Gray244 : isPressed ? ThemeColors.Gray192 : isHovered ? ThemeColors.Gray218 : ThemeColors.Gray230;
        using (Brush backBrush = new SolidBrush(backColor))
            graphics.FillRectangle(backBrush, ClientRectangle);

        // The focused button, the one Enter presses, gets a border.
        if (Focused)
        {
            using (Pen borderPen = new Pen(ThemeColors.Gray150))
                graphics.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1);
        }

        Size textSize = TextRenderer.MeasureText(graphics, Text, Font, Size.Empty, TextFormatFlags.NoPadding);
        int imageWidth = Image != null ? Image.Width + ThemeColors.SpacingSmall : 0;
        int left = (Width - imageWidth - textSize.Width) / 2;
        if (Image != null)
        {
            int imageTop = (Height - Image.Height) / 2;
            if (Enabled)
                graphics.DrawImage(Image, left, imageTop, Image.Width, Image.Height);
            else
                ControlPaint.DrawImageDisabled(graphics, Image, left, imageTop, ThemeColors.Gray244);
        }

        var textBounds = new Rectangle(left + imageWidth, 0, textSize.Width, Height);
        TextRenderer.DrawText(graphics, Text, Font, textBounds, Enabled ? ThemeColors.BlackTertiary : ThemeColors.GrayAlternate, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
    }
}
