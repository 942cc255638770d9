using UnityEngine;

/// <summary>
/// A flip that waits in a cube's queue until its running animation ends.
/// </summary>
public class NextCall
{
    public CubeTriggerDirection dir;
    public Color nextColor;
    public Color changeColor;
    public float delay;
    public bool findNeighboor;

    public NextCall(CubeTriggerDirection dir, Color nextColor, Color changeColor, float delay, bool findNeighboor)
    {
        this.dir = dir;
        this.nextColor = nextColor;
        this.changeColor = changeColor;
        this.delay = delay;
        this.findNeighboor = findNeighboor;
    }
}
