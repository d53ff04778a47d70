using dorvino.code.engine;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// This behaviour should only be on objects that are part of the BossScene
    /// </summary>
    class BossRoom : DorvinoBehaviour
    {
        
    }
}
