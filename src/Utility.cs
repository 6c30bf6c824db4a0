/*
 * Replaces a list with a copy that drops nulls and, optionally, drops duplicates (by Equals) and
 * sorts by ToString.
 */
using System.Collections.Generic;
using UnityEngine;

namespace polymorphic
{
    public static class Utility
    {
        public static void CleanList<T>(ref List<T> list, bool sort = true, bool removeDuplicates = true)
        {
            List<T> newList = new List<T>();

            for (int i = 0; i < list.Count; i++)
            {
                // Don't keep null items
                if (list[i] != null)
                {
                    // Don't keep duplicates (if removeDuplicates is true)
                    if (!removeDuplicates || !newList.Contains(list[i]))
                    {
                        newList.Add(list[i]);
                    }
                }
            }

            if (sort)
            {
                // Compares ToString results with string.CompareTo; for example, ["b", null, "a",
                // "b"] becomes ["a", "b"].
                newList.Sort((T a, T b) => { return a.ToString().CompareTo(b.ToString()); });
            }

            // The caller's variable now points at the new list, and the original list object is
            // left unchanged.
            list = newList;
        }
    }
}
