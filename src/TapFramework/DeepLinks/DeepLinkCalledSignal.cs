/*
 * Signal carrying the origin string each time a deep link arrives.
 */
using System;
using TapFramework.Strange;

namespace TapFramework.DeepLinks
{
    public class DeepLinkCalledSignal: TapSignal<String>
    {
    }
}
