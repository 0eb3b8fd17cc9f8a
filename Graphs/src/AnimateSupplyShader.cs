/*
 * Caches the object's renderer and the real time it woke at; its fixed-step update does nothing.
 */
using UnityEngine;

public class AnimateSupplyShader : MonoBehaviour 
{
	private Renderer rend;

	private float _startTime;

	void Awake()
	{
		rend = gameObject.GetComponent<Renderer>();
		_startTime = Time.realtimeSinceStartup;
	}

	void FixedUpdate()
	{
	}
}
