using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
#if UNITY_IOS
using UnityEngine.SocialPlatforms.GameCenter;
#endif
using UnityEngine.UI;

namespace AssemblyCSharp
{
public class GameCenterButton : ButtonTriger
{

	void Start ()
	{
		gameObject.SetActive (false);
	}

	// インスペクターから実行できるメソッド
	override public void Trigger (List<String> param)
	{
		OpenGameCenter ();
	}

	// Game Center 開く
	public void OpenGameCenter ()
	{
		GameCenter.Instance.ShowLeaderboardUI ();
	}
}

}
