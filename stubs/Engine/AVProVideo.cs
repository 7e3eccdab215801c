// Stand-in for the AVPro Video player plug-in: no video is fetched or decoded. Opening prints the
// path; while playing, the current time advances by the frame time times the rate, up to the
// duration, which the host or a test sets.
using System;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public interface IPlaybackControl
    {
        bool IsPlaying();
        bool IsBuffering();
        void Pause();
        void Stop();
        void Seek(float timeMs);
        float GetCurrentTimeMs();
        void SetPlaybackRate(float rate);
        float GetPlaybackRate();
    }

    public interface IPlaybackInfo
    {
        float GetDurationMs();
    }

    public class MediaPlayer : MonoBehaviour, IPlaybackControl, IPlaybackInfo
    {
        public enum FileLocation { AbsolutePathOrURL }

        public float DurationMs = 60000;
        public string VideoPath { get; private set; }
        bool playing;
        float timeMs, rate = 1;

        public IPlaybackControl Control { get { return this; } }
        public IPlaybackInfo Info { get { return this; } }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay)
        {
            Console.WriteLine("video: open " + path);
            VideoPath = path;
            timeMs = 0;
            playing = autoPlay;
            return true;
        }

        public void Play() { playing = true; }

        public void Pause() { playing = false; }

        public void Stop() { playing = false; }

        public bool IsPlaying() { return playing; }

        public bool IsBuffering() { return false; }

        public void Seek(float timeMs) { this.timeMs = Math.Max(0, Math.Min(DurationMs, timeMs)); }

        public float GetCurrentTimeMs() { return timeMs; }

        public void SetPlaybackRate(float rate) { this.rate = rate; }

        public float GetPlaybackRate() { return rate; }

        public float GetDurationMs() { return DurationMs; }

        void Update()
        {
            if (!playing) return;
            timeMs = Math.Min(DurationMs, timeMs + Time.deltaTime * 1000 * rate);
            if (timeMs >= DurationMs) playing = false;
        }
    }
}
