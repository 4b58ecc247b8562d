// Stand-in for Unity's particles, cloth and audio (headless): nothing is shown or heard; particle counts
// follow the frame clock (a steady rate while emitting plus Emit bursts, each particle living its
// lifetime), and the rest keeps what is set.
using System.Collections.Generic;

namespace UnityEngine {

public enum AudioReverbPreset { Off = 0, Room = 3, Hallway = 13 }

// Live particles at time now: those born at rate per second in [from, to] within the last life
// seconds, plus bursts that have not died yet.
internal struct ParticleClock {
	internal float from, to;
	internal float[] deaths;
	internal void Emitting(bool on) {
		if (on == float.IsPositiveInfinity(to)) return;
		if (on) { from = Time.time; to = float.PositiveInfinity; } else to = Time.time;
	}
	internal int Count(float rate, float life) {
		float now = Time.time, span = Mathf.Min(now, to) - Mathf.Max(from, now - life);
		int n = Mathf.Max(0, Mathf.RoundToInt(rate * span));
		if (deaths != null) foreach (float d in deaths) if (d > now) n++;
		return n;
	}
	internal void Burst(int count, float life) {
		List<float> l = new List<float>();
		if (deaths != null) foreach (float d in deaths) if (d > Time.time) l.Add(d);
		for (int i = 0; i < count; i++) l.Add(Time.time + life);
		deaths = l.ToArray();
	}
	// Seconds until the last particle dies once emission has stopped.
	internal float Remaining(float life) {
		float end = to + life;
		if (deaths != null) foreach (float d in deaths) end = Mathf.Max(end, d);
		return Mathf.Max(0, end - Time.time);
	}
}

public class ParticleEmitter : Component {
	public float minEnergy = 3, maxEnergy = 3, minEmission = 50, maxEmission = 50;
	public Vector3 worldVelocity;
	ParticleClock clock = new ParticleClock { from = Time.time, to = float.PositiveInfinity };

	public bool emit {
		get { return float.IsPositiveInfinity(clock.to); }
		set { clock.Emitting(value); if (!value) CheckAutodestruct(); }
	}
	public int particleCount { get { return clock.Count((minEmission + maxEmission) / 2, (minEnergy + maxEnergy) / 2); } }
	// With the animator's autodestruct on, the object goes once its last particle has died.
	internal void CheckAutodestruct() {
		ParticleAnimator a = GetComponent<ParticleAnimator>();
		if (a && a.autodestruct && !emit) Destroy(gameObject, clock.Remaining((minEnergy + maxEnergy) / 2));
	}
}

public class ParticleAnimator : Component {
	bool destruct;
	public bool autodestruct {
		get { return destruct; }
		set { destruct = value; ParticleEmitter e = GetComponent<ParticleEmitter>(); if (e) e.CheckAutodestruct(); }
	}
}

public class ParticleRenderer : Renderer { }

public class ParticleSystem : Component {
	public float emissionRate = 10, startLifetime = 5;
	public Color startColor = Color.white;
	ParticleClock clock = new ParticleClock { from = Time.time, to = float.PositiveInfinity };

	public bool enableEmission { get { return float.IsPositiveInfinity(clock.to); } set { clock.Emitting(value); } }
	public int particleCount { get { return clock.Count(emissionRate, startLifetime); } }
	public void Emit(int count) { clock.Burst(count, startLifetime); }
}

public struct ClothSkinningCoefficient { public float maxDistance, collisionSphereDistance; }

public class Cloth : Component {
	public bool enabled = true;
	public Vector3 externalAcceleration;
	ClothSkinningCoefficient[] coeffs = new ClothSkinningCoefficient[0];
	// A copy each way, as in Unity: edits count only once assigned back.
	public ClothSkinningCoefficient[] coefficients {
		get { return (ClothSkinningCoefficient[])coeffs.Clone(); }
		set { coeffs = (ClothSkinningCoefficient[])value.Clone(); }
	}
}

public sealed class AudioListener : Behaviour {
	public static float volume { get; set; } = 1;
}

public sealed class AudioClip : Object {
	public float length { get; private set; }
}

public sealed class AudioSource : Behaviour {
	public AudioClip clip;
	public float volume = 1, pitch = 1;
	// Headless there is nothing to hear.
	public void Play() { }
}
}
