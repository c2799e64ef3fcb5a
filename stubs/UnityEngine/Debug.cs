// Stand-in for Unity's Debug (keeps the log: Entries has every line, Errors the errors and exceptions).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Each log line is kept in these lists with a bracketed prefix for its kind, instead of
        /// going to the Unity console.
        /// </summary>
        public static readonly List<string> Entries = new List<string>();
        public static readonly List<string> Errors = new List<string>();

        public static void Log(object message) => Entries.Add("[Log] " + message);
        public static void LogWarning(object message) => Entries.Add("[Warning] " + message);

        public static void LogError(object message)
        {
            string line = "[Error] " + message;
            Entries.Add(line);
            Errors.Add(line);
        }


        public static void LogException(Exception exception)
        {
            string line = "[Exception] " + exception;
            Entries.Add(line);
            Errors.Add(line);
        }


        internal static void Clear()
        {
            Entries.Clear();
            Errors.Clear();
        }
    }
}
