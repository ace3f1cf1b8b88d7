using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;
using NAudio.Wave;
using Xunit;

/// <summary>
/// The program's own audio code on the stand-in devices: outside changes, device state, the tick
/// sound and presets on another device.
/// </summary>
public class AudioTests
{
    [Fact]
    public void StepAfterAnOutsideChangeStartsFromTheOutsideLevel()
    {
        using (var app = new TestApp(() =>
        {
            SettingsIO.HkVolumeIncrease = TestApp.Keys(HotkeysConstants.KHkVolumeIncrease, Keys.F5);
            SettingsIO.VolumeBehaviours[TestApp.Speakers] = new VolumeBehaviourSettings { NbVolumeSharpSteps = 5 };
        }).Start())
        {
            // The speakers start at 0.5. Field 2 set to 0.7 must be picked up first, which the
            // wait checks as 70. One sharp step of 5 then gives 0.75, where a stale level would
            // give 0.55.
            app.EditState(TestApp.Speakers, 2, "0.7");
            TestApp.WaitFor(() => app.Form.Audio.MasterVolume() == 70m && app.Form.VolumeSlider.GetValue() == 70);
            TestApp.Press("F5");
            TestApp.WaitFor(() => Math.Abs(app.Level(TestApp.Speakers) - 0.75f) < 0.001f);
        }
    }

    [Fact]
    public void DeviceLeavingTheActiveStateLeavesTheDevices()
    {
        using (var app = new TestApp().Start())
        {
            app.EditState(TestApp.Headphones, 5, "unplugged");
            // Waiting on both maps checks that the tick sound drops the device along with Audio.
            // Setting field 5 back to active must then bring back the second entry.
            TestApp.WaitFor(() => !app.Form.Audio.Devices.ContainsKey(TestApp.Headphones) && !app.Form.Audio.TickSound.Devices.ContainsKey(TestApp.Headphones));
            Assert.Single(app.Form.DeviceEntries);
            app.EditState(TestApp.Headphones, 5, "active");
            TestApp.WaitFor(() => app.Form.Audio.Devices.ContainsKey(TestApp.Headphones) && app.Form.DeviceEntries.Count == 2);
        }
    }

    [Fact]
    public void TickPlaysTheScaledSoundOncePerTickOnTheDefaultDevice()
    {
        string tick = Path.GetTempFileName() + ".wav";
        // 2000 floats at 0.5 in a stereo format are 1000 frames, and tick volume 50 should play
        // each sample at 0.25.
        using (var writer = new WaveFileWriter(tick, WaveFormat.CreateIeeeFloatWaveFormat(44100, 2)))
            writer.WriteSamples(Enumerable.Repeat(0.5f, 2000).ToArray(), 0, 2000);
        using (var app = new TestApp(() =>
        {
            SettingsIO.CkTickSoundEnabled = true;
            SettingsIO.TbTickSoundFilePath = tick;
            SettingsIO.TrackTickSoundVolume = 50;
        }).Start())
        {
            TestApp.Run(() => app.Form.Audio.TickSound.PlayTick(null));
            Thread.Sleep(400);
            TestApp.Run(() => app.Form.Audio.TickSound.PlayTick(null));
            Thread.Sleep(600);
            string output = Path.Combine(app.Folder, TestApp.Speakers.Replace(':', '_') + ".wav");
            using (var reader = new WaveFileReader(output))
            {
                var samples = new float[reader.SampleCount * reader.WaveFormat.Channels];
                int read = reader.ToSampleProvider().Read(samples, 0, samples.Length);
                // Two ticks of 2000 samples give exactly 4000 samples at 0.25. Zeros are allowed,
                // because only wholly silent blocks are skipped, but any other non-zero value
                // fails.
                Assert.Equal(4000, samples.Take(read).Count(s => Math.Abs(s - 0.25f) < 0.0001f));
                Assert.Equal(0, samples.Take(read).Count(s => s != 0 && Math.Abs(s - 0.25f) >= 0.0001f));
            }
            // No headphones file shows that the tick went only to the default device.
            Assert.False(File.Exists(Path.Combine(app.Folder, TestApp.Headphones.Replace(':', '_') + ".wav")));
        }
    }

    [Fact]
    public void PresetOnAnotherDeviceSetsThatDevicesLevelAndMute()
    {
        using (var app = new TestApp(() =>
        {
            // The preset switches to the headphones at 40 and muted, while the speakers must keep
            // 0.5 and stay unmuted.
            var special = new SpecialHotkey { CkSpcRunPreset = true, Preset = new Preset { CkSwitchDevice = true, SwitchToDeviceId = TestApp.Headphones, CkChangeMasterVol = true, MasterVolume = 40, CkChangeMasterMute = true, RadMasterVolMute = true } };
            special.Hotkey.Keys.Add(new HotkeyKey { Key = Keys.F12 });
            SettingsIO.SpecialHotkeys.Add(special);
        }).Start())
        {
            TestApp.Press("F12");
            TestApp.WaitFor(() => app.Form.Audio.DefaultDeviceId == TestApp.Headphones);
            Assert.Equal(0.4f, app.Level(TestApp.Headphones), 3);
            Assert.True(app.Muted(TestApp.Headphones));
            Assert.Equal(0.5f, app.Level(TestApp.Speakers), 3);
            Assert.False(app.Muted(TestApp.Speakers));
        }
    }

    [Fact]
    public void DeviceListFollowsTheDefaultOfTheUsedRoleAndFallsBackWhenItIsDisabled()
    {
        using (var app = new TestApp(() => SettingsIO.DeviceRole = 1).Start())
        {
            Func<string> listed = () => (app.Form.OutputDeviceSelector.SelectedItem as DDSoundOuputDeviceEntry)?.ID;
            // Moves all three roles from the speakers' line to the headphones' line, where '-'
            // marks a device with no role.
            File.WriteAllText(app.StatePath, File.ReadAllText(app.StatePath).Replace("0.5 | false | console,multimedia,communications", "0.5 | false | -").Replace("0.3 | false | -", "0.3 | false | console,multimedia,communications"));
            TestApp.WaitFor(() => app.Form.Audio.DefaultDeviceId == TestApp.Headphones && listed() == TestApp.Headphones);
            // Disabling the headphones leaves the role without its default, so both the default
            // and the selector must fall back to the speakers.
            app.EditState(TestApp.Headphones, 5, "disabled");
            TestApp.WaitFor(() => app.Form.Audio.DefaultDeviceId == TestApp.Speakers && listed() == TestApp.Speakers);
        }
    }

    [Fact]
    public void AppSessionEndedOutsideLeavesTheOsdRows()
    {
        using (var app = new TestApp(() =>
        {
            SettingsIO.HkVolumeIncrease = TestApp.Keys(HotkeysConstants.KHkVolumeIncrease, Keys.F5);
            SettingsIO.OSDVolumeSettings.OSDVisuals.NbHideIn = 5000;
        }).Start())
        {
            TestApp.Press("F5");
            TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 1 && app.OsdVisible);
            // Removing the speakers' session lines ends the app session from outside, and both the
            // OSD rows and the session map must empty.
            File.WriteAllLines(app.StatePath, File.ReadAllLines(app.StatePath).Where(line => !line.StartsWith("session " + TestApp.Speakers)));
            TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 0 && app.Form.Osd.AppSessions.Count == 0);
        }
    }

    [Fact]
    public void EnumeratorGivesTheDefaultDeviceOfEachRoleAndThrowsForAnUnknownId()
    {
        using (var app = new TestApp())
        {
            app.EditState(TestApp.Speakers, 4, "console,multimedia");
            app.EditState(TestApp.Headphones, 4, "communications");
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            Func<object, string> id = wrapper =>
            {
                // The wrapper's only non-public instance field holds the StandInEndpoint, whose
                // public Id is read.
                object endpoint = wrapper.GetType().GetFields(flags).Single().GetValue(wrapper);
                return (string)endpoint.GetType().GetField("Id").GetValue(endpoint);
            };
            var enumerator = new AudioDeviceEnumerator();
            Assert.Equal(TestApp.Speakers, id(enumerator.GetDevice(AudioStateInfo.Render, AudioRole.Console)));
            Assert.Equal(TestApp.Speakers, id(enumerator.GetDevice(AudioStateInfo.Render, DeviceRole2.Multimedia)));
            Assert.Equal(TestApp.Headphones, id(enumerator.GetDevice(AudioStateInfo.Render, AudioRole.Communications)));
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => enumerator.GetDevice("unknown"));
        }
    }

    [Theory]
    [InlineData(System.Runtime.InteropServices.VarEnum.VT_I1, (sbyte)-2)]
    [InlineData(System.Runtime.InteropServices.VarEnum.VT_INT, 100000)]
    public void PropertyValueReadsItsTypesWidth(System.Runtime.InteropServices.VarEnum type, object expected)
    {
        // The value fields overlap, so the 32-bit field holds the bytes every type reads.
        object value = new VariantValue();
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        typeof(VariantValue).GetField("vt", flags).SetValue(value, (short)type);
        // -2 stored as an int is 0xFFFFFFFE, so VT_I1 must read only the low byte 0xFE as sbyte
        // -2. VT_INT reads all 32 bits as 100000.
        typeof(VariantValue).GetField("lVal", flags).SetValue(value, Convert.ToInt32(expected));
        // Assert.Equal on objects also compares types, so a boxed int -2 would not match the
        // sbyte.
        Assert.Equal(expected, ((VariantValue)value).GetValue());
    }
}
