using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; it holds no state and does nothing.
/// </summary>
public class CorruptedPodOozeBossCinematicBehaviour : MonoBehaviour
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
