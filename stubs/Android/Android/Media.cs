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
        public ToneGenerator(Stream streamType, int volume)
        {
        }

        public bool StartTone(Tone toneType, int durationMs)
        {
            lock (DeviceHost.Tones)
            {
                DeviceHost.Tones.Add("tone " + toneType + " " + durationMs + "ms");
            }
            return true;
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

    /// <summary>Plays nothing audible: keeps the position of a source whose length is taken as 128 kbit/s audio.</summary>
    public partial class MediaPlayer : Java.Lang.Object
    {
        const int BytesPerMillisecond = 16;

        readonly Stopwatch playing = new Stopwatch();
        long length = -1;
        int startPosition;
        bool prepared;

        public event EventHandler Prepared;

        public int Duration
        {
            get { return prepared ? (int)(length / BytesPerMillisecond) : 0; }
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
                length = Length(stream);
            }
        }

        public void SetDataSource(AssetFileDescriptor afd)
        {
            length = afd.Length;
        }

        static long Length(System.IO.Stream stream)
        {
            if (stream.CanSeek)
            {
                return stream.Length;
            }
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return buffer.Length;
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
