// Stands in for Windows' volume mixer (SndVol.exe) off Windows: a window that lists the devices and
// app sessions of the stand-in audio state file with their levels, read again every second. The file
// is the one AUDIOSTUB_STATE names, else audio-state.txt beside this program (see that file for the
// format). Built into the program's output as SndVol.exe; TrayUpdater starts it there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

static class SndVol
{
    [STAThread]
    static void Main()
    {
        string path = Environment.GetEnvironmentVariable("AUDIOSTUB_STATE");
        if (string.IsNullOrEmpty(path))
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "audio-state.txt");

        var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        foreach (string column in new[] { "Device / app", "Level", "Muted", "Default for / process", "State" })
            list.Columns.Add(column, 160);
        var form = new Form { Text = "Volume Mixer - " + path, Width = 840, Height = 320 };
        form.Controls.Add(list);

        var timer = new Timer { Interval = 1000 };
        timer.Tick += delegate { Fill(list, path); };
        form.Load += delegate { Fill(list, path); timer.Start(); };
        Application.Run(form);
    }

    static void Fill(ListView list, string path)
    {
        // device <id> | <name> | <volume> | <muted> | <default for> | <state>
        // session <device id> | <process id> | <name> | <volume> | <muted>
        var devices = new List<string[]>();
        var sessions = new List<string[]>();
        foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
        {
            string[] f = line.Trim().Split('|').Select(x => x.Trim()).ToArray();
            if (f[0].StartsWith("device ") && f.Length == 6)
                devices.Add(f);
            else if (f[0].StartsWith("session ") && f.Length == 5)
                sessions.Add(f);
        }

        list.BeginUpdate();
        list.Items.Clear();
        foreach (string[] d in devices)
        {
            list.Items.Add(new ListViewItem(new[] { d[1], Percent(d[2]), d[3], d[4], d[5] }));
            foreach (string[] s in sessions.Where(x => x[0].Substring(8).Trim() == d[0].Substring(7).Trim()))
                list.Items.Add(new ListViewItem(new[] { "    " + s[2], Percent(s[3]), s[4], s[1], "" }));
        }
        list.EndUpdate();
    }

    static string Percent(string scalar)
    {
        float level;
        float.TryParse(scalar, NumberStyles.Float, CultureInfo.InvariantCulture, out level);
        return Math.Round(level * 100) + " %";
    }
}
