/*
 * A plain data component naming a jewel type, display name and text.
 */
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;

public class JewelItem : MonoBehaviour
{
    public JewelsTypes ID;
    public string Nome;
    public string text;
}
