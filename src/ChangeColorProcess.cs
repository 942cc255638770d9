using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One move: the colour of the neighbour that the player slid into is poured into the moved cube
/// and into the runs of its colour on both sides, and from each of them it spreads back, away from
/// the neighbour, through the cubes of the old colour. Cubes farther from the moved cube flip later.
/// </summary>
public class ChangeColorProcess
{
    const float WaveStep = 0.1f;

    readonly LevelController level;
    readonly Cube cube;
    readonly List<Cube> leftList;
    readonly List<Cube> rightList;
    readonly Color color;
    readonly CubeTriggerDirection dir;

    public ChangeColorProcess(LevelController level, Cube cube, List<Cube> leftList, List<Cube> rightList, Color color, CubeTriggerDirection dir)
    {
        this.level = level;
        this.cube = cube;
        this.leftList = leftList;
        this.rightList = rightList;
        this.color = color;
        this.dir = dir;
    }

    public void Apply()
    {
        level.RegisterUserMove();
        Color oldColor = cube.GetColor;
        CubeTriggerDirection back = Opposite(dir);
        // The neighbour flips the moved cube, and the flip runs on back along its row.
        cube.GetNeighbor(dir).Trigger(back, color, oldColor);
        bool horizontal = dir == CubeTriggerDirection.LEFT || dir == CubeTriggerDirection.RIGHT;
        PourRun(leftList, horizontal ? CubeTriggerDirection.UP : CubeTriggerDirection.LEFT, back, oldColor);
        PourRun(rightList, horizontal ? CubeTriggerDirection.DOWN : CubeTriggerDirection.RIGHT, back, oldColor);
    }

    /// <summary>
    /// The moved cube flips the first cube of the run, and the flip runs on along it by itself;
    /// each cube of the run sends it on back.
    /// </summary>
    void PourRun(List<Cube> run, CubeTriggerDirection side, CubeTriggerDirection back, Color oldColor)
    {
        if (run.Count > 0) {
            cube.Trigger(side, color, oldColor, WaveStep);
        }
        for (int i = 0; i < run.Count; i++) {
            run[i].Trigger(back, color, oldColor, WaveStep * (i + 2));
        }
    }

    static CubeTriggerDirection Opposite(CubeTriggerDirection dir)
    {
        switch (dir) {
            case CubeTriggerDirection.UP:
                return CubeTriggerDirection.DOWN;
            case CubeTriggerDirection.DOWN:
                return CubeTriggerDirection.UP;
            case CubeTriggerDirection.LEFT:
                return CubeTriggerDirection.RIGHT;
            default:
                return CubeTriggerDirection.LEFT;
        }
    }
}
