using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; it does nothing when attached.
/// </summary>
public class CM_PoludnicaBoilingPitcher : MonoBehaviour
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
