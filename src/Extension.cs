/*
 * Raise invokes an event handler only when it is non-null, so raising an event with no subscribers
 * does nothing instead of throwing.
 */
using System;

namespace Controllayer
{
    public static class Extensions
    {
        public static void Raise<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            handler?.Invoke(sender, args);
        }
        public static void Raise(this EventHandler handler, object sender, EventArgs args)
        {
            handler?.Invoke(sender, args);
        }
    }
}
