/*
 * Holds one action's kind and its string arguments; the kind is fixed at construction, while
 * callers fill the returned parameter list in place.
 */
using System.Collections.Generic;

public class GAFActionData
{
    public enum ActionType { None = -1, Stop, Play, GotoAndStop, GotoAndPlay, DispatchEvent }

    private ActionType              m_Type          = ActionType.None;
    private List<string>            m_Parameters    = new List<string>();

    public GAFActionData(ActionType _Type)
    {
        m_Type = _Type;
    }
    public ActionType type { get { return m_Type; } }
    public List<string> parameters { get { return m_Parameters; } }
}
