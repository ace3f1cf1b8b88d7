/*
 * Shows a layered on-screen overlay that appears at full opacity, waits for a display interval,
 * then fades out step by step and closes. ShowOsd clears a private bitmap, lets the registered
 * paint handlers draw into it, pushes it to the window at the current opacity and starts the
 * display timer. That timer's tick starts the fade timer, whose ticks lower the opacity and redraw
 * until the next step would go below zero; CloseOsd then hides the form and calls the close
 * handlers. An application-wide message filter turns mouse messages into handler calls, and on
 * clickable overlays a press holds the overlay until release. IsPressed, IsSuspended and IsPaused
 * are shared flags that stop either timer from moving the overlay toward closing.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using Timer = System.Windows.Forms.Timer;

/// <summary>
/// The form is also registered as an IMessageFilter for its whole lifetime: it is added in the
/// constructor and removed first thing in Dispose.
/// </summary>
public sealed class VolumeOsdForm : LayeredForm, IMessageFilter
{
    /// <summary>
    /// A negative fadeTime skips the interval search below and leaves fadeStep at 0. The value -1
    /// in particular makes the display tick close the overlay without fading.
    /// </summary>
    public VolumeOsdForm(ref OsdRenderer renderer, int x, int y, int width, int height, int opacity, int displayTime, int fadeTime, bool clickable, ref bool pressed, ref Screen screen)
    {
        Application.AddMessageFilter(this);
        isClickable = clickable;
        maxOpacity = opacity;
        currentOpacity = maxOpacity;
        displayInterval = displayTime;
        fadeDuration = fadeTime;
        IsPressed = pressed;
        this.renderer = renderer;
        TargetScreen = screen;
        this.DoubleBuffered = true;
        displayTimer = new Timer();
        displayTimer.Interval = displayTime;
        displayTimer.Tick += OnDisplayTimerTick;
        if (fadeDuration >= 0)
        {
            // The search tries fade intervals from 10 to 30 ms, never longer than the fade itself.
            // It keeps the interval whose whole-step count divides the opacity with the smallest
            // leftover, and the strict < means a tie keeps the shorter interval. Example with
            // opacity 255 and fadeTime 500: 10 ms gives 50 steps of 5 with leftover 5, and 21 ms
            // gives 23 steps of 11 with leftover 2. 28 ms gives 17 steps of 15 with leftover 0, so
            // fadeInterval becomes 28 and fadeStep becomes 255 / 17 = 15.
            var bestRemainder = maxOpacity;
            var bestInterval = 10;
            for (var interval = 10; interval <= 30 && interval <= fadeTime; interval++)
            {
                var steps = fadeTime / interval;
                var remainder = opacity - maxOpacity / steps * steps;
                if (remainder < bestRemainder)
                {
                    bestRemainder = remainder;
                    bestInterval = interval;
                }
            }

            fadeInterval = bestInterval;
            // A fade shorter than one interval is a single step.
            fadeStep = maxOpacity / Math.Max(1, fadeDuration / fadeInterval);
            // This catches opacities smaller than the step count, which would otherwise never
            // fade. For example, opacity 5 with fadeTime 500 keeps the 10 ms interval, giving 5 /
            // 50 = 0, so the step is raised to 1.
            if (fadeStep < 1)
                fadeStep = 1;
        }

        // The fade timer is created after the search so it gets the chosen interval; for a
        // negative fadeTime it keeps the 10 ms field default.
        fadeTimer = new Timer();
        fadeTimer.Interval = fadeInterval;
        fadeTimer.Tick += OnFadeTimerTick;
        StartPosition = FormStartPosition.Manual;
        this.Location = new Point(x, y);
        this.Size = new Size(width, height);
        // The whole overlay is drawn into this bitmap and pushed to the window in one call. It is
        // made anew when MoveAndResize changes the size.
        osdBitmap = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        osdGraphics = Graphics.FromImage(osdBitmap);
        IsInitialized = true;
        // Only clickable overlays route the filter's press and release into the hold logic and
        // clear the hold flags when hidden. These handlers share the same delegate fields that
        // outside callers add to.
        if (isClickable)
        {
            AddMouseDownHandler(new MouseEventHandler(OsdMouseDown));
            AddMouseUpHandler(new MouseEventHandler(OsdMouseUp));
            this.VisibleChanged += OsdVisibleChanged;
        }
    }

    PaintHandler paintHandler;
    CloseHandler closeHandler;
    Timer displayTimer, fadeTimer;
    Bitmap osdBitmap;
    /// <summary>
    /// currentOpacity runs from maxOpacity down toward 0 during a fade, and every non-fading
    /// ShowOsd resets it to maxOpacity.
    /// </summary>
    int maxOpacity, currentOpacity, displayInterval, fadeStep, fadeDuration;
    /// <summary>
    /// Holds the last non-null data passed to ShowOsd or SetOsdData; fade ticks and presses redraw
    /// with it.
    /// </summary>
    object currentData;
    bool isClickable;
    public bool IsPressed;
    public bool IsSuspended;
    public bool IsPaused;
    public bool IsLocked;
    public int StateCode;
    OsdRenderer renderer;
    public Screen TargetScreen;
    public bool IsOtherFullscreen;
    Graphics osdGraphics;
    MouseEventHandler mouseDownHandler;
    MouseEventHandler mouseUpHandler;
    MouseEventHandler mouseMoveHandler;
    int fadeInterval = 10;
    /// <summary>
    /// Stays true until a paint happens after the last close: ShowOsd clears it when a paint
    /// handler runs, and CloseOsd sets it again. OsdMouseDown ignores presses while it is true.
    /// </summary>
    public bool IsReady = true;
    public bool AllowFade = true;
    public bool CkSkipSwitchSound;
    public bool IsInitialized = true;
    readonly int WmLButtonUp = 0x0202; // WM_LBUTTONUP
    readonly int WmLButtonDown = 0x0201; // WM_LBUTTONDOWN
    readonly int WmMouseMove = 0x0200; // WM_MOUSEMOVE

    /// <summary>
    /// Adds without a lock: it reads the delegate, builds the combined one, and writes it only if
    /// the field still holds what was read. Otherwise it retries with the newer value, so
    /// concurrent adds and removes are not lost. Every Add and Remove method below uses the same
    /// loop.
    /// </summary>
    public void AddPaintHandler(PaintHandler handler)
    {
        PaintHandler current = paintHandler;
        PaintHandler previous;
        do
        {
            previous = current;
            PaintHandler combined = (PaintHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref paintHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Removing a handler that was never added leaves the list unchanged. Removing the last one
    /// sets the field to null, which the invoke sites check for.
    /// </summary>
    public void RemovePaintHandler(PaintHandler handler)
    {
        PaintHandler current = paintHandler;
        PaintHandler previous;
        do
        {
            previous = current;
            PaintHandler remaining = (PaintHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref paintHandler, remaining, previous);
        } while (current != previous);
    }

    public void AddCloseHandler(CloseHandler handler)
    {
        CloseHandler current = closeHandler;
        CloseHandler previous;
        do
        {
            previous = current;
            CloseHandler combined = (CloseHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref closeHandler, combined, previous);
        } while (current != previous);
    }

    public void RemoveCloseHandler(CloseHandler handler)
    {
        CloseHandler current = closeHandler;
        CloseHandler previous;
        do
        {
            previous = current;
            CloseHandler remaining = (CloseHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref closeHandler, remaining, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Moves and resizes the form, then replaces the bitmap and its Graphics only when the size
    /// really changed and the form is not disposed. The Graphics is disposed before the bitmap it
    /// draws on.
    /// </summary>
    public void MoveAndResize(int x, int y, int width, int height)
    {
        this.Location = new Point(x, y);
        this.Size = new Size(width, height);
        if (!IsDisposed && osdBitmap.Size != this.Size)
        {
            osdGraphics.Dispose();
            osdBitmap.Dispose();
            osdBitmap = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            osdGraphics = Graphics.FromImage(osdBitmap);
        }
    }

    public void AddMouseDownHandler(MouseEventHandler handler)
    {
        MouseEventHandler current = mouseDownHandler;
        MouseEventHandler previous;
        do
        {
            previous = current;
            MouseEventHandler combined = (MouseEventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref mouseDownHandler, combined, previous);
        } while (current != previous);
    }

    public void RemoveMouseDownHandler(MouseEventHandler handler)
    {
        MouseEventHandler current = mouseDownHandler;
        MouseEventHandler previous;
        do
        {
            previous = current;
            MouseEventHandler remaining = (MouseEventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref mouseDownHandler, remaining, previous);
        } while (current != previous);
    }

    public void AddMouseUpHandler(MouseEventHandler handler)
    {
        MouseEventHandler current = mouseUpHandler;
        MouseEventHandler previous;
        do
        {
            previous = current;
            MouseEventHandler combined = (MouseEventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref mouseUpHandler, combined, previous);
        } while (current != previous);
    }

    public void RemoveMouseUpHandler(MouseEventHandler handler)
    {
        MouseEventHandler current = mouseUpHandler;
        MouseEventHandler previous;
        do
        {
            previous = current;
            MouseEventHandler remaining = (MouseEventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref mouseUpHandler, remaining, previous);
        } while (current != previous);
    }

    public void AddMouseMoveHandler(MouseEventHandler handler)
    {
        MouseEventHandler current = mouseMoveHandler;
        MouseEventHandler previous;
        do
        {
            previous = current;
            MouseEventHandler combined = (MouseEventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref mouseMoveHandler, combined, previous);
        } while (current != previous);
    }

    public void RemoveMouseMoveHandler(MouseEventHandler handler)
    {
        MouseEventHandler current = mouseMoveHandler;
        MouseEventHandler previous;
        do
        {
            previous = current;
            MouseEventHandler remaining = (MouseEventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref mouseMoveHandler, remaining, previous);
        } while (current != previous);
    }

    /// <summary>
    /// The filter sees messages for every window on this thread's message loop, not only the
    /// overlay, and it always returns false so each message is still delivered normally. The
    /// position comes from the cursor mapped to client coordinates, not from the message. Every
    /// event it raises reports the left button, even for moves.
    /// </summary>
    public bool PreFilterMessage(ref System.Windows.Forms.Message message)
    {
        // This is gated on the global clickable setting, not on this form's isClickable.
        if (Visible && MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkClickable)
        {
            Point location = this.PointToClient(Cursor.Position);

            if (this.ClientRectangle.Contains(location))
            {
                if (message.Msg == WmLButtonDown) //WM_LBUTTONDOWN
                    mouseDownHandler?.Invoke(this, new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, location.X, location.Y, 0));
                if (message.Msg == WmMouseMove) //WM_MOUSEMOVE
                    mouseMoveHandler?.Invoke(this, new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, location.X, location.Y, 0));
            }

            // Unlike down and move, a release is forwarded from anywhere, so a press released off
            // the overlay still ends the hold.
            if (message.Msg == WmLButtonUp) //WM_LBUTTONUP
                mouseUpHandler?.Invoke(this, new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, location.X, location.Y, 0));
        }

        return false;
    }

    /// <summary>
    /// Hiding clears the hold flags so the next showing starts unheld; IsReady is left as it is.
    /// </summary>
    private void OsdVisibleChanged(object sender, EventArgs e)
    {
        if (!this.Visible)
        {
            IsPressed = false;
            IsSuspended = false;
            IsPaused = false;
        }
    }

    /// <summary>
    /// A press counts only after a paint (IsReady false) while the overlay is visible. It redraws
    /// at full opacity with the stored data and restarts the display timer, whose tick then sees
    /// IsPressed and waits instead of fading.
    /// </summary>
    private void OsdMouseDown(object sender, MouseEventArgs e)
    {
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
            if (!IsReady && this.Visible)
            {
                IsPressed = true;
                ShowOsd(currentData, false);
                if (isClickable)
                    IsReady = false;
            }
    }

    private void OsdMouseUp(object sender, MouseEventArgs e)
    {
        // Only the release of a press on the OSD counts; every other release in the app reaches
        // this handler too.
        if (e.Button == System.Windows.Forms.MouseButtons.Left && IsPressed)
        {
            // Restarting the display timer gives a full display interval, counted from the
            // release, before fading begins.
            IsPressed = false;
            displayTimer.Stop();
            fadeTimer.Stop();
            displayTimer.Start();
        }
    }

    public void OnDisplayTimerTick(object sender, EventArgs e)
    {
        // The timer is one-shot: it stops itself on every tick.
        displayTimer.Stop();

        // While held, suspended or paused, the overlay stays up at its current opacity with both
        // timers stopped. It stays that way until ShowOsd, SetOsdData or a release starts the
        // display timer again.
        if ((isClickable && IsPressed) || IsSuspended || IsPaused)
        {
            if (fadeTimer.Enabled)
                fadeTimer.Stop();
            return;
        }

        if (fadeDuration == -1)
        {
            CloseOsd(false, true);
            return;
        }

        fadeTimer.Stop();
        // Fading starts unless hide-on-other-fullscreen is on and another fullscreen window is
        // present. The first fade tick is run by hand so the opacity drops at once rather than one
        // interval later.
        if (!MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkHideOnOtherFullscreen || (MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkHideOnOtherFullscreen && !IsOtherFullscreen))
        {
            fadeTimer.Start();
            OnFadeTimerTick(sender, e);
        }

        // In that other case the overlay closes immediately with no fade.
        if (MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkHideOnOtherFullscreen && IsOtherFullscreen)
            CloseOsd(false, true);
    }

    private void OnFadeTimerTick(object sender, EventArgs e)
    {
        // A hold returns without stopping the timer, so the timer keeps ticking and fading
        // continues once the flags clear.
        if ((isClickable && IsPressed) || IsSuspended || IsPaused)
            return;
        // The overlay closes once one more step would go below zero, so an opacity of exactly 0 is
        // still drawn once. With 255 and a step of 15, opacity reaches 0 after 17 ticks and the
        // 18th tick closes it.
        if (currentOpacity - fadeStep < 0)
        {
            currentOpacity = 0;
            fadeTimer.Stop();
            CloseOsd(false, true);
            return;
        }
        else
            currentOpacity -= fadeStep;

        // Redrawing with isFading true keeps the timers running and keeps the lowered opacity.
        if (currentData != null)
            ShowOsd(currentData, true);
    }

    public void ShowOsd(object data, bool isFading)
    {
        // A non-fading call restarts the cycle: the timers stop, opacity returns to maxOpacity,
        // and the display timer starts again at the end.
        if (!isFading)
        {
            displayTimer.Stop();
            fadeTimer.Stop();
            currentOpacity = maxOpacity;
        }

        // With no device entries the method returns after the timers are already stopped, leaving
        // the window as it was.
        if (renderer.Host.DeviceEntries.Count == 0)
            return;

        // A null argument keeps the stored data, but the paint handlers still receive the argument
        // exactly as passed.
        if (!isFading && data != null)
            currentData = data;
        osdGraphics.Clear(System.Drawing.Color.Transparent);
        if (paintHandler != null)
        {
            IsReady = false;
            paintHandler(this, osdGraphics, data);
        }

        // The bitmap is sent at the current opacity and the window is shown on every call, fading
        // or not.
        UpdateLayeredBitmap(osdBitmap, currentOpacity);
        base.Show();
        if (!isFading)
            displayTimer.Start();
    }

    /// <summary>
    /// Ends a hold from a hotkey: a null argument keeps the stored data, and a visible OSD runs the
    /// full display interval again from now, then hides as usual.
    /// </summary>
    public void SetOsdData(object sender, object data)
    {
        if (data != null)
            currentData = data;
        if (Visible)
        {
            displayTimer.Stop();
            fadeTimer.Stop();
            displayTimer.Start();
        }
    }

    /// <summary>
    /// Stops whichever timers are running and then closes; state is passed on to the close handlers
    /// unchanged.
    /// </summary>
    public void StopTimersAndHide(bool state, bool hide)
    {
        if (displayTimer != null && displayTimer.Enabled)
            displayTimer.Stop();
        if (fadeTimer != null && fadeTimer.Enabled)
            fadeTimer.Stop();
        CloseOsd(state, hide);
    }

    protected override void Dispose(bool disposing)
    {
        // The message filter is removed first so no further messages reach this form's handlers
        // while it is torn down.
        Application.RemoveMessageFilter(this);

        if (osdBitmap != null)
            osdBitmap.Dispose();
        if (osdGraphics != null)
            osdGraphics.Dispose();

        if (displayTimer != null)
        {
            displayTimer.Stop();
            displayTimer.Tick -= OnDisplayTimerTick;
            displayTimer.Dispose();
        }

        if (fadeTimer != null)
        {
            fadeTimer.Stop();
            fadeTimer.Tick -= OnFadeTimerTick;
            fadeTimer.Dispose();
        }

        if (isClickable)
        {
            // New delegate instances work here because Delegate.Remove matches handlers by target
            // and method.
            RemoveMouseDownHandler(new MouseEventHandler(OsdMouseDown));
            RemoveMouseUpHandler(new MouseEventHandler(OsdMouseUp));
            this.VisibleChanged -= OsdVisibleChanged;
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Resets every hold flag and sets IsReady, so presses are ignored until the next paint. With
    /// hide false the window stays visible. The close handlers are called last.
    /// </summary>
    public void CloseOsd(bool state, bool hide)
    {
        if (hide)
            this.Hide();
        IsReady = true;
        IsPressed = false;
        IsSuspended = false;
        IsPaused = false;
        if (closeHandler != null)
            closeHandler(state);
    }

    /// <summary>
    /// Both methods overwrite the extended style with a fixed value. The two values differ only in
    /// the 0x20 bit, which is the same bit CreateParams adds for non-clickable overlays.
    /// </summary>
    public void EnableClickThrough()
    {
        WinApi.GetWindowLong(this.Handle, -20);
        WinApi.SetWindowLong(this.Handle, -20, 134742048);
    }

    public void DisableClickThrough()
    {
        WinApi.GetWindowLong(this.Handle, -20);
        WinApi.SetWindowLong(this.Handle, -20, 134742016);
    }

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams createParams = base.CreateParams;
            // Outside the designer, clickable and non-clickable overlays get the same two style
            // bits, and non-clickable ones also get 0x20.
            if (!DesignMode)
            {
                if (isClickable)
                    createParams.ExStyle |= 0x8000000 | 0x80000;
                else
                    createParams.ExStyle |= 0x8000000 | 0x80000 | 0x20;
            }

            return createParams;
        }
    }

    /// <summary>
    /// Paint handlers draw into the shared overlay Graphics, which is already cleared to
    /// transparent, and receive the data passed to ShowOsd.
    /// </summary>
    public delegate void PaintHandler(VolumeOsdForm form, Graphics graphics, object data);
    /// <summary>
    /// Receives the state argument given to CloseOsd, which is false when omitted.
    /// </summary>
    public delegate void CloseHandler(bool state = false);
}
