using NAudio.Wave;
using System;

/// <summary>
/// Provides the samples of an audio file for playback. It implements NAudio's ISampleProvider
/// and disposes the file reader once the end of the file is reached.
/// </summary>
/// <remarks>
/// Read is called as the audio plays, returning it as an array of floats.
/// </remarks>
public sealed class AudioFileSampleProvider : ISampleProvider
{
    /// <summary>
    /// This provider takes ownership of the reader and disposes it at end of file.
    /// </summary>
    readonly AudioFileReader reader;
    private bool isFinished = false;
    private WaveFormat waveFormat;

    /// <summary>
    /// Initializes a new AudioFileSampleProvider to handle reading audio data.
    /// </summary>
    /// <param name="audioFile">The reader of the audio file to play.</param>
    public AudioFileSampleProvider(AudioFileReader audioFile)
    {
        reader = audioFile;
        // The format is captured now so WaveFormat stays readable after the reader is disposed.
        SetWaveFormat(audioFile.WaveFormat);
    }

    /// <summary>
    /// Reads samples from the audio file and writes them to the buffer.
    /// </summary>
    /// <param name="buffer">The buffer the audio is written to.</param>
    /// <param name="offset">Array Offset</param>
    /// <param name="count">Amount of samples to read</param>
    /// <returns>The number of samples read; <c>0</c> once the end of the file is reached.</returns>
    public int Read(float[] buffer, int offset, int count)
    {
        // Keeps later calls from touching the disposed reader. Playback keeps seeing 0, meaning
        // end of stream.
        if( isFinished )
            return 0;

        var samplesRead = reader.Read(buffer, offset, count);

        // NAudio treats 0 samples as end of stream, so the file is closed exactly once, here.
        if( samplesRead == 0 )
        {
            reader.Dispose();
            isFinished = true;
        }

        return samplesRead;
    }

    public WaveFormat WaveFormat
    {
        get { return waveFormat; }
    }

    private void SetWaveFormat(WaveFormat format)
    {
        waveFormat = format;
    }
}
