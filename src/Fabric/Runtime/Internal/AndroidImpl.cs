/*
 * Android side of Impl: calls a static Java method over JNI and returns its string of kit names
 * for Fabric to parse.
 */
using UnityEngine;

namespace Fabric.Runtime.Internal
{
    class AndroidImpl : Impl
    {
        static readonly AndroidJavaClass FabricInitializer = new AndroidJavaClass("io.fabric.unity.android.FabricInitializer");

        public override string Initialize()
        {
            return FabricInitializer.CallStatic<string>("JNI_InitializeFabric");
        }
    }
}
