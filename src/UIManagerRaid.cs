using UnityEngine;
using TMPro;

public class UIManagerRaid : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
