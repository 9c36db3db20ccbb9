// Stand-in for UnityEngine's ParticleSystem and its modules: the modules write through to the system's settings; no particle is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12 }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax, curveMultiplier;
            public AnimationCurve curveMin, curveMax;
            public MinMaxCurve(float constant) : this() { constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }
            public float constant { get => constantMax; set => constantMax = value; }
            public AnimationCurve curve { get => curveMax; set => curveMax = value; }
            public float Evaluate(float time, float lerp = 1f) => mode switch
            {
                ParticleSystemCurveMode.Constant => constantMax,
                ParticleSystemCurveMode.TwoConstants => Mathf.Lerp(constantMin, constantMax, lerp),
                ParticleSystemCurveMode.Curve => (curveMax?.Evaluate(time) ?? 0f) * curveMultiplier,
                _ => Mathf.Lerp(curveMin?.Evaluate(time) ?? 0f, curveMax?.Evaluate(time) ?? 0f, lerp) * curveMultiplier,
            };
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public Gradient gradientMax;
            public MinMaxGradient(Color color) : this() { colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public Color color { get => colorMax; set => colorMax = value; }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct Burst
        {
            public float time, probability, repeatInterval;
            public MinMaxCurve count;
            public int cycleCount;
            public Burst(float time, short count) : this(time, (MinMaxCurve)count) { }
            public Burst(float time, MinMaxCurve count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; probability = 1f; }
            public Burst(float time, int count) : this(time, (MinMaxCurve)count) { }
        }

        public struct Particle
        {
            public Vector3 position, velocity;
            public float startLifetime, rotation, angularVelocity, startSize;
            public Color32 startColor;
        }

        public struct EmitParams
        {
            Vector3 m_Position;
            public Vector3 velocity;
            public float startSize, startLifetime, rotation;
            public Color32 startColor;
            public bool applyShapeToPosition;
            public Vector3 position { get => m_Position; set { m_Position = value; } }
        }

        internal sealed class Settings
        {
            public float duration = 5f, startDelay, gravityModifier, simulationSpeed = 1f;
            public bool loop = true, playOnAwake = true, prewarm;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public MinMaxCurve startSize = 1f, startSpeed = 5f, startLifetime = 5f, startRotation = 0f;
            public MinMaxGradient startColor = Color.white;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f, rateOverDistance = 0f;
            public List<Burst> bursts = new List<Burst>();
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public Vector3 shapePosition, shapeRotation, shapeScale = Vector3.one;
            public float radius = 1f, angle = 25f, arc = 360f;
            public bool sizeEnabled;
            public MinMaxCurve size = 1f;
            public float sizeMultiplier = 1f;
            public bool noiseEnabled;
            public MinMaxCurve noiseStrength = 1f;
            public float noiseFrequency = 0.5f;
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
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public bool prewarm { get => s.prewarm; set => s.prewarm = value; }
            public MinMaxCurve startDelay { get => s.startDelay; set => s.startDelay = value.constant; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.simulationSpace; set => s.simulationSpace = value; }
            public MinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public MinMaxCurve startRotation { get => s.startRotation; set => s.startRotation = value; }
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
            public MinMaxCurve gravityModifier { get => s.gravityModifier; set => s.gravityModifier = value.constant; }
        }

        public struct EmissionModule
        {
            readonly Settings s;
            internal EmissionModule(Settings s) { this.s = s; }
            public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => s.rateOverTime.constant; set => s.rateOverTime.constant = value; }
            public MinMaxCurve rateOverDistance { get => s.rateOverDistance; set => s.rateOverDistance = value; }
            public void SetBurst(int index, Burst burst) { while (s.bursts.Count <= index) s.bursts.Add(new Burst(0f, 0)); s.bursts[index] = burst; }
        }

        public struct ShapeModule
        {
            readonly Settings s;
            internal ShapeModule(Settings s) { this.s = s; }
            public bool enabled { get => s.shapeEnabled; set => s.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => s.shapeType; set => s.shapeType = value; }
            public Vector3 position { get => s.shapePosition; set => s.shapePosition = value; }
            public Vector3 rotation { get => s.shapeRotation; set => s.shapeRotation = value; }
            public Vector3 scale { get => s.shapeScale; set => s.shapeScale = value; }
            public float radius { get => s.radius; set => s.radius = value; }
            public float angle { get => s.angle; set => s.angle = value; }
            public float arc { get => s.arc; set => s.arc = value; }
        }

        public struct SizeOverLifetimeModule
        {
            readonly Settings s;
            internal SizeOverLifetimeModule(Settings s) { this.s = s; }
            public bool enabled { get => s.sizeEnabled; set => s.sizeEnabled = value; }
            public MinMaxCurve size { get => s.size; set => s.size = value; }
            public float sizeMultiplier { get => s.sizeMultiplier; set => s.sizeMultiplier = value; }
        }

        public struct NoiseModule
        {
            readonly Settings s;
            internal NoiseModule(Settings s) { this.s = s; }
            public bool enabled { get => s.noiseEnabled; set => s.noiseEnabled = value; }
            public MinMaxCurve strength { get => s.noiseStrength; set => s.noiseStrength = value; }
            public float frequency { get => s.noiseFrequency; set => s.noiseFrequency = value; }
        }

        public struct SubEmittersModule
        {
            readonly Settings s;
            internal SubEmittersModule(Settings s) { this.s = s; }
            public ParticleSystem GetSubEmitterSystem(int index) => index >= 0 && index < s.subSystems.Count ? s.subSystems[index] : null;
            public void SetSubEmitterEmitProbability(int index, float p) { if (index >= 0 && index < s.subProbabilities.Count) s.subProbabilities[index] = p; }
        }

        bool paused;
        public MainModule main => new MainModule(s);
        public EmissionModule emission => new EmissionModule(s);
        public ShapeModule shape => new ShapeModule(s);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(s);
        public NoiseModule noise => new NoiseModule(s);
        public SubEmittersModule subEmitters => new SubEmittersModule(s);
        public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
        public bool loop { get => s.loop; set => s.loop = value; }
        public float duration => s.duration;
        public float time { get; set; }
        public int particleCount => 0;
        public bool isPlaying => false;
        public bool isPaused => paused;

        IEnumerable<ParticleSystem> Tree(bool withChildren)
        {
            yield return this;
            if (!withChildren) yield break;
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }
        public void Play(bool withChildren = true) { foreach (var p in Tree(withChildren)) p.paused = false; }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { foreach (var p in Tree(withChildren)) { p.paused = false; p.time = 0f; } }
        public void Pause(bool withChildren = true) { foreach (var p in Tree(withChildren)) p.paused = true; }
        public void Clear(bool withChildren = true) { }
        public bool IsAlive(bool withChildren = true) => false;
        public void Emit(int count) { }
        public void Emit(EmitParams emitParams, int count) { }
        public int GetParticles(Particle[] particles) => 0;
        public int GetParticles(Particle[] particles, int size) => 0;
        public void SetParticles(Particle[] particles, int size) { }
        public void SetParticles(Particle[] particles) { }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh;
    }
}
