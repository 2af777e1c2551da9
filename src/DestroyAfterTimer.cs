using UnityEngine;

/// <summary>
/// Destroys its object a fixed time after it starts, for one-shot effects.
/// </summary>
public class DestroyAfterTimer : MonoBehaviour
{
	public float Seconds = 2.0f;

	void Start()
	{
		Destroy(gameObject, Seconds);
	}
}
