/*
 * Drives a light's intensity, range and local position toward noise-based targets, scaled by a dim
 * fraction that Dim sets. Awake caps intensity at 8 by moving the excess into the colour, adjusts
 * a few ranges and starts the light off. Dim switches the real light or a fake-light instance and
 * recomputes targets. UpdateForCycle picks new targets only every cycleSize frames, with instances
 * staggered by a shared static counter, while Update eases toward those targets every frame.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FlickerLight : MonoBehaviour
{
	public float speed = 1;	public float range = 0.1f;
	public Vector3 movement = new Vector3(0.1f, 0.1f, 0.1f);
	public float movementSpeed = 1;
	public float vertexLitRangeScale = 1;
	public ParticleEmitter[] dimParticleEmitters;
	public float colorMultiply = 1;
	
	float baseRange, baseIntensity;
	Vector3 basePosition;
	Vector3 uniqueVector;
	// visible light fraction
	float dim = 0;
	
	[NonSerialized]
	static int cycleSize = 4;
	int cycle;
	[NonSerialized]
	static int scycle;
	GameObject fakeLight;
	
	Light _light;
	
	Vector3 targetPos;
	float targetR, targetI;
	bool isFront;
	
	[NonSerialized]
	static float frontLightZOffsetVertexLit = 0.7f;
	
	public void Awake()
	{
		// Instances take phases 0, 1, 2, 3, 0 in turn, which spreads their target updates across
		// frames.
		cycle = scycle++;
		if (scycle >= cycleSize)
			scycle = 0;
			
		// A light with z below -1.5 counts as a front light.
		isFront = transform.position.z < -1.5;
		_light = GetComponent<Light>();
		if (WI.mobile) _light.renderMode = LightRenderMode.ForceVertex;
		baseIntensity = _light.intensity;
		basePosition = transform.localPosition;
		baseRange = _light.range;
		targetPos = basePosition;
			
		if (baseIntensity > 8)
		{
			// Intensity 12 becomes 8 with the colour scaled by 1.5, so colour times intensity
			// stays the same.
			colorMultiply *= baseIntensity / 8;
			baseIntensity = 8;
		}
		_light.color *= colorMultiply;
		
		if (isFront && baseRange == 8)
		{
			baseRange = 7.6f;
			baseIntensity -= 1;
		}
		if (!isFront && baseRange == 7)
			baseRange = 6;
		if (!isFront && baseRange == 5)
			baseRange = 4.5f;
			
		targetI = baseIntensity;
		targetR = baseRange;
		
		if (baseIntensity < 0.1f)
			Debug.Log("Bad Light base intensity = " + baseIntensity, this);
		
		uniqueVector = transform.position;
		_light.intensity = 0;
		_light.enabled = false;
	}

    public void TweakForVertexLit()
    {
	}
	
	public void Update()
	{
		if (dim > 0)
		{
			cycle++;
			// A partial dim refreshes the targets every frame instead of every fourth.
			if (cycle >= cycleSize || dim != 0 && dim != 1)
			{
				cycle = 0;
				UpdateForCycle();
			}
			
			Vector3 tp = targetPos;
			if (Camera.main.actualRenderingPath == RenderingPath.VertexLit && isFront)
				tp.z += frontLightZOffsetVertexLit;
			
			// Each frame covers 1.6/4 = 0.4 of the remaining distance to the targets.
			transform.localPosition = Vector3.Lerp(transform.localPosition, tp, 1.6f / cycleSize);
			_light.intensity = Mathf.Lerp(_light.intensity, targetI, 1.6f / cycleSize);
			_light.range = Mathf.Lerp(_light.range, targetR, 1.6f / cycleSize);
		}
	}
	
	public void UpdateForCycle()
	{
		Camera mainCam = Camera.main;
		if (!mainCam) return;
		
		float r = range;
		float time = Time.time / WI.gameSpeed;
		var i = baseIntensity * WI.brightness;
		var br = baseRange;
		
		// Pixel lighting off mobile wobbles the position with noise. Otherwise the light holds its
		// base position and the flicker range grows by 1.5.
		if (Camera.main.actualRenderingPath != RenderingPath.VertexLit && !WI.mobile)
			targetPos = basePosition + Vector3.Scale(movement, new Vector3(SimplexNoise.Noise(uniqueVector, 100 + time * movementSpeed),  SimplexNoise.Noise(uniqueVector, 200 + time * movementSpeed), SimplexNoise.Noise(uniqueVector, 300 + time * movementSpeed)));
		else
		{
			targetPos = basePosition;
			if (!WI.mobile || Camera.main.actualRenderingPath == RenderingPath.VertexLit)
			{
				if (_light.type != LightType.Spot)
					// force down brightness slightly to compare apples and apples on vert vs pixel lighting
					i *=  0.65f;
				br *= vertexLitRangeScale;
			}
			r *= 1.5f;
		}
		
		// Dim 0.5, i 4, r 0.1 and noise 1 give a target of 0.5 × 4.1 = 2.05.
		targetI = dim * (i + r * SimplexNoise.Noise(uniqueVector, time * speed));
		targetR = br;
		
		if (WI.mobile && isFront)
		{
			Vector3 p = mainCam.WorldToViewportPoint(transform.position);
			// On mobile a front light renders per pixel only while its viewport point lies within
			// -0.5 to 1.5 across and -0.1 to 1.5 up.
			_light.renderMode = p.x >= -.5f && p.x <= 1.5f && p.y >= -0.1f && p.y <= 1.5f ? LightRenderMode.ForcePixel : LightRenderMode.ForceVertex;
		}
	}
	
	public void Dim(float v)
	{
		foreach (ParticleEmitter pe in dimParticleEmitters)
			pe.emit = v > dim || v > 0.8f;
		
		dim = v;
		// A light with zero base intensity changes only dim and its emitters.
		if (baseIntensity == 0) return;
		if (dim == 0)
		{
			_light.enabled = false;
			_light.intensity = 0;
			_light.range = 0;
			if (fakeLight)
				fakeLight.SetActive(false);
		}
		else
		{
			// With fake lighting on, a non-front light keeps the real light off and uses a child
			// instance of the prefab. That instance keeps its prefab scale after parenting.
			if (!isFront && WI.instance && WI.instance.fakeLighting)
			{
				if (!fakeLight) {
					fakeLight = (GameObject) GameObject.Instantiate(
						WI.instance.fakeLightPrefab,
						transform.position, transform.rotation);
					Vector3 pScale = fakeLight.transform.localScale;
					fakeLight.transform.parent = transform;
					fakeLight.transform.localScale = pScale;
				}
				else
					fakeLight.SetActive(true);
				_light.enabled = false;
			}
			else
			{
				_light.enabled = true;
				if (fakeLight) Destroy(fakeLight);
			}
			
			// Targets are recomputed at once rather than waiting for the next cycle.
			UpdateForCycle();
		}
	}
}
