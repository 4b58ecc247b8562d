using UnityEngine;

/// <summary>
/// Names the rigidbody that moves an item made of several bodies.
/// </summary>
public class PrimaryRigidbody : MonoBehaviour
{
	public Rigidbody primaryRigidbody;
}
