using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;
using Xunit;

/// <summary>
/// The OSD's colours and rows, hotkey recording, and the message box.
/// </summary>
public class OsdAndDialogTests
{
    [Fact]
    public void PaletteTakesTheCustomColourOnlyWhenItsSwitchIsOn()
    {
        using (new TestApp())
        {
            OSDColors colors = SettingsIO.OSDVolumeSettings.OSDVisuals.OSDColors;
            colors.ColTxt = Color.Red;
            Color dark = ColorPalette.GetTextColor();
            Assert.NotEqual(Color.Red.ToArgb(), dark.ToArgb());
            colors.ColorTheme = ColorTheme.Light;
            Assert.NotEqual(dark.ToArgb(), ColorPalette.GetTextColor().ToArgb());
            colors.CkColTxt = true;
            Assert.Equal(Color.Red.ToArgb(), ColorPalette.GetTextColor().ToArgb());
            colors.CkColBgWindow = true;
            colors.ColBgWindow = Color.Blue;
            Assert.Equal(Color.FromArgb(40, Color.Blue).ToArgb(), ColorPalette.ij(40).ToArgb());
        }
    }

    [Fact]
    public void OsdWithACustomIconColourTintsTheIcon()
    {
        using (var app = new TestApp(() =>
        {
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
            SettingsIO.OSDVolumeSettings.OSDVisuals.NbHideIn = 5000;
        }).Start())
        {
            TestApp.Press("F5");
            TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 1);
            AudioSessionInfo changed = TestApp.Run(() => app.Form.Osd.AppSessions.Values.Single());
            // A second app, seen later, so it sorts first while nothing is highlighted.
            var other = new AudioSessionInfo();
            other.SetSessionId("s-other");
            other.SetDisplayName("s-other");
            other.SetProcessId(long.MaxValue);
            other.SetVolumeControl(changed.GetVolumeControl());
            Func<string> firstRow = () => app.Form.Osd.AppTracks.First().Value.appSession.GetSessionId();
            Action show = () =>
            {
                TestApp.Run(() => app.Form.Osd.UpdateOsdState(false, true));
                TestApp.Run(() => app.Form.Osd.Show((50, false), false, false, false));
                TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 2 && app.OsdVisible);
            };
            TestApp.Run(() => app.Form.Osd.AppSessions.Add(other.GetSessionId(), other));
            show();
            Assert.Equal("s-other", TestApp.Run(firstRow));

            string[] lines = System.IO.File.ReadAllLines(app.StatePath);
            for (int i = 0; i < lines.Length; i++)
                if (lines[i].StartsWith("session " + TestApp.Speakers) && lines[i].Contains("| 1 |"))
                    lines[i] = lines[i].Replace("| 0.8 |", "| 0.6 |");
            System.IO.File.WriteAllLines(app.StatePath, lines);
            TestApp.WaitFor(() => changed.GetIsHighlighted());
            show();
            Assert.Equal(changed.GetSessionId(), TestApp.Run(firstRow));
        }
    }

    [Fact]
    public void ClosingTheOsdStopsARunningAppVolumeRepeat()
    {
        using (var app = new TestApp(() =>
        {
            SettingsIO.HkVolumeIncrease = TestApp.Keys(HotkeysConstants.KHkVolumeIncrease, Keys.F5);
            SettingsIO.VolumeBehaviours[TestApp.Speakers] = new VolumeBehaviourSettings { VolumeBehaviourMode = VolumeBehaviourMode.Smooth, NbVolumeSmoothSteps = 1, NbVolumeSmoothInterval = 100 };
            SettingsIO.OSDVolumeSettings.OSDVisuals.NbHideIn = 5000;
        }).Start())
        {
            Func<float> appVolume = () => app.Form.Osd.AppSessions.Values.Single().GetVolumeControl().Volume;
            TestApp.Press("F5");
            TestApp.WaitFor(() => app.Form.Osd.AppTracks.Count == 1 && app.OsdVisible);
            TestApp.Press("Down");
            TestApp.Press("Down");
            TestApp.WaitFor(() => app.Form.Osd.SelectedIndex == 0);
            TestApp.Xdotool("keydown Left");
            try
            {
                Thread.Sleep(500);
                Assert.True(TestApp.Run(appVolume) < 0.77f);
                TestApp.Run(() => app.Form.Osd.UpdateOsdState(false, true));
                float stopped = TestApp.Run(appVolume);
                Thread.Sleep(500);
                Assert.Equal(stopped, TestApp.Run(appVolume));
            }
            finally
            {
                TestApp.Xdotool("keyup Left");
            }
        }
    }

    [Fact]
    public void HotkeyIsRecordedFromTheMouseSideButtons()
    {
        Hotkey recorded = null;
        var filter = new HotkeyMessageFilter();
        filter.AddHandler(hk => recorded = hk);
        var message = Message.Create(IntPtr.Zero, 0x020B, new IntPtr(2 << 16), IntPtr.Zero);
        filter.PreFilterMessage(ref message);
        Assert.Equal("XButton2", WinApi.HotkeyToString(recorded));
        message = Message.Create(IntPtr.Zero, 0x020B, new IntPtr(1 << 16), IntPtr.Zero);
        filter.PreFilterMessage(ref message);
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
            var thread = new Thread(() => result = MessageBoxHelper.ShowMessage("s-text", "s-caption", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Form box = null;
            TestApp.WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null);
            Thread.Sleep(500);
            Rectangle bounds = (Rectangle)box.Invoke(new Func<Rectangle>(() => box.Bounds));
            TestApp.Xdotool("mousemove " + (bounds.X + bounds.Width / 2) + " " + (bounds.Y + 10));
            Thread.Sleep(300);
            TestApp.Xdotool("key " + key);
            Assert.True(thread.Join(5000));
            Assert.Equal(expected, result);
        }
    }
}
