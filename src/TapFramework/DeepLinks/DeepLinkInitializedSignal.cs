/*
 * Signal carrying the stored install origin after the startup wait.
 */
using System;
using TapFramework.Strange;

namespace TapFramework.DeepLinks
{
    public class DeepLinkInitializedSignal : TapSignal<String>
    {
    }
}
