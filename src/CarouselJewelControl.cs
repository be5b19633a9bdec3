/*
 * Clones every prefab in ListOfObjs under GridParent on Start, then on each physics step scales
 * each clone by its world x, raises the depth of the one within 0.2 of Center and records its
 * JewelItem as current. The four private lists are filled in one order, so a single index from
 * _objsToControl reaches the matching widget, sprite and JewelItem. On the first FixedUpdate,
 * AmountJewels sets each sprite's fill from the player's jewel progress, which relies on Start
 * having already created the clones. Other scripts read the result through GetCurrentItem and
 * GetItens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;


public class CarouselJewelControl : MonoBehaviour
{


    public List<GameObject> ListOfObjs;
    public GameObject GridParent;
    public float MiddleSize = 0.5f;
    public float Center;
    public bool DoAlphaBehind;

    private bool _canControl;
    private List<GameObject> _objsToControl;
    private List<UIWidget> _listWithWidgets;
    private JewelItem _currentObj;
    private List<UI2DSprite> _listOfAlpha;
    private Color _color;
    private List<JewelItem> _itens;

    private bool m_initialized;

    // Use this for initialization
    void Start()
    {
        _objsToControl = new List<GameObject>();
        _listWithWidgets = new List<UIWidget>();
        _listOfAlpha = new List<UI2DSprite>();
        _itens = new List<JewelItem>();
        addAllObjs();
    }

    void FixedUpdate()
    {
        if (m_initialized == false)
        {
            m_initialized = true;
            AmountJewels();
        }

        if (_canControl)
        {
            foreach (var item in _objsToControl)
            {
                float absX = 0;
                // absX is the absolute world x, so scale depends on distance from zero, not from
                // Center.
                if (item.transform.position.x < 0)
                {
                    absX = item.transform.position.x * -1;
                }
                else
                {
                    absX = item.transform.position.x;
                }
                var index = _objsToControl.IndexOf(item);
                if (Mathf.Abs(item.transform.position.x - Center) <= 0.2)
                {
                    _listWithWidgets[index].depth = 3;
                    // When two items are within 0.2 of Center in the same step, the later one in
                    // the list ends up as _currentObj.
                    _currentObj = _itens[index];
                    if (DoAlphaBehind)
                    {
                        _listOfAlpha[index].alpha = 1f;
                    }
                }
                else
                {
                    if (DoAlphaBehind)
                    {
                        _listOfAlpha[index].alpha = 0.7f;
                    }
                    _listWithWidgets[index].depth = 2;
                }

                // Example with MiddleSize 0.5: an item at x = 0.3 gets scale 0.5 - 0.3 + 1 = 1.2,
                // one at x = -1 gets 0.5, and the scale reaches zero at x = 1.5 or -1.5.
                item.transform.localScale = new Vector2(MiddleSize - absX + 1, MiddleSize - absX + 1);

            }
        }
    }

    void AmountJewels()
    {
        foreach (var item in _objsToControl)
        {
            var jItem = item.GetComponent<JewelItem>();
            // The fill is the share still missing: with 3 of 5 collected, fillAmount is 1 - 3/5 =
            // 0.4. The float cast makes the division fractional instead of whole-number.
            item.GetComponent<UI2DSprite>().fillAmount = 1f - Player.JewelsStatus[jItem.ID] / (float)Controller.Jewels[jItem.ID];
        }
    }

    void addAllObjs()
    {
        if (GridParent == null)
        {
            Debug.Log("Add a parent grid");
            return;
        }
        foreach (var item in ListOfObjs)
        {
            _objsToControl.Add(NGUITools.AddChild(GridParent, item));
        }

        foreach (var item in _objsToControl)
        {
            _listWithWidgets.Add(item.GetComponent<UIWidget>());
            _listOfAlpha.Add(item.GetComponent<UI2DSprite>());
            _itens.Add(item.GetComponent<JewelItem>());
        }

        // With fewer than two prefabs FixedUpdate does nothing, so _currentObj stays null and
        // GetCurrentItem returns null.
        if (ListOfObjs.Count > 1)
            _canControl = true;

    }

    public JewelItem GetCurrentItem()
    {
        return _currentObj;
    }

    public List<JewelItem> GetItens()
    {
        return _itens;
    }

    public void lol()
    {
        Debug.LogWarning(_currentObj.ID);
    }
}
