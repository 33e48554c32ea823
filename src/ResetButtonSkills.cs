using UnityEngine;
using UnityEngine.UI;

public class ResetButtonSkills : MonoBehaviour
{
    void Start()
    {
        // The flag is cleared whether or not the button was shown, so the button appears on one
        // opening only.
        if (!SkillTreeManager.Instance.canReset)
        {
            gameObject.SetActive(false);
        }

        // turn off after player uses it once
        SkillTreeManager.Instance.canReset = false;
    }

    void Update()
    {
        
    }

}
