/*
 * A Unity component whose Start and Update hooks are empty, so it adds no behaviour.
 */
using DG.Tweening;
using UnityEngine;
using dorvino.code.game.behaviours;

public class OozeBehaviour : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
