using System.Collections;
using UnityEngine;

/// <summary>
/// Moves its object to a destination over a duration. A new move replaces the one under way.
/// </summary>
public class MovingQueue : MonoBehaviour
{
	/// <summary>Time spent so far on the current move.</summary>
	public float TimeMoved;

	public void moveTo(Vector3 destination, float duration)
	{
		this.StopAllCoroutines();
		this.StartCoroutine(this.tweenTo(destination, duration, Vector3.zero));
	}

	public void moveToLocal(Vector3 destination, float duration)
	{
		this.StopAllCoroutines();
		this.StartCoroutine(this.Tween(destination, duration, Vector3.zero, true));
	}

	/// <summary>Moves in world space; manipulate bows the path, furthest from the line half-way.</summary>
	public IEnumerator tweenTo(Vector3 destination, float duration, Vector3 manipulate)
	{
		return this.Tween(destination, duration, manipulate, false);
	}

	IEnumerator Tween(Vector3 destination, float duration, Vector3 manipulate, bool local)
	{
		Vector3 start = local ? this.transform.localPosition : this.transform.position;
		this.TimeMoved = 0f;
		while (this.TimeMoved < duration)
		{
			float k = this.TimeMoved / duration;
			Vector3 p = Vector3.Lerp(start, destination, k) + manipulate * Mathf.Sin(k * Mathf.PI);
			if (local)
			{
				this.transform.localPosition = p;
			}
			else
			{
				this.transform.position = p;
			}
			yield return null;
			this.TimeMoved += Time.deltaTime;
		}
		if (local)
		{
			this.transform.localPosition = destination;
		}
		else
		{
			this.transform.position = destination;
		}
	}
}
