using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;

/// <summary>
/// Holds a list of toggles and logs the name of each one that is on.
/// </summary>
public class MultipleSelectionWidget : MonoBehaviour
{
    public List<Toggle> ToggleList;

    /// <summary>
    /// Look throug accessible toggles an log their name.
    /// </summary>
    public  void processSelection()
    {
        // process active togglegroup
       
            foreach (var t in ToggleList)
            {
                if (t.isOn)
                {
                    DorvinoDebug.Log(t.name);
                }
            }
        
    }
}
