/*
 * Plays a stamp-down effect. The sprite starts at BigScale on sorting order 4, shrinks to its
 * original x and y over ScaleTime while fading from half alpha to its own color, then gets its
 * original sorting order back. A second timer then runs for ShinessTime and only sets _darkened.
 */
using UnityEngine;

public class StampScript : MonoBehaviour {

    public Vector3 BigScale = new Vector3(30,30,10);
    public float ScaleTime = 1;
    public float ShinessTime = 3;

    private Vector3 _initialScale;
    private float _timer;
    private bool _stamped;
    private bool _darkened;

    private int _orderSort = 0;

    public bool Stamped { get { return _stamped; } }

    private Color _color;

    // Use this for initialization
    void Start()
    {
        _stamped = false;
        _darkened = false;
        _timer = 0;
        _initialScale = transform.localScale;
        transform.localScale = BigScale;
        _orderSort = GetComponent<SpriteRenderer>().sortingOrder;
        GetComponent<SpriteRenderer>().sortingOrder = 4;
        // Saved before any fading, so the fade ends on the original color.
        _color = renderer.material.color;
    }

	// Update is called once per frame
	void Update () 
    {
        if (!_stamped)
        {
            _timer += Time.deltaTime;
            if (_timer > ScaleTime)
            {
                _timer = 0;
                _stamped = true;
                GetComponent<SpriteRenderer>().sortingOrder = _orderSort;
            }
            else
            {
                // The target z is the current z, which starts as BigScale.z, so z stays at
                // BigScale.z and only x and y shrink. Halfway through, x sits midway between 30
                // and the initial x.
                transform.localScale = Vector3.Lerp(BigScale, new Vector3(_initialScale.x, _initialScale.y, transform.localScale.z), _timer / ScaleTime);
                transform.renderer.material.color = Color.Lerp(new Color(_color.r, _color.g, _color.b, .5f), _color, _timer / ScaleTime);
            }
        }
        else if (!_darkened)
        {
            _timer+=Time.deltaTime;
            if (_timer > ShinessTime)
            {
                _timer=0;
                _darkened = true;
            }
            else
            {
            }
        }
	}
}
