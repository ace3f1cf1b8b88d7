/*
 * Plays an AudioWaveform's sample array once through NAudio: each Read copies the next slice,
 * advances the position, and returns fewer than requested near the end and zero after it.
 */
using System;
using NAudio.Wave;

public sealed class BufferSampleProvider : ISampleProvider
{
    private readonly AudioWaveform _source;
    private long _position;

    public BufferSampleProvider(AudioWaveform source)
    {
        _source = source;
    }

    public int Read(float[] buffer, int offset, int count)
    {
        var pos = Math.Min(_source.GetSamples().Length - _position, count);
        Array.Copy(_source.GetSamples(), _position, buffer, offset, pos);
        _position += pos;
        return (int)pos;
    }

    public WaveFormat WaveFormat { get { return _source.GetWaveFormat(); } }
}
