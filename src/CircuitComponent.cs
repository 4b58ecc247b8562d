using UnityEngine;

/// <summary>
/// A part of a powered machine; PowerCables copy the voltage from one component to another.
/// </summary>
public class CircuitComponent : MonoBehaviour
{
	public float voltage;

	public virtual float Voltage()
	{
		return voltage;
	}

	public virtual void SetVoltage(float v)
	{
		voltage = v;
	}
}
