using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// Holds what the overlay shows for one item. It owns its image, which is disposed when replaced.
/// </summary>
public sealed class DisplayState
{
    private string title;
    private bool visible;
    private string caption;
    private Bitmap image;
    private TextureBrush brush;
    private float scale;

    private int width, height;

    /// <summary>
    /// Initializes a new instance of the <see cref="DisplayState"/> class.
    /// </summary>
    public DisplayState()
    {
    }

    /// <summary>
    /// Gets the title.
    /// </summary>
    /// <value>The title.</value>
    public string GetTitle()
    {
        return title;
    }

    /// <summary>
    /// Sets the title.
    /// </summary>
    /// <value>The title.</value>
    public void SetTitle(string value)
    {
        this.title = value;
    }

    /// <summary>
    /// Gets the visible flag.
    /// </summary>
    /// <returns>A <see cref="System.Boolean"/> value.</returns>
    public bool GetVisible()
    {
        return this.visible;
    }

    /// <summary>
    /// Sets the visible flag.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetVisible(bool value)
    {
        this.visible = value;
    }

    /// <summary>
    /// Gets the caption.
    /// </summary>
    /// <value>The caption.</value>
    public string GetCaption()
    {
        return this.caption;
    }

    /// <summary>
    /// Sets the caption.
    /// </summary>
    /// <value>The caption.</value>
    public void SetCaption(string value)
    {
        this.caption = value;
    }

    /// <summary>
    /// Gets the image.
    /// </summary>
    /// <value>The image.</value>
    public Bitmap GetImage()
    {
        return this.image;
    }

    /// <summary>
    /// Sets the image.
    /// </summary>
    /// <value>The image.</value>
    public void SetImage(Bitmap value)
    {
        // The previous image is disposed on every call, so callers must not use it after replacing
        // it.
        if (this.image != null)
            this.image.Dispose();

        // Size and scale change only for a non-null image; passing null keeps the previous values.
        if (value != null)
        {
            SetWidth(value.Width);
            SetHeight(value.Height);

            // Scale fits the longer side to the larger icon dimension. For example, with 32 as
            // that dimension, a 64×48 image gets 0.5.
            SetScale((float)Math.Max(OsdRenderer.IconSize, OsdRenderer.IconHeight) / (float)Math.Max(GetWidth(), GetHeight()));
        }

        this.image = value;
    }

    /// <summary>
    /// Gets the brush.
    /// </summary>
    /// <returns>A <see cref="System.Drawing.TextureBrush"/> value.</returns>
    public TextureBrush GetBrush()
    {
        return this.brush;
    }

    /// <summary>
    /// Sets the brush.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetBrush(TextureBrush value)
    {
        // The previous brush is not disposed here, unlike the image.
        this.brush = value;
    }

    /// <summary>
    /// Gets the scale.
    /// </summary>
    /// <returns>A <see cref="System.Single"/> value.</returns>
    public float GetScale()
    {
        return this.scale;
    }

    /// <summary>
    /// Sets the scale.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetScale(float value)
    {
        scale = value;
    }

    /// <summary>
    /// Gets the width.
    /// </summary>
    /// <returns>A <see cref="System.Int32"/> value.</returns>
    public int GetWidth()
    {
        return this.width;
    }

    /// <summary>
    /// Sets the width.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetWidth(int value)
    {
        width = value;
    }

    /// <summary>
    /// Gets the height.
    /// </summary>
    /// <returns>A <see cref="System.Int32"/> value.</returns>
    public int GetHeight()
    {
        return this.height;
    }

    /// <summary>
    /// Sets the height.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetHeight(int value)
    {
        height = value;
    }
}
