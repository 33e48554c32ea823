using UnityEngine;

/// <summary>
/// A behaviour that other objects find through FindableManager instead of holding a reference.
/// </summary>
public abstract class FindableMonoBehaviour : MonoBehaviour, IFindable
{
    protected virtual void Awake()
    {
        FindableManager.Singleton.Register(this);
    }

    public int SceneId()
    {
        return gameObject.scene.buildIndex;
    }
}
