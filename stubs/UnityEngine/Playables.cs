// Stand-in for UnityEngine.Playables: a PlayableDirector that keeps its asset, time and state and raises its events; no timeline is evaluated.
using System;
using UnityEngine;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => 0;
    }

    public class PlayableDirector : Behaviour
    {
        public event Action<PlayableDirector> played, paused, stopped;
        public PlayableAsset playableAsset;
        public DirectorWrapMode extrapolationMode = DirectorWrapMode.Hold;
        public double time, initialTime;
        public PlayState state { get; private set; }
        /// <summary>
        /// Play only sets the state and raises played; time never advances here, while Unity's
        /// director advances it each frame.
        /// </summary>
        public void Play() { state = PlayState.Playing; played?.Invoke(this); }
        public void Play(PlayableAsset asset) { playableAsset = asset; time = initialTime; Play(); }
        public void Play(PlayableAsset asset, DirectorWrapMode mode) { extrapolationMode = mode; Play(asset); }
        public void Pause() { state = PlayState.Paused; paused?.Invoke(this); }
        public void Resume() { if (state == PlayState.Paused) { state = PlayState.Playing; played?.Invoke(this); } }
        public void Stop() { bool was = state == PlayState.Playing; state = PlayState.Paused; time = initialTime; if (was) stopped?.Invoke(this); }
    }
}
