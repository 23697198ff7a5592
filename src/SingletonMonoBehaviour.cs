/*
 * Gives each subclass T its own static Instance. On first access it finds an active T in the scene
 * and caches it. A destroyed cached object compares equal to null, so the next access searches
 * again.
 */
using UnityEngine;

/// <summary>
/// シーン上の T を探して保持する(破棄されていれば探し直す)
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
                if (instance == null)
                {
                    Debug.LogError(typeof(T) + " is nothing");
                }
            }
            return instance;
        }
    }
}
