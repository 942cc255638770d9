using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The parent of the board: it keeps the board's cubes.
/// </summary>
public class RootCube : MonoBehaviour
{
    readonly List<Cube> cubes = new List<Cube>();

    public void AddCube(Cube cube)
    {
        cubes.Add(cube);
    }
}
