// Stand-in for Mono.Android (Android.Media): ToneGenerator (into DeviceHost.Tones) and a MediaPlayer over the source's bytes.
using System;
using System.Diagnostics;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;

namespace Android.Media
{
    public enum Stream
    {
        System = 1,
        Music = 3
    }

    public enum Tone
    {
        CdmaAbbrIntercept = 37,
        CdmaAbbrAlert = 97
    }

    public partial class ToneGenerator : Java.Lang.Object
    {
        public const int MaxVolume = 100;

        public ToneGenerator(Stream streamType, int volume)
        {
        }

        /// <summary>
        /// This only records the tone and its duration in DeviceHost.Tones and returns true.
        /// Android's ToneGenerator actually sounds the tone on the given stream, and this stub's
        /// constructor also ignores the stream and volume.
        /// </summary>
        public bool StartTone(Tone toneType, int durationMs)
        {
            lock (DeviceHost.Tones)
            {
                DeviceHost.Tones.Add("tone " + toneType + " " + durationMs + "ms");
            }
            return true;
        }

        public void Release()
        {
        }
    }

    [Flags]
    public enum AudioFlags
    {
        None = 0
    }

    /// <summary>Nothing is heard here, so the attributes change nothing.</summary>
    public sealed partial class AudioAttributes : Java.Lang.Object
    {
        AudioAttributes()
        {
        }

        public partial class Builder : Java.Lang.Object
        {
            public Builder SetFlags(AudioFlags flags)
            {
                return this;
            }

            public Builder SetLegacyStreamType(Stream streamType)
            {
                return this;
            }

            public AudioAttributes Build()
            {
                return new AudioAttributes();
            }
        }
    }

    /// <summary>
    /// Plays nothing audible: keeps the position of a source whose length is played at the bitrate of its
    /// MPEG audio frame header (128 kbit/s without one).
    /// </summary>
    public partial class MediaPlayer : Java.Lang.Object
    {
        static readonly int[] Mpeg1Layer3 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        static readonly int[] Mpeg2Layer3 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };

        readonly Stopwatch playing = new Stopwatch();
        long length = -1;
        double bytesPerMillisecond;
        int startPosition;
        bool prepared;

        public event EventHandler Prepared;

        /// <summary>Stand-in only: what the player was given to play (the device prints it).</summary>
        public string Source { get; private set; }

        public int Duration
        {
            get { return prepared ? (int)(length / bytesPerMillisecond) : 0; }
        }

        public int CurrentPosition
        {
            get { return (int)Math.Min(Duration, startPosition + playing.ElapsedMilliseconds); }
        }

        public bool IsPlaying
        {
            get { return playing.IsRunning && CurrentPosition < Duration; }
        }

        public void Reset()
        {
            playing.Reset();
            length = -1;
            startPosition = 0;
            prepared = false;
            Source = null;
            DeviceHost.Players.Remove(this);
        }

        public void SetAudioAttributes(AudioAttributes attributes)
        {
        }

        public void SetDataSource(Context context, Android.Net.Uri uri)
        {
            using (var stream = ContentResolver.OpenStream(uri))
            {
                if (stream == null)
                {
                    throw new Java.IO.IOException("setDataSource failed: " + uri);
                }
                Read(stream, uri.ToString());
            }
        }

        public void SetDataSource(AssetFileDescriptor afd)
        {
            using (var stream = afd.CreateInputStream())
            {
                Read(stream, "asset");
            }
        }

        void Read(System.IO.Stream stream, string source)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            byte[] bytes = buffer.ToArray();
            length = bytes.Length;
            bytesPerMillisecond = 16;
            if (length > 2 && bytes[0] == 0xFF && (bytes[1] & 0xE6) == 0xE2)
            {
                bytesPerMillisecond = ((bytes[1] & 0x08) != 0 ? Mpeg1Layer3 : Mpeg2Layer3)[bytes[2] >> 4] / 8.0;
            }
            Source = source;
            DeviceHost.Players.Add(this);
        }

        public void Prepare()
        {
            if (length < 0)
            {
                throw new Java.Lang.IllegalStateException("prepare called in state without a data source");
            }
            prepared = true;
        }

        public void PrepareAsync()
        {
            // Preparation runs synchronously on the calling thread and only the Prepared event is
            // posted, whereas Android prepares in the background.
            Prepare();
            Looper.Post(() => Prepared?.Invoke(this, EventArgs.Empty));
        }

        public void Start()
        {
            if (CurrentPosition >= Duration)
            {
                startPosition = 0;
                playing.Reset();
            }
            playing.Start();
        }

        public void Pause()
        {
            startPosition = CurrentPosition;
            playing.Reset();
        }

        public void Stop()
        {
            // Stop here is just Pause, so a later Start resumes playback. On Android a stopped
            // MediaPlayer must be prepared again before Start.
            Pause();
        }

        public void SeekTo(int msec)
        {
            bool wasPlaying = playing.IsRunning;
            startPosition = Math.Max(0, Math.Min(msec, Duration));
            playing.Reset();
            if (wasPlaying)
            {
                playing.Start();
            }
        }

        public void Release()
        {
            Reset();
        }
    }
}
