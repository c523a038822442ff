/*
 * Static helpers: digit counts taken from a number's string form, which the terrain noise scaling
 * uses; an axis-by-axis distance test; and exact-type filters over Unity asset arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System;

public class Utilities
{
    public static int DecimalLength(float f)
    {
        // Counts the characters after the first "." in the default ToString. 0.25 gives 2, and 3
        // gives 0.
        string f_str = f.ToString();
        if (f_str.IndexOf(".") < 0) return 0;
        return f_str.Substring(f_str.IndexOf(".") + 1).Length;
    }

    public static int IntegerLength(int i)
    {
        // Counts the characters of the printed int, so a minus sign counts: -42 gives 3.
        string f_str = i.ToString();
        return f_str.Length;
    }

    public static bool WithinSquareDistance(Vector3 a, Vector3 b, float distance)
    {
        // True only when every axis differs by at most distance, meaning b lies in a cube of
        // half-width distance around a. Exactly equal counts as inside.
        if (Mathf.Abs(a.x - b.x) > distance || Mathf.Abs(a.y - b.y) > distance || Mathf.Abs(a.z - b.z) > distance) return false;

        return true;
    }


    /// <summary>
    /// Get the first sub-asset of a specific type
    /// </summary>
    public static T GetSubAsset<T>(UnityEngine.Object[] allAssets) where T : class
    {
        for(int i = 0; i < allAssets.Length; i++)
        {
            // Compares exact runtime types, so subclasses of T do not match. Returns null when
            // nothing matches.
            if (allAssets[i].GetType() == typeof(T))
            {
                return allAssets[i] as T;
            }
        }
        return null;
    }

    /// <summary>
    /// Get all sub-assets of a specific type
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    /// <param name="allAssets">Sub Assets</param>
    public static T[] GetSubAssets<T>(UnityEngine.Object[] allAssets) where T : class
    {
        List<T> subAssets = new List<T>();
        for (int i = 0; i < allAssets.Length; i++)
        {
            // Uses the same exact-type match but collects every hit in input order. Returns an
            // empty array when none match.
            if (allAssets[i].GetType() == typeof(T))
            {
                subAssets.Add(allAssets[i] as T);
            }
        }
        return subAssets.ToArray();
    }
}
