using UnityEngine;

// Measures a span of game time, advanced by Update once a frame: delta runs from 0 to 1.
public class TimedDelay
{
	private readonly float length;

	private float elapsed;

	public TimedDelay(float length)
	{
		this.length = length;
	}

	public bool finished
	{
		get { return elapsed >= length; }
	}

	public float delta
	{
		get { return length <= 0f ? 1f : Mathf.Clamp01(elapsed / length); }
	}

	public void Update()
	{
		elapsed += Time.deltaTime;
	}
}
