// Stand-in for UnityEngine's ParticleSystem and its modules: the modules write through to the system's settings; no particle is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSubEmitterType { Birth = 0, Collision = 1, Death = 2, Trigger = 3, Manual = 4 }
    public enum ParticleSystemSubEmitterProperties { InheritNothing = 0 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax, curveMultiplier;
            public MinMaxCurve(float constant) : this() { constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public float constant { get => constantMax; set => constantMax = value; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMax;
            public Gradient gradientMax;
            public MinMaxGradient(Color color) : this() { colorMax = color; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public Color color { get => colorMax; set => colorMax = value; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct Burst
        {
            public float time, probability, repeatInterval;
            public MinMaxCurve count;
            public int cycleCount;
            public Burst(float time, MinMaxCurve count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; probability = 1f; }
            public Burst(float time, int count) : this(time, (MinMaxCurve)count) { }
        }

        public struct Particle
        {
            public Vector3 position, velocity;
        }

        public struct EmitParams
        {
            Vector3 m_Position;
            public bool applyShapeToPosition;
            public Vector3 position { get => m_Position; set { m_Position = value; } }
        }

        internal sealed class Settings
        {
            public float duration = 5f;
            public bool loop = true, playOnAwake = true;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public MinMaxCurve startSize = 1f, startSpeed = 5f, startRotation = 0f;
            public MinMaxGradient startColor = Color.white;
            public MinMaxCurve rateOverTime = 10f, rateOverDistance = 0f;
            public List<Burst> bursts = new List<Burst>();
            public Vector3 shapePosition, shapeRotation, shapeScale = Vector3.one;
            public float radius = 1f, angle = 25f, arc = 360f;
            public MinMaxCurve size = 1f;
            public bool noiseEnabled;
            public List<ParticleSystem> subSystems = new List<ParticleSystem>();
            public List<float> subProbabilities = new List<float>();
        }
        internal Settings s = new Settings();

        public struct MainModule
        {
            readonly Settings s;
            internal MainModule(Settings s) { this.s = s; }
            public float duration { get => s.duration; set => s.duration = value; }
            public bool loop { get => s.loop; set => s.loop = value; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.simulationSpace; set => s.simulationSpace = value; }
            public MinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public MinMaxCurve startRotation { get => s.startRotation; set => s.startRotation = value; }
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
        }

        public struct EmissionModule
        {
            readonly Settings s;
            internal EmissionModule(Settings s) { this.s = s; }
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => s.rateOverTime.constant; set => s.rateOverTime.constant = value; }
            public MinMaxCurve rateOverDistance { get => s.rateOverDistance; set => s.rateOverDistance = value; }
            public void SetBurst(int index, Burst burst) { while (s.bursts.Count <= index) s.bursts.Add(new Burst(0f, 0)); s.bursts[index] = burst; }
        }

        public struct ShapeModule
        {
            readonly Settings s;
            internal ShapeModule(Settings s) { this.s = s; }
            public Vector3 position { get => s.shapePosition; set => s.shapePosition = value; }
            public Vector3 rotation { get => s.shapeRotation; set => s.shapeRotation = value; }
            public Vector3 scale { get => s.shapeScale; set => s.shapeScale = value; }
            public float angle { get => s.angle; set => s.angle = value; }
        }

        public struct SizeOverLifetimeModule
        {
            readonly Settings s;
            internal SizeOverLifetimeModule(Settings s) { this.s = s; }
            public MinMaxCurve size { get => s.size; set => s.size = value; }
        }

        public struct NoiseModule
        {
            readonly Settings s;
            internal NoiseModule(Settings s) { this.s = s; }
            public bool enabled { get => s.noiseEnabled; set => s.noiseEnabled = value; }
        }

        public struct SubEmittersModule
        {
            readonly Settings s;
            internal SubEmittersModule(Settings s) { this.s = s; }
            public ParticleSystem GetSubEmitterSystem(int index) => index >= 0 && index < s.subSystems.Count ? s.subSystems[index] : null;
            public void SetSubEmitterEmitProbability(int index, float p) { if (index >= 0 && index < s.subProbabilities.Count) s.subProbabilities[index] = p; }
            /// <summary>
            /// The type and properties arguments are dropped; only the system and a probability of
            /// 1 are kept. Unity records both with the sub-emitter.
            /// </summary>
            public void AddSubEmitter(ParticleSystem subEmitter, ParticleSystemSubEmitterType type, ParticleSystemSubEmitterProperties properties) { s.subSystems.Add(subEmitter); s.subProbabilities.Add(1f); }
        }

        bool paused;
        public MainModule main => new MainModule(s);
        public EmissionModule emission => new EmissionModule(s);
        public ShapeModule shape => new ShapeModule(s);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(s);
        public NoiseModule noise => new NoiseModule(s);
        public SubEmittersModule subEmitters => new SubEmittersModule(s);
        public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
        public float time { get; set; }
        /// <summary>
        /// isPlaying is always false here, even right after Play, whereas Unity reports true while
        /// the system plays.
        /// </summary>
        public bool isPlaying => false;
        public bool isPaused => paused;

        IEnumerable<ParticleSystem> Tree(bool withChildren)
        {
            yield return this;
            if (!withChildren) yield break;
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }
        /// <summary>
        /// Play only clears the paused flag and starts no emission or simulation, unlike Unity,
        /// where Play starts the system emitting particles.
        /// </summary>
        public void Play(bool withChildren = true) { foreach (var p in Tree(withChildren)) p.paused = false; }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { foreach (var p in Tree(withChildren)) { p.paused = false; p.time = 0f; } }
        public void Pause(bool withChildren = true) { foreach (var p in Tree(withChildren)) p.paused = true; }
        public void Clear(bool withChildren = true) { }
        /// <summary>
        /// IsAlive is always false here, whereas Unity returns true while the system is emitting or
        /// has live particles.
        /// </summary>
        public bool IsAlive(bool withChildren = true) => false;
        /// <summary>
        /// Emit ignores its arguments and makes no particles, whereas Unity emits count particles
        /// with the given parameters.
        /// </summary>
        public void Emit(EmitParams emitParams, int count) { }
        /// <summary>
        /// GetParticles always returns 0 and leaves the array untouched, whereas Unity copies the
        /// live particles into it and returns how many it copied.
        /// </summary>
        public int GetParticles(Particle[] particles) => 0;
        public void SetParticles(Particle[] particles, int size) { }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
