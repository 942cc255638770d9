using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
/// <summary>
/// A script whose Trigger a UI event wired in the inspector calls.
/// </summary>
public abstract class ButtonTriger : MonoBehaviour
{
	public abstract void Trigger (List<String> param);
}

}
