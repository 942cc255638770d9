// Stand-in for the native-plugins package's demo types: the base of its disabled demo screens, and
// the bare types that the demo scripts name.
using UnityEngine;

namespace VoxelBusters.NativePlugins.Demo
{
    /// <summary>A demo screen whose feature is left out of this build.</summary>
    public class NPDisabledFeatureDemo : MonoBehaviour
    {
        void Start()
        {
            Debug.Log(GetType().Name.Replace("Demo", "") + " feature is disabled");
        }
    }
}

namespace VoxelBusters.NativePlugins
{
    public class AddressBookContact
    {
    }
}

namespace VoxelBusters.Utility
{
    public class GUIScrollView
    {
    }
}
