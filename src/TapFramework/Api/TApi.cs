using System.Globalization;
using TapFramework.Utils.Structures;
using UnityEngine;
using UnityEngine.Events;

namespace TapFramework.Api
{
    /// <summary>
    /// The game's link to the app around it: what the app chose, and what the game reports.
    /// </summary>
    public static class TApi
    {
        /// <summary>
        /// Pack and level index; null when the app chose no level.
        /// </summary>
        public static Tuple<int, int> currentLevel;

        /// <summary>
        /// Names of the background theme and the laser theme; null picks one at random.
        /// </summary>
        public static string[] currentSkin = new string[2];

        // Raised by the app.
        public static UnityAction HintsActivated;
        public static UnityAction HintsDeactivated;

        public static Rect SafeArea
        {
            get { return Screen.safeArea; }
        }

        public static void StarsChanged(int collected, int total)
        {
            Debug.Log("Stars: " + collected + "/" + total);
        }

        public static void GameplayWon(int collected, int total, float resultWaitTime)
        {
            Debug.Log("Level won: " + collected + "/" + total + " stars (result in " + resultWaitTime.ToString(CultureInfo.InvariantCulture) + "s)");
        }

        public static void TriggerHapticFeedback()
        {
            Handheld.Vibrate();
        }
    }
}
