using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Balloon shown over one control, built on ToolTip. The caller sets the text (bjf) and the icon
/// (bje), creates the balloon (bjg), shows it at a point of the control (bpc) and removes it (bji).
/// </summary>
public sealed class BalloonTip
{
    private readonly Control owner;
    private ToolTip toolTip;
    private string text;

    /// <summary>
    /// Icon shown beside the text; read when bjg creates the balloon.
    /// </summary>
    public ToolTipIcon bje;

    public BalloonTip(Control control)
    {
        owner = control;
    }

    /// <summary>
    /// Sets the text shown by the next bpc.
    /// </summary>
    public void bjf(string value)
    {
        text = value;
    }

    /// <summary>
    /// Creates the balloon with the icon set in bje. ShowAlways lets it appear while the form is
    /// not active, and over a disabled control.
    /// </summary>
    public void bjg()
    {
        toolTip = new ToolTip
        {
            IsBalloon = true,
            ShowAlways = true,
            ToolTipIcon = bje
        };
    }

    /// <summary>
    /// Shows the balloon at a point given in the control's client coordinates. It stays until bji.
    /// </summary>
    public void bpc(Point location)
    {
        toolTip.Show(text, owner, location);
    }

    /// <summary>
    /// Hides and releases the balloon. The panel may call this more than once for one balloon
    /// (ClearTooltip, then OnHandleDestroyed); after the first call there is nothing left to hide.
    /// </summary>
    public void bji()
    {
        if (toolTip != null)
        {
            toolTip.Hide(owner);
            toolTip.Dispose();
            toolTip = null;
        }
    }
}
