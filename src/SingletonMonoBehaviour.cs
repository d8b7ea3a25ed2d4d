using UnityEngine;

/// <summary>
/// MonoBehaviour singleton placed in the first scene: Awake registers the instance and keeps its
/// object across scene loads.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = (T)this;
        DontDestroyOnLoad(gameObject);
    }
}
