/// <summary>
/// One mission: Data is the progress towards Destination[Level]. Levels run from 1 to
/// CompletedByLevel.Length - 1; a mission moved past its last level is Finished.
/// </summary>
public class Mission
{
    public int ID;
    public MissionsTypes Type;
    public string Title;
    // Holds "{1}", which the mission rows replace with the progress.
    public string Text;
    public int Level;
    public int Data;
    public int[] Destination;
    public bool IsCurrent;
    public bool[] CompletedByLevel;

    public Mission(int id, MissionsTypes type, int levels)
    {
        ID = id;
        Type = type;
        Level = 1;
        CompletedByLevel = new bool[levels];
        // One more entry than levels, so a finished mission still has a target to show.
        Destination = new int[levels + 1];
    }

    public bool Finished
    {
        get { return Level >= CompletedByLevel.Length; }
    }

    /// <summary>
    /// Marks the current level completed and moves on to the next one.
    /// </summary>
    public void CompleteMission()
    {
        CompletedByLevel[Level] = true;
        Level++;
    }
}
