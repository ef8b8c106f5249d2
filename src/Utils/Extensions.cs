/*
 * Extension helpers: one applies an action to a GameObject and then, recursively, to every
 * descendant; the other shuffles a list in place with the Fisher–Yates method, using a per-thread
 * random generator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    public static class Extensions
    {
        /// <summary>
        /// Visits depth-first, each object before its children, in child order.
        /// </summary>
        public static void DoActionOnGameObjectAndChildren(this GameObject o, Action<GameObject> f)
        {
            f(o);
            var childCount = o.transform.childCount;
            for (var i = 0; i < childCount; i++)
            {
                DoActionOnGameObjectAndChildren(o.transform.GetChild(i).gameObject, f);
            }
        }
        
        public static void Shuffle<T>(this IList<T> list) {  
            var n = list.Count;  
            while (n > 1) {  
                n--;  
                // k runs from 0 to n inclusive, so element n may stay put and every ordering is
                // equally likely; lists of zero or one item are left unchanged.
                var k = ThreadSafeRandom.ThisThreadsRandom.Next(n + 1);  
                var value = list[k];  
                list[k] = list[n];  
                list[n] = value;  
            }  
        }
    }
}
