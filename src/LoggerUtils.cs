/*
 * Passes messages and errors straight to Unity's Debug.Log and Debug.LogError.
 */
using UnityEngine;

namespace TorriVik.RummySport
{
    public static class LoggerUtils
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
