/*
 * Declares a network connectivity demo that adds nothing to NPDisabledFeatureDemo.
 */
using VoxelBusters.Utility;

namespace VoxelBusters.NativePlugins.Demo
{
    public class NetworkConnectivityDemo : NPDisabledFeatureDemo
    {}
}
