using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;
using Xunit;

/// <summary>
/// The jobs of the main window, run through MainForm as the program builds it, on the stand-ins.
/// </summary>
public class MainFormTests
{
    /// <summary>
    /// Binds F5 to F9 to volume up, volume down, mute, switch device and show OSD. It also gives
    /// the speakers sharp steps of 5 and keeps the OSD up for 5000 ms, so the OSD does not hide
    /// while a test waits on it.
    /// </summary>
    private static void Hotkeys()
    {
        SettingsIO.HkVolumeIncrease = TestApp.Keys(HotkeysConstants.KHkVolumeIncrease, Keys.F5);
        SettingsIO.HkVolumeDecrease = TestApp.Keys(HotkeysConstants.KHkVolumeDecrease, Keys.F6);
        SettingsIO.HkVolumeMute = TestApp.Keys(HotkeysConstants.KHkVolumeMute, Keys.F7);
        SettingsIO.HkSwitchDevice = TestApp.Keys(HotkeysConstants.KHkSwitchDevice, Keys.F8);
        SettingsIO.HkShowOSD = TestApp.Keys(HotkeysConstants.KHkShowOSD, Keys.F9);
        SettingsIO.VolumeBehaviours[TestApp.Speakers] = new VolumeBehaviourSettings { NbVolumeSharpSteps = 5 };
        SettingsIO.OSDVolumeSettings.OSDVisuals.NbHideIn = 5000;
    }

    /// <summary>
    /// Runs the program's start in a domain of its own, where no window exists yet, as at a real
    /// start; it shows the main window, which then closes.
    /// </summary>
    public sealed class StartupProbe : MarshalByRefObject
    {
        /// <summary>
        /// SettingsIO is static, so its path must be set again inside this domain before the
        /// launcher reads it.
        /// </summary>
        public bool Run(string settingsPath)
        {
            SettingsIO.FilePath = settingsPath;
            // The launcher's non-public static Main runs on its own STA thread, as Windows Forms
            // needs, which leaves this thread free to poll and to close the window.
            var main = new Thread(() => typeof(MainForm).Assembly.GetType("AppLauncher").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            MainForm form = null;
            // Polls at most 300 times 50 ms, about 15 s, for the main window to open.
            for (int i = 0; i < 300 && form == null; i++, Thread.Sleep(50))
                form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
            Thread.Sleep(500);
            bool shown = form != null && (bool)form.Invoke(new Func<bool>(() => form.Visible));
            form?.Invoke(new Action(form.Close));
            // Returns true only if the window was visible and Main returned within 10 s of the
            // window closing.
            return shown && main.Join(10000);
        }
    }

    [Fact]
    public void StartUpShowsTheMainWindowUntilItIsClosed()
    {
        using (var app = new TestApp())
        {
            // The new domain gives the probe fresh statics, and since StartupProbe is a
            // MarshalByRefObject, Run executes there through a proxy.
            AppDomain domain = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.SetupInformation);
            var probe = (StartupProbe)domain.CreateInstanceAndUnwrap(typeof(StartupProbe).Assembly.FullName, typeof(StartupProbe).FullName);
            Assert.True(probe.Run(SettingsIO.FilePath));
        }
    }

    [Fact]
    public void VolumeUpHotkeyStepsTheDefaultDeviceAndShowsTheLevel()
    {
        using (var app = new TestApp(Hotkeys).Start())
        {
            object shown = null;
            // data ?? shown keeps the last non-null paint data, so a repaint without data does not
            // clear it.
            TestApp.Run(() => app.Form.Osd.Overlay.AddPaintHandler((form, graphics, data) => shown = data ?? shown));
            TestApp.Press("F5");
            // The speakers start at 0.5, so one sharp step of 5 gives 0.55. The OSD must show this
            // as (55, false): 55 points and not muted.
            TestApp.WaitFor(() => Math.Abs(app.Form.Audio.Devices[TestApp.Speakers].AudioEndpointVolume.MasterVolumeLevelScalar - 0.55f) < 0.001f);
            TestApp.WaitFor(() => shown != null);
            Assert.Equal((55, false), ((int, bool))shown);
            Assert.True(Directory.GetFiles(app.FramePath, "frame-*.png").Length > 0);
        }
    }

    [Fact]
    public void MuteHotkeyTogglesTheDefaultDevice()
    {
        using (var app = new TestApp(Hotkeys).Start())
        {
            TestApp.Press("F7");
            TestApp.WaitFor(() => app.Form.Audio.IsMuted());
            TestApp.Press("F7");
            TestApp.WaitFor(() => !app.Form.Audio.IsMuted());
        }
    }

    [Fact]
    public void SwitchDeviceHotkeyMakesTheNextDeviceTheDefault()
    {
        using (var app = new TestApp(Hotkeys).Start())
        {
            TestApp.Press("F8");
            TestApp.WaitFor(() => app.Form.Audio.DefaultDeviceId == TestApp.Headphones);
            // The switch reaches the state file, where the headphones' line, at 0.3 and unmuted,
            // now holds all three roles.
            Assert.Contains("Headphones (Stand-in USB Audio) | 0.3 | false | console,multimedia,communications", File.ReadAllText(app.StatePath));
            Assert.Equal(TestApp.Headphones, TestApp.Run(() => app.Form.DefaultDevice.GetTitle()));
        }
    }

    [Fact]
    public void SmoothHoldRepeatsUntilReleaseAndStopsAtTheCap()
    {
        using (var app = new TestApp(() =>
        {
            Hotkeys();
            SettingsIO.VolumeBehaviours[TestApp.Speakers] = new VolumeBehaviourSettings { VolumeBehaviourMode = VolumeBehaviourMode.Smooth, NbVolumeSmoothSteps = 2, NbVolumeSmoothInterval = 50, CkCapMaxVol = true, NbCapMaxVol = 60 };
        }).Start())
        {
            // F6 is held 200 ms with 2-point steps every 50 ms. One step would leave 0.48, so a
            // level below 0.47 shows the step repeated, and a level above 0.1 shows it stopped.
            // The 400 ms sleep then checks that no step comes after release.
            TestApp.Press("F6", 200);
            float afterDown = app.Level(TestApp.Speakers);
            Assert.True(afterDown < 0.47f && afterDown > 0.1f, "down " + afterDown);
            Thread.Sleep(400);
            Assert.Equal(afterDown, app.Level(TestApp.Speakers));

            // Held 1500 ms, about 30 intervals of 2 points, the level would pass 60, so ending at
            // exactly 0.6 shows the cap held.
            TestApp.Press("F5", 1500);
            Assert.Equal(0.6f, app.Level(TestApp.Speakers), 3);
        }
    }

    [Fact]
    public void SessionNavigationKeyChangesTheSelectedAppVolume()
    {
        using (var app = new TestApp(Hotkeys).Start())
        {
            TestApp.Press("F5");
            TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 1 && app.OsdVisible);
            TestApp.Press("Down");
            TestApp.Press("Down");
            TestApp.WaitFor(() => app.Form.Osd.SelectedIndex == 0);
            // Right changes the selected app's volume, and the new 0.85 must reach both the
            // session object and its row in the state file.
            TestApp.Press("Right");
            TestApp.WaitFor(() => Math.Abs(app.Form.Osd.AppSessions.Values.Single().GetVolumeControl().Volume - 0.85f) < 0.001f);
            Assert.Contains("| 1 | Stand-in browser | 0.85 |", File.ReadAllText(app.StatePath));
        }
    }

    [Theory]
    [InlineData(200)]
    [InlineData(5)]
    public void ShowOsdHotkeyKeepsTheOsdUpWhileHeldAndItHidesAfterRelease(int fadeMs)
    {
        using (var app = new TestApp(() => { Hotkeys(); SettingsIO.OSDVolumeSettings.OSDVisuals.NbHideIn = 300; SettingsIO.OSDVolumeSettings.OSDVisuals.NbFadeOutDuration = fadeMs; }).Start())
        {
            // The OSD would hide 300 ms after showing, but holding F9 for 1500 ms must keep it up.
            // After release it must be gone within 3000 ms, with either fade length.
            TestApp.Xdotool("keydown F9");
            TestApp.WaitFor(() => app.OsdVisible);
            Thread.Sleep(1500);
            Assert.True(app.OsdVisible);
            TestApp.Xdotool("keyup F9");
            TestApp.WaitFor(() => !app.Form.Osd.Overlay.Visible, 3000);
        }
    }

    [Fact]
    public void SettingChangedInTheWindowAndSavedSurvivesARestart()
    {
        using (var app = new TestApp().Start())
        {
            // Controls are found by name anywhere in the form and changed on the UI thread, then
            // the settings are saved and the window is closed.
            TestApp.Run(() =>
            {
                ((CheckBox)app.Form.Controls.Find("CkMuteVolumeOnZero", true).Single()).Checked = false;
                ((DecimalSpinner)app.Form.Controls.Find("NbPosDistanceFromScreenEdge", true).Single()).SetValue(120);
                ((Button)app.Form.Controls.Find("BtnSave", true).Single()).PerformClick();
                app.Form.Close();
            });
            // Reset clears the static settings, so the values asserted next can come only from
            // what Save wrote and the new MainForm loaded.
            SettingsIO.Reset();
            app.Form = TestApp.Run(() => new MainForm());
            Assert.False(SettingsIO.CkMuteVolumeOnZero);
            Assert.Equal(120, SettingsIO.OSDVolumeSettings.OSDPos.NbPosDistanceFromScreenEdge);
            Assert.False(TestApp.Run(() => ((CheckBox)app.Form.Controls.Find("CkMuteVolumeOnZero", true).Single()).Checked));
        }
    }

    [Fact]
    public void MixerHotkeyStartsTheVolumeMixer()
    {
        // A /proc entry can fail to read, for example when the process has exited, and such
        // failures count as empty.
        string Read(string file) { try { return File.ReadAllText(file); } catch { return ""; } }
        using (var app = new TestApp(() => SettingsIO.HkWinVolumeMixer = TestApp.Keys(HotkeysConstants.KHkWinVolumeMixer, Keys.F10)).Start())
        {
            // The mixer is the SndVol.exe process that inherited this app's state file.
            Func<Process> mixer = () => Process.GetProcesses().FirstOrDefault(p => Read("/proc/" + p.Id + "/cmdline").Contains("SndVol.exe") && Read("/proc/" + p.Id + "/environ").Contains("AUDIOSTUB_STATE=" + app.StatePath + "\0"));
            TestApp.Press("F10");
            // Each environ entry ends in NUL, so matching the trailing \0 rejects a state path
            // that only begins with this one.
            TestApp.WaitFor(() => mixer() != null);
            // Killed so that the mixer does not outlive the test.
            mixer().Kill();
        }
    }

    [Fact]
    public void RunFileHotkeyRunsTheFileAndLogsAMissingOne()
    {
        // The error log beside the exe, under the program's own (placeholder) name.
        string log = Path.Combine(AppContext.BaseDirectory, StringLookup.LookupString(-1523886677));
        // A missing log counts as length 0, so the first error written still makes it grow.
        Func<long> logLength = () => File.Exists(log) ? new FileInfo(log).Length : 0;
        using (var app = new TestApp())
        {
            string script = Path.Combine(app.Folder, "run.sh"), marker = Path.Combine(app.Folder, "ran");
            // The script only creates the marker, so the marker's presence shows the F11 file ran.
            File.WriteAllText(script, "#!/bin/sh\ntouch '" + marker + "'\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            foreach (var (file, key) in new[] { (script, Keys.F11), (script + ".missing", Keys.F12) })
                SettingsIO.SpecialHotkeys.Add(new SpecialHotkey { CkSpcRunFile = true, TbSpcFile = file, Hotkey = { Keys = { new HotkeyKey { Key = key } } } });
            // Saved before Start so that the program loads these hotkeys from the settings file.
            SettingsIO.Save();
            app.Start();
            long logged = logLength();
            TestApp.Press("F11");
            TestApp.WaitFor(() => File.Exists(marker));
            // Running an existing file must add nothing to the log, and only the missing file must
            // add to it.
            Assert.Equal(logged, logLength());
            TestApp.Press("F12");
            TestApp.WaitFor(() => logLength() > logged);
        }
    }

    [Fact]
    public void SliderSetsTheDefaultDeviceLevelUpToTheCap()
    {
        using (var app = new TestApp(() => SettingsIO.VolumeBehaviours[TestApp.Speakers] = new VolumeBehaviourSettings { CkCapMaxVol = true, NbCapMaxVol = 60 }).Start())
        {
            Rectangle track = TestApp.Run(() => app.Form.VolumeSlider.RectangleToScreen(app.Form.VolumeSlider.ClientRectangle));
            // x30 lies 30% of the way between Left+7 and Right-7, at the track's middle height.
            // For a width of 214 that is 7 + 200*3/10 = 67 pixels in, and the 0.011 tolerance
            // allows one point of rounding.
            int y = track.Top + track.Height / 2, x30 = track.Left + 7 + (track.Width - 14) * 3 / 10;
            TestApp.Xdotool($"mousemove {x30} {y} click 1");
            TestApp.WaitFor(() => Math.Abs(app.Level(TestApp.Speakers) - 0.3f) < 0.011f);
            // Dragging past the right end would ask for 100, so the cap of 60 must hold both the
            // level and the slider.
            TestApp.Xdotool($"mousedown 1 mousemove {x30 + 20} {y} mousemove {track.Right + 50} {y} mouseup 1");
            TestApp.WaitFor(() => Math.Abs(app.Level(TestApp.Speakers) - 0.6f) < 0.001f);
            Assert.Equal(60, TestApp.Run(() => app.Form.VolumeSlider.GetValue()));
        }
    }

    [Fact]
    public void OsdSizeSetOnTheVisualsPageAndSavedSizesTheNextOsdFrame()
    {
        using (var app = new TestApp(Hotkeys).Start())
        {
            TestApp.Run(() =>
            {
                TabPage visuals = app.Form.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Single(p => p.Text == "Visuals");
                visuals.Controls.OfType<OsdSettingsPanel>().Single().NbWidth.SetValue(420);
                ((Button)app.Form.Controls.Find("BtnSave", true).Single()).PerformClick();
            });
            // The frame file is named after the overlay's handle, so only this overlay's frames
            // are checked.
            string frame = Path.Combine(app.FramePath, "frame-" + TestApp.Run(() => app.Form.Osd.Overlay.Handle) + ".png");
            TestApp.Press("F9");
            TestApp.WaitFor(() => File.Exists(frame));
            // The app rows shown are fewer than the rows the OSD is first sized for, so the frame
            // must follow the window's shrunken height.
            TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 1);
            // The pause lets frames drawn after the shrink replace the first one. The width is
            // expected to be one more than the 420 set, and the height to match the live window.
            Thread.Sleep(300);
            using (var image = Image.FromStream(new MemoryStream(File.ReadAllBytes(frame))))
                Assert.Equal((421, TestApp.Run(() => app.Form.Osd.Overlay.Height)), (image.Width, image.Height));
        }
    }

    [Fact]
    public async System.Threading.Tasks.Task UpdateQueryPostsTheVersionWithItsDots()
    {
        int port = 19000 + new Random().Next(1000);
        using (var listener = new System.Net.HttpListener())
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The program takes the update address from this variable, and the variable is cleared
            // in finally.
            Environment.SetEnvironmentVariable("UPDATE_SERVER_URL", "http://127.0.0.1:" + port + "/");
            try
            {
                var query = ApiClient.QueryAsync("MasterVolumeHotkeyController");
                var request = listener.GetContextAsync();
                // Fails unless the request arrives within 5 s, because WhenAny returns the request
                // task only if it finished first.
                Assert.Same(request, await System.Threading.Tasks.Task.WhenAny(request, System.Threading.Tasks.Task.Delay(5000)));
                var context = await request;
                string form = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                context.Response.Close();
                // Version.ToString joins the parts with dots, and the posted form must carry the
                // version in that dotted form.
                Assert.Contains("AssemblyVersion=" + typeof(MainForm).Assembly.GetName().Version, form);
                await query;
            }
            finally
            {
                Environment.SetEnvironmentVariable("UPDATE_SERVER_URL", null);
            }
        }
    }

    [Theory]
    [InlineData(1.5, true)]
    [InlineData(0.5, false)]
    public void UpdateCheckTellsOfANewerVersionOnly(double version, bool told)
    {
        string data = Path.GetTempFileName();
        // Writes a one-entry list whose version is 1.5 or 0.5, formatted with the invariant
        // culture so the JSON number has a dot.
        File.WriteAllText(data, "{\"MasterVolumeHotkeyController\": [{\"version\": " + version.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", \"Url\": \"\", \"Logs\": [\"change\"]}]}");
        int port = 18000 + new Random().Next(1000);
        string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update_server.py");
        using (Process process = Process.Start(new ProcessStartInfo("python3", server + " " + port + " " + data) { UseShellExecute = false }))
        {
            try
            {
                // Gives the server started above time to begin listening on the chosen port.
                Thread.Sleep(1000);
                using (var app = new TestApp())
                {
                    // Set after the settings file is written: the address never comes from it.
                    Environment.SetEnvironmentVariable("UPDATE_SERVER_URL", "http://127.0.0.1:" + port + "/VolumeHotKeys/Update/");
                    app.Start();
                    // The message box is found by its type name alone.
                    Func<Form> box = () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (told)
                    {
                        TestApp.WaitFor(() => box() != null);
                        // The RichTextBox may be a direct child or one level down, so the search
                        // covers both, and the text of the first one found must name 1.5.
                        Assert.Contains("1.5", TestApp.Run(() => box().Controls.OfType<Control>().SelectMany(c => c.Controls.Cast<Control>().Append(c)).First(c => c is RichTextBox).Text));
                    }
                    else
                    {
                        Thread.Sleep(3000);
                        // With an older version, no box may appear within the 3 s wait.
                        Assert.Null(TestApp.Run(box));
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("UPDATE_SERVER_URL", null);
                // Runs even when an assertion fails, so the server never outlives the test.
                process.Kill();
            }
        }
    }
}
