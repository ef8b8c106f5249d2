/*
 * Gives each thread its own lazily created System.Random, seeded from the tick count and the
 * managed thread id so threads starting together get different seeds.
 */
using System;
using System.Threading;

namespace Utils
{
    public static class ThreadSafeRandom
    {
        [ThreadStatic] private static Random _local;

        public static Random ThisThreadsRandom
        {
            // unchecked lets the multiplication wrap on overflow instead of throwing.
            get { return _local ?? (_local = new Random(unchecked(Environment.TickCount * 31 + Thread.CurrentThread.ManagedThreadId))); }
        }
    }
}
