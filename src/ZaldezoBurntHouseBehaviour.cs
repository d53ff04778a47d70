using UnityEngine;

/// <summary>
/// Both methods have empty bodies, so this component has no effect.
/// </summary>
public class ZaldezoBurntHouseBehaviour : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
