using UnityEngine;

namespace AssemblyCSharp
{
/// <summary>
/// The game's way to Game Center, through Unity's Social API.
/// </summary>
public class GameCenter
{
	public static readonly GameCenter Instance = new GameCenter ();

	public void ShowLeaderboardUI ()
	{
		Social.ShowLeaderboardUI ();
	}
}

}
