/*
 * Clones ListOfObjs under GridParent on Start and builds parallel widget, sprite and Item lists in
 * one order. Each physics step then rescales every clone by its absolute world x, gives depth 2 to
 * the one within 0.2 of Center and depth 1 to the rest, and records that clone's Item for
 * GetCurrentItem. StoreCartManager reads that item to drive its labels and buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;

public class ControlCarousel : MonoBehaviour
{

    public List<GameObject> ListOfObjs;
    public GameObject GridParent;
    public float MiddleSize = 0.5f;
    public float Center;
    public bool DoAlphaBehind;

    private bool _canControl;
    private List<GameObject> _objsToControl;
    private List<UIWidget> _listWithWidgets;
    private Item _currentObj;
    private List<UI2DSprite> _listOfAlpha;
    private Color _color;
    private List<Item> _itens;

    // Use this for initialization
    void Start()
    {
        _objsToControl = new List<GameObject>();
        _listWithWidgets = new List<UIWidget>();
        _listOfAlpha = new List<UI2DSprite>();
        _itens = new List<Item>();
        addAllObjs();
    }

    void FixedUpdate()
    {
        if (_canControl)
        {
            foreach (var item in _objsToControl)
            {
                // Scale is based on distance from world x = 0, not from Center; the two agree only
                // when Center is 0.
                float absX = 0;
                if (item.transform.position.x < 0)
                {
                    absX = item.transform.position.x * -1;
                }
                else
                {
                    absX = item.transform.position.x;
                }
                // The index is valid for all three parallel lists because addAllObjs appends to
                // them in the same order.
                var index = _objsToControl.IndexOf(item);
                if (Mathf.Abs(item.transform.position.x - Center) <= 0.2)
                {
                    _listWithWidgets[index].depth = 2;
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
                    _listWithWidgets[index].depth = 1;
                }

                // Example with MiddleSize 0.5: x = 0 gives scale 1.5, and x = 0.5 gives 1.
                item.transform.localScale = new Vector2(MiddleSize - absX + 1, MiddleSize - absX + 1);

            }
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
            _itens.Add(item.GetComponent<Item>());
        }

        if (ListOfObjs.Count > 1)
            _canControl = true;

    }

    public Item GetCurrentItem()
    {
        return _currentObj;
    }

    public List<Item> GetItens()
    {
        return _itens;
    }
}
