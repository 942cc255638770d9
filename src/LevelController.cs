using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the level's cubes, counts the player's moves and the buttons pressed, and tells when the
/// whole board shows one colour.
/// </summary>
public class LevelController : MonoBehaviour
{
    public int UserMoves;
    public List<string> ButtonsPressed = new List<string>();
    readonly List<Cube> cubes = new List<Cube>();

    public void RegisterCube(Cube cube)
    {
        cubes.Add(cube);
    }

    public void RegisterUserMove()
    {
        UserMoves++;
    }

    public void SaveButtonPressed(string name)
    {
        ButtonsPressed.Add(name);
    }

    /// <summary>
    /// Called as a flip starts, while the cube still shows the old colour. A flip that keeps the
    /// colour completes nothing, so a finished level says so once.
    /// </summary>
    public void RegisterColorChange(Cube cube, Color next, Color old)
    {
        if (next != old && cubes.TrueForAll(c => c == cube || c.GetColor == next)) {
            Debug.Log("Level complete in " + UserMoves + " moves");
        }
    }
}
