/// <summary>
/// What a cube does on the board: a normal cube takes part in moves, a disabled one is locked until
/// its neighbours show its colour, and a button floods its colour when pressed and released.
/// </summary>
public enum CubeFunction
{
    NORMAL, DISABLED, BUTTON
}
