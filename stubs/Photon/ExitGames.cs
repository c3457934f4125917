// Stands in for the Photon client library's ExitGames.Client.Photon types the scripts use:
// Hashtable (property sets), SupportClass background calls, DebugLevel.
// What it does here: Hashtable is a dictionary whose indexer answers null for a missing key, as
// Photon's does; StartBackgroundCalls really runs the given function on a background thread every
// interval until it returns false or StopBackgroundCalls stops it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        /// <summary>Null for a key that is not there; setting adds or replaces.</summary>
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<object, object> pair in this)
            {
                parts.Add(string.Format("({0}){1}=({2}){3}", pair.Key == null ? "null" : pair.Key.GetType().Name, pair.Key,
                    pair.Value == null ? "null" : pair.Value.GetType().Name, pair.Value));
            }
            return "{" + string.Join(", ", parts.ToArray()) + "}";
        }
    }

    public class SupportClass
    {
        private class BackgroundCall
        {
            public volatile bool stop;
        }

        private static readonly object callsLock = new object();
        private static readonly Dictionary<byte, BackgroundCall> calls = new Dictionary<byte, BackgroundCall>();
        private static byte lastId;

        /// <summary>
        /// Calls myThread on a background thread every millisecondsInterval ms while it returns true.
        /// Returns an id (never 0) for StopBackgroundCalls.
        /// </summary>
        public static byte StartBackgroundCalls(Func<bool> myThread, int millisecondsInterval = 100, string taskName = "")
        {
            BackgroundCall call = new BackgroundCall();
            byte id;
            lock (callsLock)
            {
                id = lastId;
                do
                {
                    id = (byte)(id == byte.MaxValue ? 1 : id + 1);
                }
                while (calls.ContainsKey(id) && id != lastId);
                lastId = id;
                calls[id] = call;
            }
            Thread thread = new Thread(() =>
            {
                try
                {
                    while (!call.stop && myThread())
                    {
                        Thread.Sleep(millisecondsInterval);
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("Exception in background call '" + taskName + "': " + e);
                }
                finally
                {
                    lock (callsLock)
                    {
                        BackgroundCall current;
                        if (calls.TryGetValue(id, out current) && current == call)
                        {
                            calls.Remove(id);
                        }
                    }
                }
            });
            thread.IsBackground = true;
            thread.Name = string.IsNullOrEmpty(taskName) ? "BackgroundCall" : taskName;
            thread.Start();
            return id;
        }

        public static bool StopBackgroundCalls(byte id)
        {
            lock (callsLock)
            {
                BackgroundCall call;
                if (!calls.TryGetValue(id, out call))
                {
                    return false;
                }
                call.stop = true;
                calls.Remove(id);
                return true;
            }
        }

        internal static void StopAllBackgroundCalls()
        {
            lock (callsLock)
            {
                foreach (BackgroundCall call in calls.Values)
                {
                    call.stop = true;
                }
                calls.Clear();
            }
        }
    }

    public enum DebugLevel : byte
    {
        OFF = 0,
        ERROR = 1,
        WARNING = 2,
        INFO = 3,
        ALL = 5
    }
}
