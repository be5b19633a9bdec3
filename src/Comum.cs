/*
 * Static helpers that walk a Transform hierarchy recursively. They toggle renderers or behaviours,
 * set layers or material alpha, find the root or the rightmost child, and attach components to
 * tagged objects. ScreenWidth and ScreenHeight hold a reference resolution of 1024 by 768.
 */
using UnityEngine;

public static class Comum
{
	public static float ScreenWidth = 1024;
	public static float ScreenHeight = 768;

	//search for the most far object in x direction
	public static Transform MostFarX(Transform parent)
	{
		// Starts from the first child, so a parent with no children makes GetChild(0) throw. Only
		// direct children are compared, and on equal x the earlier child wins.
		Transform t = parent.GetChild(0);
		for (int i = 0; i < parent.childCount; i++)
		{
			if (parent.GetChild(i).position.x > t.position.x)
			{
				t = parent.GetChild(i);
			}
		}
		return t;
	}

	//Enable or Disable the renderer component in this target and all the children
	public static void ManageRenderer(Transform target, bool enabled)
	{
		if (target.renderer)
		{
			target.renderer.enabled = enabled;
		}
		for (var i = 0; i < target.childCount; i++)
		{
			ManageRenderer(target.GetChild(i), enabled);
		}
	}

	public static void ToggleRenderer(Transform target)
	{
		if (target.renderer)
		{
			target.renderer.enabled = !target.renderer.enabled;
		}
		for (var i = 0; i < target.childCount; i++)
		{
			ToggleRenderer(target.GetChild(i));
		}
	}
	
	//Enable or Disable a comp from this target and all the children
	public static void ManageBehaviour(Transform target, bool enabled, Behaviour comp)
	{
		// Only the runtime type of comp is used, so any instance of the wanted Behaviour type
		// works as a key. Objects lacking that type are skipped, but their children are still
		// visited.
		if (target.GetComponent(comp.GetType()))
		{
			(target.GetComponent(comp.GetType()) as Behaviour).enabled = enabled;
		}
		for (var i = 0; i < target.childCount; i++)
		{
			ManageBehaviour(target.GetChild(i), enabled, comp);
		}
	}
	
	public static void ManageComp(Transform target, bool enabled, object comp)
	{
		// The lookup uses comp.ToString() as the component type name, so a string such as "Light"
		// can be passed directly.
		if (target.GetComponent(comp.ToString()))
		{
			(target.GetComponent(comp.ToString()) as Behaviour).enabled = enabled;
		}
		for (var i = 0; i < target.childCount; i++)
		{
			ManageComp(target.GetChild(i), enabled, comp);
		}
	}

	public static Transform Root(Transform target)
	{
		while (target.parent != null)
		{
			target = target.parent;
		}
		return target;
	}

	public static void ChangeLayer(Transform target, string layer)
	{
		// Every descendant gets the same layer; an unknown name gives -1 from NameToLayer.
		target.gameObject.layer = LayerMask.NameToLayer(layer);
		for (int i = 0; i < target.childCount; i++)
		{
			ChangeLayer(target.GetChild(i), layer);
		}
	}
	
	public static void AddComponentToTag(string tag, string comp)
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);
		for (int i = 0; i < objs.Length; i++)
		{
			objs[i].AddComponent(comp);
		}
	}

	public static void ChangeAlfa(Transform trans, float alfa)
	{
		// Particle systems are skipped. Reading renderer.material gives each object its own
		// material instance, so shared materials are left unchanged. RGB is kept and only alpha is
		// replaced.
		if (!trans.GetComponent<ParticleSystem>() && trans.renderer)
		{
			Color ColorBase = trans.renderer.material.color;
			trans.renderer.material.color = new Color(ColorBase.r, ColorBase.g, ColorBase.b, alfa);
		}
		for (int i = 0; i < trans.childCount; i++)
		{	
			ChangeAlfa(trans.GetChild(i), alfa);
		}
	}
}
