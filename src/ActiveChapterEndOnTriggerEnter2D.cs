/*
 * Ends the active narrative chapter when a collider tagged Player enters this object's 2D trigger.
 * Any other collider is ignored.
 */
using dorvino.code.game.utils;

public class ActiveChapterEndOnTriggerEnter2D : UnityEngine.MonoBehaviour
{
    private void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;
        
        DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
    }
}
