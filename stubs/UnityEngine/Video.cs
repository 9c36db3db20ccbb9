// Stand-in for UnityEngine.Video: a VideoPlayer with no decoder; a video plays for its clip's length (zero when unknown) and raises its events.
using UnityEngine;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public double length;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted, started, loopPointReached;

        bool playing, paused;
        float startTime, elapsedAtPause;
        int startFrame;
        public VideoClip clip;
        public string url = "";
        public RenderTexture targetTexture;
        public bool playOnAwake = true, isLooping;
        public bool isPrepared { get; private set; }
        public double length => clip != null ? clip.length : 0;
        public bool isPaused => playing && paused;
        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (Time.frameCount == startFrame || Time.unscaledTime - startTime < length) return true;
                if (isLooping) { startTime = Time.unscaledTime; loopPointReached?.Invoke(this); return true; }
                playing = false;
                loopPointReached?.Invoke(this);
                return false;
            }
        }
        /// <summary>
        /// Preparing finishes at once and raises prepareCompleted before returning, whereas Unity
        /// prepares asynchronously.
        /// </summary>
        public void Prepare()
        {
            if (isPrepared) return;
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }
        public void Play()
        {
            if (playing && paused) { paused = false; startTime = Time.unscaledTime - elapsedAtPause; return; }
            if (playing) return;
            Prepare();
            playing = true; paused = false; startTime = Time.unscaledTime; startFrame = Time.frameCount;
            started?.Invoke(this);
        }
        public void Stop() { playing = false; paused = false; isPrepared = false; }
    }
}
