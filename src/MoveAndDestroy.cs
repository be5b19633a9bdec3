/*
 * Moves a game object by interpolating a little further each frame and reports when it arrives.
 * MoveTo stores the target, duration, callback and payload, then starts RandomMovement for random
 * or MoveToTarget for toTarget; the other movement types only store the values. Each loop eases
 * toward its destination and stops once the remaining distance rounds to zero at one decimal.
 * RandomMove chains a jitter with a move to the target, and that move adds the gem value to
 * Player.LoadedData.Gems and destroys the object instead of calling back.
 */
using UnityEngine;
using System.Collections;
using System;
using Velvetra.Game.CaveCoasterScore;

public class MoveAndDestroy : MonoBehaviour {

	#region Types
	public enum MovementType{ random, random_final, toTarget, toTarget_final, twoSteps }
	#endregion
	
	#region Attributes
	Action<GameObject, object> m_completed;
	GameObject m_target;
	float m_duration;
	int m_gemValue;
	object m_data;
	#endregion
		
	#region Methods
	public void MoveTo(GameObject target, float duration, MovementType type, object data, Action<GameObject, object> completed)
	{
		m_target = target;
		m_duration = duration;
		m_completed = completed;
		m_data = data;
		// Only a boxed int payload counts as gems; any other data gives 0.
		m_gemValue = data is int ? (int)data : 0;
		switch (type) {
		case MovementType.random:
			StartCoroutine(RandomMovement());
			break;
		case MovementType.random_final:
			break;
		case MovementType.toTarget:
			StartCoroutine(MoveToTarget());
			break;
		case MovementType.toTarget_final:
			break;
		case MovementType.twoSteps:
			break;
		default:
			break;
		}
	}
	
	public IEnumerator RandomMovement()
	{
		// The fraction is fixed from the delta time of the frame that starts the coroutine. For
		// example, duration 1 at 0.02 s per frame gives 0.02, and the division by 5 below then
		// covers 0.4% of the remaining gap each frame.
		float speed = Time.deltaTime * (1.0f / m_duration);
		Vector3 randomDestination = new Vector3(transform.position.x + UnityEngine.Random.Range(-0.2f, 0.2f), transform.position.y + UnityEngine.Random.Range(-0.2f, 0.2f), transform.position.z);
		
		// Assigns the new position inside the condition, then loops until the gap is under about
		// 0.05 units.
		while(System.Math.Round(((transform.position = Vector3.Lerp(transform.position, randomDestination, speed / 5)) - randomDestination).magnitude, 1) > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		
		m_completed(gameObject, m_data);
	}
	
	public IEnumerator RandomMove()
	{
		float speed = Time.deltaTime * (1.0f / m_duration);
		Vector3 randomDestination = new Vector3(transform.position.x + UnityEngine.Random.Range(-0.2f, 0.2f), transform.position.y + UnityEngine.Random.Range(-0.2f, 0.2f), transform.position.z);
		float size = UnityEngine.Random.Range(0.25f, 0.5f);
		
		GetComponent<UIWidget>().width = (int)(size * GetComponent<UIWidget>().width);
		GetComponent<UIWidget>().height = (int)(size * GetComponent<UIWidget>().height);
		
		while(System.Math.Round(((transform.position = Vector3.Lerp(transform.position, randomDestination, speed / 5)) - randomDestination).magnitude, 1) > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		
		size = UnityEngine.Random.Range(size, 2f);
		GetComponent<UIWidget>().width = (int)(size * GetComponent<UIWidget>().width);
		GetComponent<UIWidget>().height = (int)(size * GetComponent<UIWidget>().height);
		StartCoroutine(MoveToTarget(true));
	}
	
	public IEnumerator MoveToTarget()
	{
		yield return null;
		float speed = Time.deltaTime * (1.0f / m_duration);
		
		
		// Reads m_target's position on every frame, so a moving target is followed.
		while(System.Math.Round(((transform.position = Vector3.Lerp(transform.position, m_target.transform.position, speed)) - m_target.transform.position).magnitude, 1) > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		
		m_completed(gameObject, m_data);
	}
	
	IEnumerator MoveToTarget(bool twoSteps)
	{
		yield return null;
		
		float speed = Time.deltaTime * (1.0f / m_duration);
		
		while(System.Math.Round(((transform.position = Vector3.Lerp(transform.position, m_target.transform.position, speed)) - m_target.transform.position).magnitude, 1) > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		Player.LoadedData.Gems += m_gemValue;
		
		Destroy(gameObject);
	}
	#endregion
}
