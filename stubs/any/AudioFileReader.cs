// Stands in for AudioFileReader of the umbrella NAudio package (which is not served for net48): reads
// a WAV file as 32-bit float samples, handing on to NAudio.Core's WaveFileReader and ToSampleProvider().
using System;
using NAudio.Wave;

public class AudioFileReader : ISampleProvider, IDisposable
{
    private readonly WaveFileReader reader;
    private readonly ISampleProvider samples;

    public AudioFileReader(string fileName)
    {
        reader = new WaveFileReader(fileName);
        samples = reader.ToSampleProvider();
    }

    /// <summary>
    /// 32-bit float at the file's sample rate and channel count.
    /// </summary>
    public WaveFormat WaveFormat
    {
        get { return samples.WaveFormat; }
    }

    public int Read(float[] buffer, int offset, int count)
    {
        return samples.Read(buffer, offset, count);
    }

    public void Dispose()
    {
        reader.Dispose();
    }
}
