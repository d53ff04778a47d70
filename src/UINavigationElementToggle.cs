/*
 * Pairs a navigation element with a Toggle, lighting an optional background while selected and
 * flipping the toggle when triggered.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINavigationElementToggle : UINavigationElement {
    
	public GameObject background;
    private Toggle toggle;
    
    private void Start() {
        toggle = GetComponent<Toggle>();
    }

    public override void Selected() {
        base.Selected();
        if (background) {
            background.SetActive(true);
        }
    }
    
    public override void Deselected() {
        base.Deselected();
        if (background) {
            background.SetActive(false);
        }
    }
    
    /// <summary>
    /// Relies on Start having cached the Toggle, and inverts isOn rather than setting a fixed
    /// value.
    /// </summary>
    public override void Trigger() {
        toggle.isOn = !toggle.isOn;
    }
}
