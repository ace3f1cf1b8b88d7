// Stands in for NAudio.Wasapi's WasapiOut (shared-mode output to a Windows audio device) off Windows.
// Play reads the provider on a thread, one latency period at a time in real time, and appends what
// it read (after Volume) to a WAV file per device beside the state file:
// <state dir>/<device id, with <>:"/\|?* and control characters as _>.wav, in the provider's format
// (32-bit float when it is fed a sample provider). The header is kept valid after each append; a file
// of another format is started over. Blocks that are all zeros are not appended, so a mixer that runs
// all the time does not grow the file with silence.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NAudio.CoreAudioApi;

namespace NAudio.Wave
{
    public class WasapiOut : IWavePlayer
    {
        private static readonly object fileLock = new object();

        private readonly string wavPath;
        private readonly int latency;
        private readonly SynchronizationContext syncContext;
        private IWaveProvider source;
        private Thread playThread;
        private volatile PlaybackState playbackState;

        public WasapiOut(MMDevice device, AudioClientShareMode shareMode, bool useEventSync, int latency)
        {
            string name = new string(device.ID.Select(c => c < ' ' || "<>:\"/\\|?*".IndexOf(c) >= 0 ? '_' : c).ToArray());
            wavPath = Path.Combine(Path.GetDirectoryName(device.Owner.FilePath), name + ".wav");
            this.latency = latency;
            syncContext = SynchronizationContext.Current;
            Volume = 1;
        }

        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public PlaybackState PlaybackState
        {
            get { return playbackState; }
        }

        public WaveFormat OutputWaveFormat
        {
            get { return source?.WaveFormat; }
        }

        public float Volume { get; set; }

        public void Init(IWaveProvider waveProvider)
        {
            source = waveProvider;
        }

        public void Play()
        {
            if (playbackState == PlaybackState.Playing)
                return;
            bool start = playbackState == PlaybackState.Stopped;
            playbackState = PlaybackState.Playing;
            if (start)
            {
                playThread = new Thread(PlayThread) { IsBackground = true, Name = "WasapiOut" };
                playThread.Start();
            }
        }

        public void Pause()
        {
            if (playbackState == PlaybackState.Playing)
                playbackState = PlaybackState.Paused;
        }

        public void Stop()
        {
            if (playbackState == PlaybackState.Stopped)
                return;
            playbackState = PlaybackState.Stopped;
            playThread.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        private void PlayThread()
        {
            Exception error = null;
            try
            {
                int bytes = source.WaveFormat.ConvertLatencyToByteSize(latency);
                byte[] buffer = new byte[bytes];
                Stopwatch clock = Stopwatch.StartNew();
                long periods = 0;
                while (playbackState != PlaybackState.Stopped)
                {
                    if (playbackState == PlaybackState.Playing)
                    {
                        int read = source.Read(buffer, 0, bytes);
                        // As on Windows, a provider that ends its stream stops the playback.
                        if (read == 0)
                            break;
                        ApplyVolume(buffer, read);
                        if (buffer.Take(read).Any(b => b != 0))
                            Append(buffer, read);
                    }
                    periods++;
                    long wait = periods * latency - clock.ElapsedMilliseconds;
                    if (wait > 0)
                        Thread.Sleep((int)wait);
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            playbackState = PlaybackState.Stopped;

            EventHandler<StoppedEventArgs> handler = PlaybackStopped;
            if (handler == null)
                return;
            if (syncContext == null)
                handler(this, new StoppedEventArgs(error));
            else
                syncContext.Post(_ => handler(this, new StoppedEventArgs(error)), null);
        }

        private void ApplyVolume(byte[] buffer, int count)
        {
            if (Volume == 1 || source.WaveFormat.Encoding != WaveFormatEncoding.IeeeFloat)
                return;
            float[] samples = new float[count / 4];
            Buffer.BlockCopy(buffer, 0, samples, 0, samples.Length * 4);
            for (int i = 0; i < samples.Length; i++)
                samples[i] *= Volume;
            Buffer.BlockCopy(samples, 0, buffer, 0, samples.Length * 4);
        }

        private void Append(byte[] buffer, int count)
        {
            // RIFF size, WAVE, fmt chunk, data size; the two sizes are 0 here.
            var headerStream = new MemoryStream();
            var writer = new BinaryWriter(headerStream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(0);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            source.WaveFormat.Serialize(writer);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(0);
            byte[] header = headerStream.ToArray();

            lock (fileLock)
            {
                using (var file = new FileStream(wavPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    byte[] existing = new byte[header.Length];
                    bool sameFormat = file.Read(existing, 0, header.Length) == header.Length
                        && existing.Skip(8).Take(header.Length - 12).SequenceEqual(header.Skip(8).Take(header.Length - 12));
                    if (!sameFormat)
                    {
                        file.SetLength(0);
                        file.Write(header, 0, header.Length);
                    }
                    file.Seek(0, SeekOrigin.End);
                    file.Write(buffer, 0, count);

                    var sizes = new BinaryWriter(file);
                    file.Seek(4, SeekOrigin.Begin);
                    sizes.Write((int)(file.Length - 8));
                    file.Seek(header.Length - 4, SeekOrigin.Begin);
                    sizes.Write((int)(file.Length - header.Length));
                    sizes.Flush();
                }
            }
        }
    }
}
