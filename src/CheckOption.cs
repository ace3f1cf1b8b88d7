using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// Flat check box drawn in the theme colors, the square counterpart of FlatRadioButton. OnPaint
/// never calls the base, so the system glyph never appears.
/// </summary>
public sealed class CheckOption : CheckBox
{
    private bool isHovered;
    private bool isPressed;

    public CheckOption()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        AutoSize = true;
        BackColor = ThemeColors.WhiteColor;
    }

    /// <summary>
    /// AutoSize measures the drawn layout (box, gap, text), not the system glyph's.
    /// </summary>
    public override Size GetPreferredSize(Size proposedSize)
    {
        Size text = TextRenderer.MeasureText(Text, Font, Size.Empty, TextFormatFlags.NoPadding);
        return new Size(ThemeColors.SpacingLarge + ThemeColors.SpacingSmall + text.Width, Math.Max(ThemeColors.SpacingLarge, text.Height) + 2);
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
        using (Brush backBrush = new SolidBrush(BackColor))
            graphics.FillRectangle(backBrush, ClientRectangle);

        // Same box size as the radio circle: with SpacingLarge 16 the box is 15 px.
        int boxSize = ThemeColors.SpacingLarge - 1;
        Rectangle box = new Rectangle(0, (Height - boxSize) / 2, boxSize, boxSize);
        using (Brush boxBrush = new SolidBrush(isPressed ? ThemeColors.Gray192 : isHovered ? ThemeColors.Gray218 : ThemeColors.Gray230))
            graphics.FillRectangle(boxBrush, box);

        if (Checked)
        {
            // A tick from the left third down to the bottom middle and up to the top right.
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen tickPen = new Pen(Enabled ? ThemeColors.BlackQuaternary : ThemeColors.GrayMuted, 2f))
            {
                graphics.DrawLines(tickPen, new[]
                {
                    new Point(box.Left + 3, box.Top + boxSize / 2),
                    new Point(box.Left + boxSize / 2 - 1, box.Bottom - 4),
                    new Point(box.Right - 3, box.Top + 3)
                });
            }
        }

        int textLeft = boxSize + ThemeColors.SpacingSmall + 1;
        var textBounds = new Rectangle(textLeft, 0, Width - textLeft, Height);
        TextRenderer.DrawText(graphics, Text, Font, textBounds, Enabled ? ThemeColors.BlackTertiary : ThemeColors.GrayAlternate, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
    }
}
