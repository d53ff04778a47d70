/*
 * When this object is destroyed, turns on every sprite renderer listed in sprites.
 */
using UnityEngine;

public class EnableSpriteOnDestroy : MonoBehaviour {

	public SpriteRenderer[] sprites;

    public EnableSpriteOnDestroy()
    {
    }

    private void OnDestroy()
    {
        foreach (var sr in sprites)
        {
            sr.enabled = true;
        }
    }
}
