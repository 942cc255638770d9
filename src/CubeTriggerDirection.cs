/// <summary>
/// The way a flip travels over the board. ANY reaches every neighbour at once.
/// </summary>
public enum CubeTriggerDirection
{
    UP, DOWN, LEFT, RIGHT, ANY
}
