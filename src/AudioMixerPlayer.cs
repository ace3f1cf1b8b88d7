using System;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

/// <summary>
/// One output per device that keeps playing a mixer, so every sound added to it starts at once and
/// overlaps the ones still playing instead of waiting for them.
/// </summary>
public sealed class AudioMixerPlayer : IDisposable
{
    private readonly WasapiOut output;
    private readonly MixingSampleProvider mixer;

    /// <summary>
    /// Opens the device in shared mode and starts the mixer.
    /// </summary>
    /// <param name="device">The output device.</param>
    /// <param name="sampleRate">The mixer's sample rate.</param>
    /// <param name="channels">The mixer's channel count.</param>
    /// <param name="latency">The output latency in milliseconds.</param>
    public AudioMixerPlayer(MMDevice device, int sampleRate, int channels, int latency)
    {
        // ReadFully makes the mixer return silence while it has no input, so the output never
        // reaches the end of its stream and stops.
        mixer = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channels));
        mixer.ReadFully = true;

        output = new WasapiOut(device, AudioClientShareMode.Shared, true, latency);
        output.Init(mixer);
        output.Play();
    }

    /// <summary>
    /// Plays the sound once from the start. The mixer drops it when it ends.
    /// </summary>
    /// <param name="sound">The sound.</param>
    public void PlayStream(AudioWaveform sound)
    {
        ISampleProvider input = new BufferSampleProvider(sound);

        // The mixer takes only inputs of its own channel count and sample rate.
        if (input.WaveFormat.Channels == 1 && mixer.WaveFormat.Channels == 2)
            input = input.ToStereo();
        else if (input.WaveFormat.Channels == 2 && mixer.WaveFormat.Channels == 1)
            input = input.ToMono();
        if (input.WaveFormat.SampleRate != mixer.WaveFormat.SampleRate)
            input = new WdlResamplingSampleProvider(input, mixer.WaveFormat.SampleRate);

        mixer.AddMixerInput(input);
    }

    /// <summary>
    /// Stops the output and releases it.
    /// </summary>
    public void Dispose()
    {
        output.Dispose();
    }
}
