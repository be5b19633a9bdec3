/*
 * On Awake, pins the object to the main camera's left edge when Offset is positive, otherwise to
 * the right edge. Half its x scale is used as its half width.
 */
using UnityEngine;

public class Responsive : MonoBehaviour {

	public float Offset;

	// Use this for initialization
	void Awake () {
	
		if(Offset>0) // Regua a esquerda.
		{
			var ep = Camera.main.ScreenToWorldPoint(Vector3.zero);

			transform.position = new Vector3(ep.x+((transform.localScale.x)/2)+Offset,transform.position.y,transform.position.z);
		}
		else{ // Regua a direita.
			var ep = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height));
			transform.position = new Vector3(ep.x-((transform.localScale.x)/2)+Offset,transform.position.y,transform.position.z);
		}
	}
}
