/*
 * Eases a light's intensity each frame toward a randomly jittered level, scaled by the fraction
 * that Dim sets and by brightness. As in FlickerLight, intensity above 8 is moved into the colour.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FlickerLightBasic : MonoBehaviour
{
	float baseIntensity;
	float dim = 1;
	// 0 to 1
	public float flicker;
	Light _light;
	public float colorMultiply = 1;
	
	public void Awake()
	{
		_light = GetComponent<Light>();
		baseIntensity = _light.intensity;
		
		if (baseIntensity > 8)
		{
			colorMultiply *= baseIntensity / 8;
			baseIntensity = 8;
		}
		_light.color *= colorMultiply;
	}
	
	public void Update()
	{
		if (dim > 0)
			_light.intensity = Mathf.Lerp(
				_light.intensity, 
				baseIntensity * dim * WI.brightness * (1 - flicker/2 + UnityEngine.Random.value * flicker), 
				Time.deltaTime * 4);
	}
	
	public void Dim(float v)
	{
		dim = v;
		if (baseIntensity == 0) return;
		if (dim == 0)
		{
			_light.enabled = false;
			_light.intensity = 0;
		}
		else
			_light.enabled = true;
	}
}
