/*
 * Exposes Unity's log callback as a logMessageReceived event. The first subscription registers Log
 * with RegisterLogCallback once, and Log forwards each message to the current subscribers.
 */
using UnityEngine;
using System;

namespace Unity5Feature {
    public static class Application{
        private static bool isRegistered = false;

        public static event Action<string, string, LogType> logMessageReceived {
            add {
                RegisterIfNeed();
                Application.logs += value;
            }
            remove {
                // Removing a handler does not unregister the Unity callback; Log then finds no
                // subscribers and does nothing.
                Application.logs -= value;
            }
        }

        private static event Action<string, string, LogType> logs;
        
        private static void Log(string logString, string stackTrace, LogType type) {
            if (Application.logs != null) {
                Application.logs.Invoke(logString,stackTrace,type);
            }
        }

        private static void RegisterIfNeed() {
            if (!Application.isRegistered) {
                UnityEngine.Application.RegisterLogCallback(Application.Log);
                Application.isRegistered = true;
            }
        }
    }
}
