using UnityEngine;

/// <summary>
/// Base for components meant to exist once. The first one to wake registers itself; later copies
/// stay unregistered, and each subclass decides in its own Awake whether to destroy them (by
/// comparing instance with this after base.Awake).
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    /// <summary>
    /// The registered object, exactly as Awake left it: no search. A destroyed one compares equal
    /// to null, so the next copy to wake takes its place.
    /// </summary>
    public static T instance { get; private set; }

    /// <summary>
    /// The registered object or, before any has woken, an active one already in the loaded
    /// scenes. Never creates one: null means there is none, and callers create it themselves.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                T found = FindObjectOfType<T>();
                if (found != null)
                {
                    instance = found;
                }
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = (T)this;
        }
    }
}
