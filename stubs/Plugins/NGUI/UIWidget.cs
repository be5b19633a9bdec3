// Stand-in for NGUI's widgets: UIRect (the base of widgets and panels), UIWidget and the UILabel,
// UIBasicSprite and UI2DSprite built on it. They hold the state the game sets; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    /// <summary>The nearest UIRect on an object above this one, or null.</summary>
    public UIRect parent
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                UIRect rect = t.GetComponent<UIRect>();
                if (rect != null)
                    return rect;
            }
            return null;
        }
    }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Filled }
    public enum FillDirection { Horizontal, Vertical }

    public Type type;
    public FillDirection fillDirection;
    [SerializeField] private float mFillAmount = 1f;

    /// <summary>
    /// The filled part of a Filled sprite, kept between 0 and 1.
    /// </summary>
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D;
    public Material material;
}
