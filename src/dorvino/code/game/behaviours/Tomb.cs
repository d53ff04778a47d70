using UnityEngine;

namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// A tomb that can be opened through its dialogue encounter object.
    /// </summary>
    public class Tomb : MonoBehaviour
    {
        public GameObject dialogueEncounter;
    }
}
