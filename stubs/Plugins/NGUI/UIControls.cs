// Stand-in for NGUI's UIButton, UIPanel, UIGrid, UIInput, UIRoot and UIScrollView: the state the
// game reads and sets, and the grid's layout of its children.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    /// <summary>
    /// A button takes touches through its collider, so turning it off turns the collider off; a
    /// button without a collider turns itself off instead.
    /// </summary>
    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return enabled && (col == null || col.enabled);
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null)
                col.enabled = value;
            else
                enabled = value;
        }
    }
}

public class UIPanel : UIRect
{
    [SerializeField] private float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
}

public class UIRoot : MonoBehaviour
{
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    /// <summary>
    /// Places the active children in cells, in child order, rightwards in one row.
    /// </summary>
    public void Reposition()
    {
        int x = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
                continue;
            child.localPosition = new Vector3(x * cellWidth, 0f, child.localPosition.z);
            x++;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public Vector3 movement = Vector3.up;
    public float scrollWheelFactor = 0.25f;

    /// <summary>
    /// Scrolls as a mouse wheel would: moves the content along the movement axis by delta times
    /// scrollWheelFactor.
    /// </summary>
    public void Scroll(float delta)
    {
        transform.localPosition += movement * (delta * scrollWheelFactor);
    }
}
