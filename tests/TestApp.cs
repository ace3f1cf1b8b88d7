using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;
using Xunit;

/// <summary>
/// Runs the program's own MainForm on one UI thread under the X display, each test on a private
/// copy of the stand-in audio state, its own OSD frame folder and its own settings file.
/// </summary>
public sealed class TestApp : IDisposable
{
    public const string Speakers = "{0.0.0.00000000}.{6f1a2b3c-0001-4d5e-8f90-a1b2c3d4e5f6}";
    public const string Headphones = "{0.0.0.00000000}.{6f1a2b3c-0002-4d5e-8f90-a1b2c3d4e5f6}";

    private static readonly Control marshal = StartUiThread();
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "mvhc-" + Guid.NewGuid().ToString("N"));
    public MainForm Form;

    public string StatePath => Path.Combine(Folder, "audio-state.txt");
    public string FramePath => Path.Combine(Folder, "frames");

    /// <summary>
    /// Prepares the files; configure changes the default settings before they are saved for the
    /// program to load.
    /// </summary>
    public TestApp(Action configure = null)
    {
        Directory.CreateDirectory(Folder);
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "audio-state.txt"), StatePath);
        Environment.SetEnvironmentVariable("AUDIOSTUB_STATE", StatePath);
        Environment.SetEnvironmentVariable("WINSTUB_FRAME_DIR", FramePath);
        SettingsIO.FilePath = Path.Combine(Folder, "settings.json");
        SettingsIO.Reset();
        configure?.Invoke();
        SettingsIO.Save();
    }

    public static T Run<T>(Func<T> action) => (T)marshal.Invoke(action);
    public static void Run(Action action) => marshal.Invoke(action);

    public TestApp Start()
    {
        Form = Run(() => { var form = new MainForm(); form.Show(); return form; });
        return this;
    }

    public static Hotkey Keys(string name, params Keys[] keys)
    {
        return new Hotkey { Name = name, Keys = keys.Select(k => new HotkeyKey { Key = k }).ToList() };
    }

    /// <summary>
    /// Holds the keys on the X keyboard, which the program polls every 30 ms.
    /// </summary>
    public static void Press(string keys, int holdMs = 150)
    {
        Xdotool("keydown " + keys);
        Thread.Sleep(holdMs);
        Xdotool("keyup " + keys);
        Thread.Sleep(150);
    }

    public static void Xdotool(string args)
    {
        using (Process process = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            process.WaitForExit();
    }

    public float Level(string device) => Run(() => Form.Audio.Devices[device].AudioEndpointVolume.MasterVolumeLevelScalar);
    public bool Muted(string device) => Run(() => Form.Audio.Devices[device].AudioEndpointVolume.Mute);

    /// <summary>
    /// Replaces a field of a device line in the state file, as an edit from outside would.
    /// </summary>
    public void EditState(string device, int field, string value)
    {
        string[] lines = File.ReadAllLines(StatePath);
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].StartsWith("device " + device))
            {
                string[] parts = lines[i].Split('|');
                parts[field] = " " + value + " ";
                lines[i] = string.Join("|", parts);
            }
        }
        File.WriteAllLines(StatePath, lines);
    }

    public static void WaitFor(Func<bool> condition, int timeoutMs = 5000)
    {
        var watch = Stopwatch.StartNew();
        while (!Run(condition))
        {
            Assert.True(watch.ElapsedMilliseconds < timeoutMs, "condition not reached in time");
            Thread.Sleep(50);
        }
    }

    public bool OsdVisible => Run(() => Form.Osd.Overlay.Visible && !Form.Osd.IsOsdHidden());

    public void Dispose()
    {
        foreach (Form open in Run(() => Application.OpenForms.Cast<Form>().Reverse().ToList()))
            Run(() => open.Close());
        if (Form != null)
            Run(() => Form.Close());
    }

    private static Control StartUiThread()
    {
        Control control = null;
        var ready = new ManualResetEvent(false);
        var thread = new Thread(() =>
        {
            control = new Control();
            control.CreateControl();
            ready.Set();
            Application.Run();
        });
        thread.IsBackground = true;
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        ready.WaitOne();
        return control;
    }
}
