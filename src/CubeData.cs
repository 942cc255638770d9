using UnityEngine;

/// <summary>
/// One cube of a level as it is loaded: its colour and its function.
/// </summary>
public class CubeData
{
    public Color color;
    public CubeFunction function;
}
