/*
 * A component whose Start and Update callbacks perform no work.
 */
using UnityEngine;

public class ScaleGameObject : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        
    }
}
