using UnityEngine;
using dorvino.code.engine;


namespace dorvino.code.game.behaviours.dialogue
{
    /* Description:
     * Dialogue Actor Component that exposes stats for each character speaking in the dialogue
     */
    [System.Serializable]
    public class DialogueActor : MonoBehaviour
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+InkIds.Values")]
        public string InkId;                          // Character Name ID
        public Entity Entity;                       // Optional Entity to fetch sprites to and avoid behaviour and image loading
        public Vector2 SpeechBubbleOffset;    // Offset spawn of speech bubble
        public bool conversationOngoing;

    }
}
