using UnityEngine;

namespace Fabric.Runtime.Internal
{
    /// <summary>
    /// The platform side of Fabric's start-up: lists the kit start-up methods to call. Only
    /// Android has kits; elsewhere there is nothing to start.
    /// </summary>
    class Impl
    {
        public static Impl Make()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return new AndroidImpl();
            }
            return new Impl();
        }

        public virtual string Initialize()
        {
            return "";
        }
    }
}
