/*
 * Polls the keyboard every 30 ms on a timer thread and raises pressed and released callbacks for
 * registered hotkeys. Changing the registered list stops the timer, and Start has to be called
 * again; Start does nothing while the list is empty. Each poll, Check reads each distinct key once
 * through GetAsyncKeyState and marks every HotkeyKey. It fires pressed when all of a hotkey's keys
 * are down and the hotkey was not pressed before the poll. It fires released for keys found up
 * while the hotkey reports pressed. Callbacks run on thread-pool tasks, so they can overlap each
 * other and later polls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

public sealed class HotkeyManager : IDisposable
{
    private List<Hotkey> _hotkeys = new List<Hotkey>();
    private Timer _timer;
    private HotkeyPressedHandler hotkeyPressed;
    private HotkeyReleasedHandler hotkeyReleased;
    public delegate void HotkeyPressedHandler(Hotkey hotkey);
    public delegate void HotkeyReleasedHandler(Hotkey hotkey);

    [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
    private static extern short GetAsyncKeyState(System.Windows.Forms.Keys vKey);
    [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
    public static extern short GetAsyncKeyState(int vKey);

    public HotkeyManager()
    {
        // Elapsed is raised on a thread-pool thread, and a slow poll can still be running when the
        // next tick starts; the lock in Check serializes them.
        this._timer = new Timer { Interval = 30 };
        this._timer.Elapsed += timer_Elapsed;
    }

    public void AddPressedHandler(HotkeyPressedHandler handler)
    {
        HotkeyPressedHandler threadSafeHandler = this.hotkeyPressed;
        HotkeyPressedHandler newHandler;
        do
        {
            newHandler = threadSafeHandler;
            HotkeyPressedHandler combinedHandler = (HotkeyPressedHandler)Delegate.Combine(newHandler, handler);
            threadSafeHandler = Interlocked.CompareExchange(ref this.hotkeyPressed, combinedHandler, newHandler);
        } while (threadSafeHandler != newHandler);
    }

    public void RemovePressedHandler(HotkeyPressedHandler handler)
    {
        HotkeyPressedHandler threadSafeHandler = this.hotkeyPressed;
        HotkeyPressedHandler newHandler;
        do
        {
            newHandler = threadSafeHandler;
            HotkeyPressedHandler reducedHandler = (HotkeyPressedHandler)Delegate.Remove(newHandler, handler);
            threadSafeHandler = Interlocked.CompareExchange(ref this.hotkeyPressed, reducedHandler, newHandler);
        } while (threadSafeHandler != newHandler);
    }

    public void AddReleasedHandler(HotkeyReleasedHandler handler)
    {
        HotkeyReleasedHandler threadSafeHandler = this.hotkeyReleased;
        HotkeyReleasedHandler newHandler;
        do
        {
            newHandler = threadSafeHandler;
            HotkeyReleasedHandler combinedHandler = (HotkeyReleasedHandler)Delegate.Combine(newHandler, handler);
            threadSafeHandler = Interlocked.CompareExchange(ref this.hotkeyReleased, combinedHandler, newHandler);
        } while (threadSafeHandler != newHandler);
    }

    public void RemoveReleasedHandler(HotkeyReleasedHandler handler)
    {
        HotkeyReleasedHandler threadSafeHandler = this.hotkeyReleased;
        HotkeyReleasedHandler newHandler;
        do
        {
            newHandler = threadSafeHandler;
            HotkeyReleasedHandler reducedHandler = (HotkeyReleasedHandler)Delegate.Remove(newHandler, handler);
            threadSafeHandler = Interlocked.CompareExchange(ref this.hotkeyReleased, reducedHandler, newHandler);
        } while (threadSafeHandler != newHandler);
    }

    public bool IsRunning()
    {
        return this._timer.Enabled;
    }

    /// <summary>
    /// Polling stops first because Check enumerates this list from the timer thread, and changing
    /// the list mid-poll would throw. Stop does not wait for a poll already running, so the list
    /// is changed under the same lock that Check holds.
    /// </summary>
    public void ClearHotkeys()
    {
        if (this._timer.Enabled)
        {
            this._timer.Stop();
        }

        lock (this._hotkeys)
            this._hotkeys.Clear();
    }

    /// <summary>
    /// Stops polling and does not restart it. Null hotkeys, empty names and hotkeys without keys
    /// are skipped silently, and duplicates are not checked, so a hotkey added twice is evaluated
    /// twice per poll.
    /// </summary>
    public void RegisterHotkey(Hotkey hotkey)
    {
        if (this._timer.Enabled)
        {
            this._timer.Stop();
        }

        if (hotkey != null && !string.IsNullOrEmpty(hotkey.Name) && hotkey.HasKeys)
        {
            lock (this._hotkeys)
                this._hotkeys.Add(hotkey);
        }
    }

    public void Start()
    {
        // With no hotkeys the timer stays off, so registering later requires another Start.
        if (this._hotkeys.Count > 0)
        {
            this._timer.Start();
        }
    }

    public void Stop()
    {
        this._timer.Stop();
    }

    /// <summary>
    /// The list is cleared under the lock, so a poll already inside Check finishes before the list
    /// empties.
    /// </summary>
    public void Dispose()
    {
        if (this._timer.Enabled)
        {
            this._timer.Stop();
        }

        this._timer.Dispose();
        lock (this._hotkeys)
            this._hotkeys.Clear();
    }

    /// <summary>
    /// Any exception from Check is swallowed, which ends that poll early; the next tick polls
    /// again.
    /// </summary>
    private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        try
        {
            this.Check();
        }
        catch
        {
        }
    }

    private void Check()
    {
        // Caches each physical key's state for this poll, so a key shared by several hotkeys is
        // queried once and all of them see the same value. For example, with Ctrl+A and Ctrl+B,
        // Ctrl is queried while checking the first hotkey and read from the cache for the second.
        Dictionary<System.Windows.Forms.Keys, bool> lastKeysPressed = new Dictionary<System.Windows.Forms.Keys, bool>();
        bool lastKeyCheck = false;

        lock (this._hotkeys)
        foreach (Hotkey hotkey in this._hotkeys)
        {
            bool oldPressed = hotkey.Pressed;

            foreach (HotkeyKey hotkeyKey in hotkey.Keys)
            {
                bool lastKeyPressed = false;
                // pPressed means this key was already seen in this poll; lastKeyPressed then holds
                // its cached state and no new query is made.
                bool pPressed = lastKeysPressed.TryGetValue(hotkeyKey.Key, out lastKeyPressed);

                if (!pPressed)
                {
                    // For a key WinApi classes as a modifier, any one of the four codes listed
                    // counting as down is enough, so the left and right keys both satisfy it.
                    if (WinApi.IsCtrlKey(hotkeyKey.Key))
                    {
                        lastKeyCheck = this.KeyPressed(System.Windows.Forms.Keys.Control)
                            || this.KeyPressed(System.Windows.Forms.Keys.ControlKey)
                            || this.KeyPressed(System.Windows.Forms.Keys.LControlKey)
                            || this.KeyPressed(System.Windows.Forms.Keys.RControlKey);
                    }
                    else if (WinApi.IsShiftKey(hotkeyKey.Key))
                    {
                        lastKeyCheck = this.KeyPressed(System.Windows.Forms.Keys.Shift)
                            || this.KeyPressed(System.Windows.Forms.Keys.ShiftKey)
                            || this.KeyPressed(System.Windows.Forms.Keys.LShiftKey)
                            || this.KeyPressed(System.Windows.Forms.Keys.RShiftKey);
                    }
                    else if (WinApi.IsAltKey(hotkeyKey.Key))
                    {
                        lastKeyCheck = this.KeyPressed(System.Windows.Forms.Keys.Alt)
                            || this.KeyPressed(System.Windows.Forms.Keys.Menu)
                            || this.KeyPressed(System.Windows.Forms.Keys.LMenu)
                            || this.KeyPressed(System.Windows.Forms.Keys.RMenu);
                    }
                    else
                    {
                        lastKeyCheck = this.KeyPressed(hotkeyKey.Key);
                    }
                }

                // The state comes either from a fresh query or from the cache. Only a first
                // sighting is added to the cache, because Dictionary.Add would throw on a repeated
                // key.
                if ((!pPressed && lastKeyCheck) || (pPressed && lastKeyPressed))
                {
                    hotkeyKey.Pressed = true;
                    if (!pPressed) lastKeysPressed.Add(hotkeyKey.Key, true);
                }
                else if ((!pPressed && !lastKeyCheck) || (pPressed && !lastKeyPressed))
                {
                    // Released fires once for each key found up while hotkey.Pressed reads true.
                    // The callback runs on a task, so Check does not wait for it.
                    if (hotkey.Pressed)
                    {
                        Action rlsd = delegate () { if (this.hotkeyReleased != null) this.hotkeyReleased(hotkey); System.Diagnostics.Debug.WriteLine("--Hotkeys#Check#HotkeyReleased"); };
                        Task.Run(rlsd);
                    }
                    hotkeyKey.Pressed = false;
                    if (!pPressed) lastKeysPressed.Add(hotkeyKey.Key, false);
                }
            }

            // oldPressed was read before any key of this hotkey was updated. Pressed therefore
            // fires only when hotkey.Pressed was false at that point and every key is now down.
            if (!oldPressed)
            {
                if (hotkey.Keys.All(k => k.Pressed))
                {
                    Task.Run(() => { 
                        if (this.hotkeyPressed != null) this.hotkeyPressed(hotkey);
                        System.Diagnostics.Debug.WriteLine("--Hotkeys#Check#HotkeyPressed");
                    });
                }
            }
        }
    }

    /// <summary>
    /// Bit 0x8000 of GetAsyncKeyState's result is set while the key is down at the moment of the
    /// call; the other bits are ignored.
    /// </summary>
    private bool KeyPressed(System.Windows.Forms.Keys key)
    {
        return (GetAsyncKeyState(key) & 0x8000) == 0x8000;
    }

    private bool KeyPressed(int key)
    {
        return (GetAsyncKeyState(key) & 0x8000) == 0x8000;
    }
}
