using UnityEngine;

/// <summary>
/// Sets the mouse cursor: the normal cursor in the size and colour of the player's settings,
/// applied on start and whenever the settings change them.
/// </summary>
public class CursorManager : MonoBehaviour
{
    public static CursorManager Instance;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        SetNormalCursor();
    }

    /// <summary>
    /// One texture for each size ("on" is the large cursor) and colour ("#ffd740ff").
    /// </summary>
    public void SetNormalCursor()
    {
        SaveDataManager.PlayerSettings settings = SaveDataManager.Instance.playerSettings;
        string size = settings.cursorSize == "on" ? "large" : "normal";
        Texture2D texture = Resources.Load<Texture2D>("Cursors/cursor_" + size + "_" + settings.cursorColor.TrimStart('#'));
        Cursor.SetCursor(texture, Vector2.zero, CursorMode.Auto);
    }
}
