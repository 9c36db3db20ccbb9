/*
 * Null-guarded helpers for a listener field passed by ref: lazy creation, and disposal followed by
 * reset to default.
 */
using System;

namespace Helpers
{
    public static class Listener
    {
        public static void Create<T>(ref T listener) where T : new()
        {
            // For a non-nullable struct T this comparison is false, so nothing is assigned.
            if (listener == null)
            {
                listener = new T();
            }
        }

        public static void Dispose<T>(ref T listener) where T : IDisposable
        {
            listener?.Dispose();
            listener = default;
        }
    }
}
