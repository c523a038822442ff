/*
 * Base of the behaviours that the scene holds once. Instance finds the scene's T and keeps it
 * until that object is destroyed, after which the next read finds it again.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }

            return instance;
        }
    }
}
