/*
 * Runs the results-screen step of the tutorial. Awake keeps one instance alive, and only while the
 * tutorial is active. Start shows the info panel and an arrow. A click on a loot item, reported
 * through ButtonClicked, closes the panel and ends the tutorial for good by saving the setting.
 */
using UnityEngine;

public class TutorialManagerResults : MonoBehaviour
{
    public static TutorialManagerResults Instance;

    public GameObject infoPanelResults;
    GameObject _indicatorArrowPrefab;
    GameObject _indicatorArrow;

    int _startTutorialNumber;

    private void Awake()
    {
        // A second copy destroys itself, so the first one stays the registered instance.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        // Outside the tutorial the object is deactivated before registering, so Start never runs
        // and Instance stays null.
        if (!MainManager.Instance.IsTutorial())
        {
            gameObject.SetActive(false);
            Instance = null;
            return;
        }

        Instance = this;

        _indicatorArrowPrefab = Resources.Load<GameObject>("Prefabs/IndicatorArrow");

        // Records the tutorial step at wake. ButtonClicked reacts only while the step is still the
        // same.
        _startTutorialNumber = MainManager.Instance.tutorialNumber;
    }

    private void Start()
    {
        infoPanelResults.SetActive(true);
        PlaceIndicatorArrow(new Vector3(226, -80, 0), 180);
    }

    public bool ButtonClicked(string buttonName)
    {
        // Only an "item" click during the recorded step counts; any other click returns false and
        // changes nothing.
        if (MainManager.Instance.tutorialNumber == _startTutorialNumber)
        {
            if (buttonName == "item")
            {
                infoPanelResults.SetActive(false);

                RemoveCurrentIndicatorArrow();
                FinishTutorial();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Static, so it works without an instance. It resets the step to 0, switches the tutorial
    /// setting off and saves the player settings.
    /// </summary>
    public static void FinishTutorial()
    {
        MainManager.Instance.tutorialNumber = 0;
        SaveDataManager.Instance.playerSettings.showTutorial = "off";
        SaveDataManager.Instance.SavePlayerSettings(false);
    }

    /// <summary>
    /// Keeps at most one arrow. Any previous arrow is removed, and the new one is parented to this
    /// object unless another parent is given. The rotation is applied around z, in degrees.
    /// </summary>
    void PlaceIndicatorArrow(Vector3 position, float rotation = 0f, Transform parent = null)
    {
        if (_indicatorArrow != null)
        {
            RemoveCurrentIndicatorArrow();
        }

        if (parent == null)
        {
            parent = this.transform;
        }

        _indicatorArrow = Instantiate(_indicatorArrowPrefab);
        _indicatorArrow.transform.SetParent(parent);
        _indicatorArrow.transform.localScale = new Vector3(1f, 1f, 1f);
        _indicatorArrow.transform.position = position;

        if (rotation != 0)
        {
            _indicatorArrow.transform.Rotate(new Vector3(0f, 0f, rotation));
        }
    }

    void RemoveCurrentIndicatorArrow()
    {
        if (_indicatorArrow != null)
        {
            Destroy(_indicatorArrow);
        }
        // Cleared even when no arrow existed, so the field never keeps a destroyed reference.
        _indicatorArrow = null;
    }
}
