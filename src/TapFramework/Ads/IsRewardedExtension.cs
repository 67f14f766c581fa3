/*
 * Classifies ad placements: the five listed placements count as rewarded, and every other
 * placement, including the default branch, counts as interstitial.
 */
using UnityEngine;
using UnityEngine.Assertions;

using UnityEngine.Events;

namespace TapFramework.Ads
{
    public static class IsRewardedExtension
    {
        public static bool IsRewarded(this AdPlacement placement)
        {
            switch (placement)
            {
                case AdPlacement.Currency:
                case AdPlacement.DoubleSpin:
                case AdPlacement.DoubleGift:
                case AdPlacement.LevelPack:
                case AdPlacement.LevelSpin:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsInterstitial(this AdPlacement placement)
        {
            // Defined as the exact complement, so every placement is exactly one of rewarded or
            // interstitial.
            return !placement.IsRewarded();
        }
    }
}
