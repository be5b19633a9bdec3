/*
 * Each frame lays Objects out right to left. Every element after the first is placed left of the
 * previous one's bounds, with a gap of Offset.
 */
using UnityEngine;

public class ResponsiveElements : MonoBehaviour {

	public Renderer[] Objects;

	public float Offset;

	void Update()
	{
		for(int i = 1;i<Objects.Length;i++)
		{
			var item = Objects[i];
			
			item.transform.position = new Vector3(Objects[i-1].bounds.min.x-item.bounds.size.x/2-Offset
			                                      ,item.transform.position.y,item.transform.position.z);
		}
	}
}
