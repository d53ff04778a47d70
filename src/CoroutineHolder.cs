using UnityEngine;
using UnityEngine.Serialization;
using dorvino.code.game.content;
using dorvino.code.game.utils;

/// <summary>
/// An empty MonoBehaviour.
/// </summary>
public class CoroutineHolder : MonoBehaviour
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
