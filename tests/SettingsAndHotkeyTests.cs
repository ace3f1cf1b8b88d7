/*
 * Checks that settings survive a save and load, and that a broken or deleted file gives the
 * defaults. It also checks that HotkeyManager reports one press and one release for a held
 * combination, and that special hotkeys run their presets. Most tests start MainForm through
 * TestApp with settings prepared before Start. The HotkeyManager test instead drives a manager
 * directly with xdotool key events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;
using Xunit;

/// <summary>
/// Settings persistence, the hotkey model as HotkeyManager sees it, and presets run by special
/// hotkeys.
/// </summary>
public class SettingsAndHotkeyTests
{
    [Fact]
    public void SettingsSurviveTheFileAndABrokenOrMissingFileGivesTheDefaults()
    {
        using (var app = new TestApp())
        {
            SettingsIO.HkVolumeMute = TestApp.Keys(HotkeysConstants.KHkVolumeMute, Keys.ControlKey, Keys.M);
            SettingsIO.VolumeBehaviours["dev"] = new VolumeBehaviourSettings { NbCapMaxVol = 80, CkCapMaxVol = true };
            SettingsIO.OSDVolumeSettings.OSDVisuals.OSDColors.ColIcons = System.Drawing.Color.FromArgb(128, 255, 0, 0);
            SettingsIO.Save();
            // Reset between Save and Load makes the assertions prove the values came from the
            // file, not from memory.
            SettingsIO.Reset();
            SettingsIO.Load();
            Assert.Equal("ControlKey+M", WinApi.HotkeyToString(SettingsIO.HkVolumeMute));
            Assert.Equal(80, SettingsIO.VolumeBehaviours["dev"].NbCapMaxVol);
            // The defaults hold one behaviour entry, as the broken-file case below shows, so a
            // count of two means "dev" was added beside it.
            Assert.Equal(2, SettingsIO.VolumeBehaviours.Count);
            Assert.Equal(System.Drawing.Color.FromArgb(128, 255, 0, 0).ToArgb(), SettingsIO.OSDVolumeSettings.OSDVisuals.OSDColors.ColIcons.ToArgb());

            // Unparseable JSON must make Load fall back to the defaults: no mute keys and a single
            // behaviour entry.
            File.WriteAllText(SettingsIO.FilePath, "{ broken");
            SettingsIO.Load();
            Assert.False(SettingsIO.HkVolumeMute.HasKeys);
            Assert.Single(SettingsIO.VolumeBehaviours);
            File.Delete(SettingsIO.FilePath);
            SettingsIO.Load();
            Assert.True(SettingsIO.OSDVolumeSettings.OSDVCkEnableOSD);
            // The default font family must be usable to build a font.
            Assert.NotNull(new System.Drawing.Font(SettingsIO.OSDVolumeSettings.OSDVisuals.FontFamily, 10));
        }
    }

    [Fact]
    public void HotkeyIsPressedOnceAndReleasedOnceWhileHeld()
    {
        var manager = new HotkeyManager();
        int pressed = 0, released = 0;
        manager.AddPressedHandler(hk => Interlocked.Increment(ref pressed));
        manager.AddReleasedHandler(hk => Interlocked.Increment(ref released));
        manager.RegisterHotkey(TestApp.Keys("k", Keys.ControlKey, Keys.F4));
        manager.Start();
        try
        {
            TestApp.Xdotool("keydown ctrl");
            Thread.Sleep(200);
            // Ctrl alone is only part of the combination, so nothing fires.
            Assert.Equal(0, pressed);
            TestApp.Xdotool("keydown F4");
            Thread.Sleep(400);
            // Held for 400 ms, the combination still counts as a single press.
            Assert.Equal(1, pressed);
            Assert.Equal(0, released);
            TestApp.Xdotool("keyup F4");
            Thread.Sleep(300);
            Assert.Equal(1, released);
        }
        finally
        {
            TestApp.Xdotool("keyup ctrl keyup F4");
            manager.Dispose();
        }
        // The cleanup keyups and Dispose must not add a second press or release.
        Assert.Equal(1, pressed);
        Assert.Equal(1, released);
    }

    private static SpecialHotkey Special(Preset preset)
    {
        var special = new SpecialHotkey { CkSpcRunPreset = true, Preset = preset };
        // Every special hotkey built here uses F12 alone, so presets can share one key.
        special.Hotkey.Keys = new List<HotkeyKey> { new HotkeyKey { Key = Keys.F12 } };
        return special;
    }

    [Fact]
    public void TwoSpecialHotkeysOnTheSameKeysBothRun()
    {
        using (var app = new TestApp(() =>
        {
            SettingsIO.SpecialHotkeys.Add(Special(new Preset { CkChangeMasterVol = true, MasterVolume = 30 }));
            SettingsIO.SpecialHotkeys.Add(Special(new Preset { CkChangeMasterMute = true, RadMasterVolMute = true }));
        }).Start())
        {
            TestApp.Press("F12");
            TestApp.WaitFor(() => app.Form.Audio.IsMuted());
            // One preset mutes and the other sets 30%, so both effects showing proves both hotkeys
            // ran.
            Assert.Equal(0.3f, app.Level(TestApp.Speakers), 3);
        }
    }

    [Fact]
    public void PresetSetsRaisesOrLowersTheLevelAndMutes()
    {
        Preset preset = new Preset { CkChangeMasterVol = true, MasterVolume = 30, CkChangeMasterMute = true, RadMasterVolMute = true };
        using (var app = new TestApp(() => SettingsIO.SpecialHotkeys.Add(Special(preset))).Start())
        {
            TestApp.Press("F12");
            TestApp.WaitFor(() => app.Form.Audio.IsMuted());
            // Set mode replaces the level: 30 gives 0.3.
            Assert.Equal(0.3f, app.Level(TestApp.Speakers), 3);

            SettingsIO.SpecialHotkeys[0].Preset.MasterVolumeMode = MasterVolumeMode.Increase;
            SettingsIO.SpecialHotkeys[0].Preset.MasterVolume = 10;
            SettingsIO.SpecialHotkeys[0].Preset.RadMasterVolMute = false;
            TestApp.Press("F12");
            TestApp.WaitFor(() => !app.Form.Audio.IsMuted());
            // Increase adds to the current level: 0.3 plus 10 gives 0.4, and the mute setting now
            // unmutes.
            Assert.Equal(0.4f, app.Level(TestApp.Speakers), 3);

            SettingsIO.SpecialHotkeys[0].Preset.MasterVolumeMode = MasterVolumeMode.Decrease;
            SettingsIO.SpecialHotkeys[0].Preset.MasterVolume = 5;
            TestApp.Press("F12");
            // Decrease subtracts: 0.4 minus 5 gives 0.35.
            TestApp.WaitFor(() => Math.Abs(app.Level(TestApp.Speakers) - 0.35f) < 0.001f);
        }
    }

    [Fact]
    public void NumberTypedIntoASpinnerIsTheValueTaken()
    {
        using (var app = new TestApp().Start())
        {
            Func<Func<DecimalSpinner>, string, string, (decimal, string)> type = (find, first, second) => TestApp.Run(() =>
            {
                var spinner = find();
                var box = spinner.Controls.OfType<TextBox>().Single();
                box.SelectAll();
                // The first assignment replaces the whole selected text. The second inserts at the
                // caret, so "2" then "5" reads "25".
                box.SelectedText = first;
                box.SelectedText = second;
                return (spinner.GetCurrentValue(), box.Text);
            });
            // The spinner's value must follow the typed text, not only the text box.
            Assert.Equal((25m, "25"), type(() => (DecimalSpinner)app.Form.Controls.Find("NbVolumeSharpSteps", true).First(), "2", "5"));
            // A spinner that takes negative numbers keeps a typed minus sign.
            Assert.Equal((-5m, "-5"), type(() => app.Form.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().SelectMany(p => p.Controls.OfType<OsdSettingsPanel>()).Single().NbSpacing, "-", "5"));
        }
    }
}
