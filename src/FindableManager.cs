using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Knows the findable objects of the loaded scenes (tooltips above all), so a widget can reach
/// the tooltip of its kind without a reference set in the scene.
/// </summary>
public class FindableManager : PersistentSingleton<FindableManager>
{
    private readonly List<IFindable> _findables = new List<IFindable>();

    public void Register(IFindable findable)
    {
        if (!_findables.Contains(findable))
        {
            _findables.Add(findable);
        }
    }

    /// <summary>
    /// The latest registered findable of that type wins, so a scene loaded over another uses its
    /// own; destroyed ones (unloaded scenes) are dropped first. One that has not woken yet, and so
    /// has not registered, is looked for in the loaded scenes, inactive objects included.
    /// </summary>
    public T GetFindable<T>() where T : class
    {
        _findables.RemoveAll(findable => findable is Object unityObject && unityObject == null);
        for (int i = _findables.Count - 1; i >= 0; i--)
        {
            if (_findables[i] is T found)
            {
                return found;
            }
        }

        for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
        {
            foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
            {
                T found = root.GetComponentInChildren<T>(true);
                if (found != null)
                {
                    return found;
                }
            }
        }

        return null;
    }
}
