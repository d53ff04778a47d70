/*
 * A MonoBehaviour whose Start method is empty, so attaching it does nothing.
 */
using UnityEngine;

public class UISettingsValuesApplier : MonoBehaviour
{
    void Start()
    {
        
    }
}
