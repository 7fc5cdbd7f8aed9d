// Stand-in for Unity's ParticleSystem (UnityEngine): a plain particle count, no simulation. While playing with emission on it
// emits 10 particles a second, each living 1 s (scaled time), so the count rises while emitting and falls to 0 a second after.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private const float Rate = 10f;
        private const float Lifetime = 1f;

        // Unity's module-struct pattern: the struct writes through to its system.
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.SetEmission(value); }
            }
        }

        private bool playing;
        private bool emissionEnabled = true;
        // Time spans in which particles were emitted; the last one is open (end = infinity) while emitting.
        private List<Vector2> spans = new List<Vector2>();

        public EmissionModule emission => new EmissionModule(this);
        public bool isEmitting => playing && emissionEnabled;

        public int particleCount
        {
            get
            {
                float now = Time.time, total = 0f;
                spans.RemoveAll(s => s.y <= now - Lifetime);
                foreach (Vector2 s in spans)
                {
                    total += Math.Max(0f, Math.Min(s.y, now) - Math.Max(s.x, now - Lifetime));
                }
                return (int)MathF.Ceiling(total * Rate - 1e-3f);
            }
        }

        public void Play(bool withChildren = true) => Each(withChildren, p => p.Set(true, p.emissionEnabled));

        private void SetEmission(bool on) => Set(playing, on);

        private void Set(bool play, bool emit)
        {
            bool was = isEmitting;
            playing = play;
            emissionEnabled = emit;
            if (!was && isEmitting)
            {
                spans.Add(new Vector2(Time.time, float.PositiveInfinity));
            }
            else if (was && !isEmitting)
            {
                spans[spans.Count - 1] = new Vector2(spans[spans.Count - 1].x, Time.time);
            }
        }

        private void Each(bool withChildren, Action<ParticleSystem> act)
        {
            act(this);
            if (withChildren)
            {
                foreach (var p in GetComponentsInChildren<ParticleSystem>())
                {
                    if (p != this)
                    {
                        act(p);
                    }
                }
            }
        }
    }
}
