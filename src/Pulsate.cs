/*
 * Pulses an attached light and renderer color between their starting values and configured end
 * values on a cosine wave. Start records the starting range, intensity and color and picks a
 * random phase; each Update then advances the phase and blends toward the end values.
 */
using System;
using UnityEngine;

[Serializable]
public class Pulsate : MonoBehaviour
{
	public float speed;
	
	public float finalRange;
	
	public Color finalColor;
	
	public string pulsedColor;
	
	private float pulse;
	
	private global::UnityEngine.Light _light;
	
	private Renderer _renderer;
	
	private float initialRange;
	
	private float initialIntensity;
	
	private float finalIntensity;
	
	private Color initialColor;
	
	public Pulsate()
	{
			speed = 1f;
			finalRange = 0.1f;
			finalColor = global::UnityEngine.Color.black;
			pulsedColor = "_Color";
	}
	
	public virtual new void Start()
	{
			pulse = global::UnityEngine.Random.value;
			_light = this.GetComponent<Light>();
			if (_light)
			{
				initialRange = _light.range;
				initialIntensity = _light.intensity;
				// End intensity scales with the range ratio; for range 10, intensity 2 and
				// finalRange 0.1, it becomes 0.02.
				finalIntensity = finalRange * _light.intensity / initialRange;
			}
			_renderer = this.GetComponent<Renderer>();
			if (_renderer) initialColor = _renderer.material.GetColor(pulsedColor);
	}
	
	public virtual new void Update()
	{
			pulse += speed * global::UnityEngine.Time.deltaTime;
			// Speed counts cycles per second; a is 1 (end values) at whole-number phases and 0
			// (start values) at half phases.
			float a = global::UnityEngine.Mathf.Cos(6.2831855f * pulse) * 0.5f + 0.5f;
			// When WI.mobile is true or the main camera renders VertexLit, intensity pulses
			// instead of range.
			if (_light) if (WI.mobile || global::UnityEngine.Camera.main.actualRenderingPath == global::UnityEngine.RenderingPath.VertexLit) _light.intensity = global::UnityEngine.Mathf.Lerp(initialIntensity, finalIntensity, a); else _light.range = global::UnityEngine.Mathf.Lerp(initialRange, finalRange, a);
			if (_renderer) _renderer.material.SetColor(pulsedColor, global::UnityEngine.Color.Lerp(initialColor, finalColor, a));
	}
	
	public virtual void Main()
	{
	}
}
