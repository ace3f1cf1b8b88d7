/*
 * Drives the running program through the shared TestApp harness and checks what a user sees or
 * gets from the OSD, the preset and hybrid dialogs, hotkey recording and the message box. Most
 * tests change the default settings in the TestApp callback before Start, so MainForm loads them.
 * They then act through xdotool key and mouse events, or through calls marshalled onto the UI
 * thread with TestApp.Run. Results are polled with TestApp.WaitFor rather than read at once,
 * because the program reacts asynchronously. A few tests read private fields by reflection to find
 * pixel positions or dialog controls.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;
using Xunit;

/// <summary>
/// The OSD's colours, rows, toggle key and mouse, the preset and hybrid dialogs, hotkey recording,
/// and the message box.
/// </summary>
public class OsdAndDialogTests
{
    [Fact]
    public void PaletteTakesTheCustomColourOnlyWhenItsSwitchIsOn()
    {
        // No MainForm is started here: only the settings that ColorPalette reads are prepared and
        // changed.
        using (new TestApp())
        {
            OSDColors colors = SettingsIO.OSDVolumeSettings.OSDVisuals.OSDColors;
            // The custom colour is set while its switch is still off, so the dark-theme colour
            // read next must differ from it.
            colors.ColTxt = Color.Red;
            Color dark = ColorPalette.GetTextColor();
            Assert.NotEqual(Color.Red.ToArgb(), dark.ToArgb());
            // Changing the theme alone must change the text colour, which shows the theme is
            // consulted while the switch is off.
            colors.ColorTheme = ColorTheme.Light;
            Assert.NotEqual(dark.ToArgb(), ColorPalette.GetTextColor().ToArgb());
            colors.CkColTxt = true;
            Assert.Equal(Color.Red.ToArgb(), ColorPalette.GetTextColor().ToArgb());
            colors.CkColBgWindow = true;
            colors.ColBgWindow = Color.Blue;
            // The expected value is the custom window colour with its alpha replaced by 40.
            Assert.Equal(Color.FromArgb(40, Color.Blue).ToArgb(), ColorPalette.ij(40).ToArgb());
        }
    }

    [Fact]
    public void OsdWithACustomIconColourTintsTheIcon()
    {
        using (var app = new TestApp(() =>
        {
            // Set before Start, so the OSD resources are built with the red icon colour already in
            // place.
            SettingsIO.OSDVolumeSettings.OSDVisuals.OSDColors.CkColIcons = true;
            SettingsIO.OSDVolumeSettings.OSDVisuals.OSDColors.ColIcons = Color.FromArgb(255, 255, 0, 0);
        }).Start())
        {
            using (var icon = new Bitmap(4, 4, PixelFormat.Format32bppArgb))
            using (var target = new Bitmap(4, 4, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(icon))
                    g.Clear(Color.White);
                using (Graphics g = Graphics.FromImage(target))
                    TestApp.Run(() => g.DrawImage(icon, new Rectangle(0, 0, 4, 4), 0, 0, 4, 4, GraphicsUnit.Pixel, app.Form.Osd.Resources.IconColorAttributes));
                Assert.Equal(Color.FromArgb(255, 255, 0, 0).ToArgb(), target.GetPixel(1, 1).ToArgb());
            }
        }
    }

    [Fact]
    public void LastModifiedAppIsTheFirstAppRow()
    {
        using (var app = new TestApp(() =>
        {
            SettingsIO.HkVolumeIncrease = TestApp.Keys(HotkeysConstants.KHkVolumeIncrease, Keys.F5);
            SettingsIO.OSDVolumeSettings.OSDVisuals.CkAppVolShowLastModifiedOnTop = true;
            // A long hide delay keeps the OSD up while the test inspects its rows.
            SettingsIO.OSDVolumeSettings.OSDVisuals.NbHideIn = 5000;
        }).Start())
        {
            TestApp.Press("F5");
            // Pressing F5 shows the OSD with one app row, the session the stub state file
            // provides.
            TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 1);
            AudioSessionInfo changed = TestApp.Run(() => app.Form.Osd.AppSessions.Values.Single());
            // A second app, seen later, so it sorts first while nothing is highlighted.
            var other = new AudioSessionInfo();
            other.SetSessionId("s-other");
            other.SetDisplayName("s-other");
            // The other session copies the volume control of the first, so both rows have a
            // working slider.
            other.SetProcessId(long.MaxValue);
            other.SetVolumeControl(changed.GetVolumeControl());
            Func<string> firstRow = () => app.Form.Osd.AppTracks.First().Value.appSession.GetSessionId();
            Action show = () =>
            {
                // Updates the OSD state and then shows it again, so the rows are rebuilt from the
                // current sessions and highlight state.
                TestApp.Run(() => app.Form.Osd.UpdateOsdState(false, true));
                TestApp.Run(() => app.Form.Osd.Show((50, false), false, false, false));
                TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 2 && app.OsdVisible);
            };
            TestApp.Run(() => app.Form.Osd.AppSessions.Add(other.GetSessionId(), other));
            show();
            Assert.Equal("s-other", TestApp.Run(firstRow));

            // Lowers the volume of the matched session line in the stub state file from 0.8 to
            // 0.6, as an outside change would, so the program should mark that session as
            // highlighted.
            string[] lines = System.IO.File.ReadAllLines(app.StatePath);
            for (int i = 0; i < lines.Length; i++)
                if (lines[i].StartsWith("session " + TestApp.Speakers) && lines[i].Contains("| 1 |"))
                    lines[i] = lines[i].Replace("| 0.8 |", "| 0.6 |");
            System.IO.File.WriteAllLines(app.StatePath, lines);
            TestApp.WaitFor(() => changed.GetIsHighlighted());
            show();
            // Once highlighted, the changed session must move to the first row ahead of the
            // later-seen one.
            Assert.Equal(changed.GetSessionId(), TestApp.Run(firstRow));
        }
    }

    [Fact]
    public void ClosingTheOsdStopsARunningAppVolumeRepeat()
    {
        using (var app = new TestApp(() =>
        {
            SettingsIO.HkVolumeIncrease = TestApp.Keys(HotkeysConstants.KHkVolumeIncrease, Keys.F5);
            // Smooth mode with one step every 100 ms makes a held arrow key change the app level
            // gradually, so there is a repeat to interrupt.
            SettingsIO.VolumeBehaviours[TestApp.Speakers] = new VolumeBehaviourSettings { VolumeBehaviourMode = VolumeBehaviourMode.Smooth, NbVolumeSmoothSteps = 1, NbVolumeSmoothInterval = 100 };
            SettingsIO.OSDVolumeSettings.OSDVisuals.NbHideIn = 5000;
        }).Start())
        {
            Func<float> appVolume = () => app.Form.Osd.AppSessions.Values.Single().GetVolumeControl().Volume;
            TestApp.Press("F5");
            TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 1 && app.OsdVisible);
            // Two Down presses move the selection from the master row to the app row, whose index
            // is 0.
            TestApp.Press("Down");
            TestApp.Press("Down");
            TestApp.WaitFor(() => app.Form.Osd.SelectedIndex == 0);
            TestApp.Xdotool("keydown Left");
            try
            {
                Thread.Sleep(500);
                // After half a second of holding Left the app level must have dropped, which
                // proves the repeat is running.
                Assert.True(TestApp.Run(appVolume) < 0.77f);
                // Closes the OSD while Left is still held down.
                TestApp.Run(() => app.Form.Osd.UpdateOsdState(false, true));
                float stopped = TestApp.Run(appVolume);
                Thread.Sleep(500);
                // With the OSD closed, a further half second of holding must leave the level
                // unchanged.
                Assert.Equal(stopped, TestApp.Run(appVolume));
            }
            finally
            {
                // Releases the key even when an assertion fails, so the X keyboard is not left
                // with Left held for later tests.
                TestApp.Xdotool("keyup Left");
            }
        }
    }

    /// <summary>
    /// Searches all nested children by name. Single throws when the name matches no control or more
    /// than one.
    /// </summary>
    private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

    /// <summary>
    /// Clicks a button on a page of the main window, as a user would after choosing its page; the
    /// dialog it opens runs modal on the UI thread, so the click is posted and the dialog awaited.
    /// </summary>
    private static T OpenDialog<T>(TestApp app, string button) where T : Form
    {
        // BeginInvoke is used because PerformClick opens a modal dialog that blocks the UI thread;
        // Invoke would not return until the dialog closed.
        app.Form.BeginInvoke(new Action(() =>
        {
            Button click = Find<Button>(app.Form, button);
            // Assumes the button sits in a container placed directly on a tab page. That page is
            // selected first, as a user would have to.
            var page = (TabPage)click.Parent.Parent;
            ((TabControl)page.Parent).SelectedTab = page;
            click.PerformClick();
        }));
        T dialog = null;
        // Polls the open forms until a visible dialog of type T appears.
        TestApp.WaitFor(() => (dialog = Application.OpenForms.OfType<T>().FirstOrDefault()) != null && dialog.Visible);
        return dialog;
    }

    [Fact]
    public void PresetEditorOkStoresTheEditedPresetInTheSpecialHotkey()
    {
        using (var app = new TestApp(() => SettingsIO.SpecialHotkeys.Add(new SpecialHotkey { CkSpcRunPreset = true })).Start())
        {
            // Selects the first special hotkey, so the preset button edits that entry.
            TestApp.Run(() => Find<ListBox>(app.Form, "LstSpecialHotkeys").SelectedIndex = 0);
            PresetEditorForm editor = OpenDialog<PresetEditorForm>(app, "BtnSpcPreset");
            TestApp.Run(() =>
            {
                Find<CheckBox>(editor, "chkSwitchDevice").Checked = true;
                var devices = Find<ComboBox>(editor, "cmbSwitchDevices");
                // Picks the headphones entry by its device ID, so the stored preset can be
                // compared with the known constant.
                devices.SelectedItem = devices.Items.Cast<DDSoundOuputDeviceEntry>().Single(d => d.ID == TestApp.Headphones);
                Find<CheckBox>(editor, "chkSetMasterVol").Checked = true;
                Find<RadioButton>(editor, "radMasterVolModeDecrease").Checked = true;
                Find<DecimalSpinner>(editor, "nupMasterVol").SetValue(15);
                Find<CheckBox>(editor, "chkSetMasterMute").Checked = true;
                Find<RadioButton>(editor, "radMasterVolUnmute").Checked = true;
                Find<Button>(editor, "btnOk").PerformClick();
            });
            // OK closes the editor. The main form's save button then commits the edited preset to
            // SettingsIO.
            TestApp.WaitFor(() => editor.IsDisposed);
            TestApp.Run(() => Find<Button>(app.Form, "BtnSave").PerformClick());
            Preset stored = SettingsIO.SpecialHotkeys.Single().Preset;
            // The tuple checks every edited field at once; the mute radio must be false because
            // unmute was chosen.
            Assert.Equal((true, TestApp.Headphones, true, MasterVolumeMode.Decrease, 15m, true, false, true),
                (stored.CkSwitchDevice, stored.SwitchToDeviceId, stored.CkChangeMasterVol, stored.MasterVolumeMode, stored.MasterVolume, stored.CkChangeMasterMute, stored.RadMasterVolMute, stored.RadMasterVolUnmute));
        }
    }

    [Fact]
    public void HybridDialogValuesAreStoredForTheDeviceAndUsedByAHybridHold()
    {
        using (var app = new TestApp(() =>
        {
            SettingsIO.HkVolumeIncrease = TestApp.Keys(HotkeysConstants.KHkVolumeIncrease, Keys.F5);
            SettingsIO.VolumeBehaviours[TestApp.Speakers] = new VolumeBehaviourSettings { VolumeBehaviourMode = VolumeBehaviourMode.Hybrid };
        }).Start())
        {
            HybridVolumeForm dialog = OpenDialog<HybridVolumeForm>(app, "BtnHybrid");
            // The spinners are taken from the dialog's private fields by reflection, not looked up
            // by control name.
            Func<string, DecimalSpinner> field = name => (DecimalSpinner)typeof(HybridVolumeForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
            TestApp.Run(() =>
            {
                field("firstStepsUpDown").SetValue(10);
                field("delayUpDown").SetValue(200);
                field("stepsUpDown").SetValue(5);
                field("intervalUpDown").SetValue(100000);
                Find<Button>(dialog, "save").PerformClick();
            });
            TestApp.WaitFor(() => dialog.IsDisposed);
            VolumeBehaviourSettings stored = SettingsIO.VolumeBehaviours[TestApp.Speakers];
            // Step counts come back as decimals and intervals as ints, which matches the literals
            // in the expected tuple.
            Assert.Equal((10m, 200, 5m, 100000), (stored.NbVolumeHybridFirstSteps, stored.NbVolumeHybridFirstInterval, stored.NbVolumeHybridSteps, stored.NbVolumeHybridInterval));
            // The first step at once, one further step after the delay, none after that.
            TestApp.Press("F5", 700);
            // Holding F5 for 700 ms covers the first step and the 200 ms delay, but not the 100000
            // ms interval, so the final level is fixed.
            Assert.Equal(0.65f, app.Level(TestApp.Speakers), 3);
        }
    }

    [Fact]
    public void ToggleOsdHotkeyMovesTheSelectionBetweenTheMasterAndTheAppRow()
    {
        using (var app = new TestApp(() =>
        {
            SettingsIO.HkToggleOSD = TestApp.Keys(HotkeysConstants.KHkToggleOSD, Keys.F10);
            SettingsIO.OSDVolumeSettings.OSDVCkEnableSwitchSound = false;
            SettingsIO.OSDVolumeSettings.OSDVisuals.NbHideIn = 5000;
        }).Start())
        {
            TestApp.Press("F10");
            TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 1 && app.OsdVisible);
            // The first F10 press only shows the OSD; nothing is selected yet, which reads as -1.
            Assert.Equal(-1, TestApp.Run(() => app.Form.Osd.SelectedIndex));
            TestApp.Press("F10");
            // The second press selects the app row, and the third returns the selection to the
            // master row.
            TestApp.WaitFor(() => app.Form.Osd.SelectedIndex == 0 && app.Form.Osd.SelectedSession != null);
            TestApp.Press("F10");
            TestApp.WaitFor(() => app.Form.Osd.SelectedIndex == -1 && app.Form.Osd.SelectedSession == null);
        }
    }

    [Fact]
    public void DraggingAnAppSliderOnTheClickableOsdSetsItsLevelAndClickingItsIconMutesIt()
    {
        using (var app = new TestApp(() =>
        {
            SettingsIO.HkVolumeIncrease = TestApp.Keys(HotkeysConstants.KHkVolumeIncrease, Keys.F5);
            SettingsIO.OSDVolumeSettings.OSDVCkClickable = true;
            SettingsIO.OSDVolumeSettings.OSDVisuals.NbHideIn = 5000;
        }).Start())
        {
            TestApp.Press("F5");
            TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 1 && app.OsdVisible);
            OsdVolumeSlider track = TestApp.Run(() => app.Form.Osd.AppTracks.Values.Single());
            // Reads the slider's private layout fields, which give offsets inside the OSD window.
            Func<string, int> at = name => (int)typeof(OsdVolumeSlider).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(track);
            Rectangle osd = TestApp.Run(() => app.Form.Osd.Overlay.Bounds);
            // Aims at the vertical middle of the row's clickable area, in screen coordinates.
            int rowY = osd.Y + at("iTrackY") + at("iClickableHeight") / 2;
            // Maps a percentage to an x position along the track; for example 70 gives track x
            // plus 70% of the track width.
            Func<int, int> trackX = percent => osd.X + at("iTrackX") + at("iTrackWidth") * percent / 100;
            // Presses at 20% and drags to 70%, with pauses so the program sees the button down and
            // then the move.
            TestApp.Xdotool("mousemove " + trackX(20) + " " + rowY + " mousedown 1");
            Thread.Sleep(200);
            TestApp.Xdotool("mousemove " + trackX(70) + " " + rowY);
            Thread.Sleep(200);
            TestApp.Xdotool("mouseup 1");
            Func<AudioSessionInfo> session = () => app.Form.Osd.AppSessions.Values.Single();
            // Dropping at 70% must set the app level to 0.7, within a small tolerance.
            TestApp.WaitFor(() => Math.Abs(session().GetVolumeControl().Volume - 0.7f) < 0.011f);
            Assert.False(TestApp.Run(() => session().GetVolumeControl().Mute));
            // Clicks the icon's centre, found from the clickable area's left edge plus the text
            // padding plus half the icon size.
            TestApp.Xdotool("mousemove " + (osd.X + at("iClickableX") + app.Form.Osd.Resources.TextPadding + OsdRenderer.IconSize / 2) + " " + rowY + " click 1");
            TestApp.WaitFor(() => session().GetVolumeControl().Mute);
        }
    }

    [Fact]
    public void HotkeyIsRecordedFromTheMouseSideButtons()
    {
        Hotkey recorded = null;
        var filter = new HotkeyMessageFilter();
        filter.AddHandler(hk => recorded = hk);
        // A mouse message whose wParam high word holds the side button number; 2 << 16 puts 2
        // there, which the filter records as XButton2.
        var message = Message.Create(IntPtr.Zero, 0x020B, new IntPtr(2 << 16), IntPtr.Zero);
        filter.PreFilterMessage(ref message);
        Assert.Equal("XButton2", WinApi.HotkeyToString(recorded));
        message = Message.Create(IntPtr.Zero, 0x020B, new IntPtr(1 << 16), IntPtr.Zero);
        filter.PreFilterMessage(ref message);
        // The second message adds XButton1 to the same recording. The keys are sorted so the
        // string does not depend on the order they were recorded in.
        Assert.Equal("XButton1+XButton2", WinApi.HotkeyToString(new Hotkey { Keys = recorded.Keys.OrderBy(k => k.Key).ToList() }));
    }

    [Theory]
    [InlineData("Return", DialogResult.No)]
    [InlineData("Escape", DialogResult.Cancel)]
    public void MessageBoxAnswersWithTheButtonPressed(string key, DialogResult expected)
    {
        using (new TestApp())
        {
            DialogResult result = DialogResult.None;
            // The message box blocks its caller until answered, so it runs on its own STA thread
            // while this thread sends the key.
            var thread = new Thread(() => result = MessageBoxHelper.ShowMessage("s-text", "s-caption", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Form box = null;
            // The box is matched by type name, because its type is not referenced directly here.
            TestApp.WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null);
            Thread.Sleep(500);
            Rectangle bounds = (Rectangle)box.Invoke(new Func<Rectangle>(() => box.Bounds));
            // Places the pointer inside the box, near its top edge, before the key is sent.
            TestApp.Xdotool("mousemove " + (bounds.X + bounds.Width / 2) + " " + (bounds.Y + 10));
            Thread.Sleep(300);
            TestApp.Xdotool("key " + key);
            // The thread must end within five seconds, which shows the key closed the box.
            Assert.True(thread.Join(5000));
            Assert.Equal(expected, result);
        }
    }
}
