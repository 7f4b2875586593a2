/*
 * Advances the timer generator, then the camera generator, once per call.
 */
using UnityEngine;

namespace Generator
{
    internal static class Global
    {
        public static void ManualUpdate()
        {
            Timers.ManualUpdate();
            Cameras.ManualUpdate();
        }               
    }
}
