using System.Collections.Generic;
using NAudio.Wave;

/// <summary>
/// A whole sound file held in memory as float samples, already scaled by a volume, so it can be
/// played any number of times without reading the file again.
/// </summary>
public sealed class AudioWaveform
{
    private readonly float[] samples = new float[0];
    private readonly WaveFormat waveFormat;

    /// <summary>
    /// Reads the file at once. A file that cannot be read leaves no samples.
    /// </summary>
    /// <param name="path">The sound file.</param>
    /// <param name="volume">The gain, e.g. 0.75f.</param>
    public AudioWaveform(string path, float volume)
    {
        try
        {
            // The provider disposes the reader when it reaches the end of the file.
            var provider = new AudioFileSampleProvider(new AudioFileReader(path));
            var all = new List<float>();
            var buffer = new float[provider.WaveFormat.SampleRate * provider.WaveFormat.Channels];
            int read;
            while ((read = provider.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < read; i++)
                    all.Add(buffer[i] * volume);
            }
            waveFormat = provider.WaveFormat;
            samples = all.ToArray();
        }
        catch { }
    }

    public float[] GetSamples()
    {
        return samples;
    }

    /// <summary>
    /// The format of the samples: 32-bit float at the file's sample rate and channel count.
    /// </summary>
    public WaveFormat GetWaveFormat()
    {
        return waveFormat;
    }
}
