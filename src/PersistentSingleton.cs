using UnityEngine;

/// <summary>
/// A singleton that lives across scene loads. The first instance that wakes keeps the place and
/// later ones destroy themselves; if none exists when Singleton is asked for, one is created on an
/// object of its own.
/// </summary>
public class PersistentSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_singleton;

    public static T Singleton
    {
        get
        {
            if (s_singleton == null)
            {
                s_singleton = FindAnyObjectByType<T>();
            }
            if (s_singleton == null)
            {
                s_singleton = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return s_singleton;
        }
    }

    protected virtual void Awake()
    {
        if (s_singleton != null && s_singleton != this)
        {
            Destroy(gameObject);
            return;
        }

        s_singleton = this as T;
        DontDestroyOnLoad(gameObject);
    }
}
