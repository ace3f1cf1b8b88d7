using System;
using System.Diagnostics;
using System.IO;

public static class TrayUpdater
{
    /// <summary>
    /// Opens Windows' volume mixer. Where the system has none, the SndVol.exe beside the program
    /// is started instead.
    /// </summary>
    public static void OpenVolumeMixer()
    {
        string mixer = Path.Combine(Environment.SystemDirectory, "SndVol.exe");
        if (!File.Exists(mixer))
            mixer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SndVol.exe");
        Process.Start(mixer);
    }
}
