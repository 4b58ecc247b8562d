/// <summary>
/// Whenever the object falls below yLimit (-10 by default), moves it back to its Start position and
/// zeroes its rigidbody velocity, so it falls again.
/// </summary>
[System.Serializable]
public class FallRepeat : UnityEngine.MonoBehaviour {
	public float yLimit;
	private UnityEngine.Vector3 startPos;

	public FallRepeat ()
	{
		yLimit = -10;
	}

	public virtual void Start ()
	{
		startPos = transform.position;
	}

	public virtual void Update ()
	{
		if (transform.position.y < yLimit) {
			transform.position = startPos;
			GetComponent<UnityEngine.Rigidbody>().velocity = UnityEngine.Vector3.zero;
		}
	}

	public virtual void Main ()
	{
	}
}
