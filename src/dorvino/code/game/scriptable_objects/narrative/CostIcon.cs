/*
 * Serializable pairing of a string ID with its sprite icon.
 */
using System;
using UnityEngine;

namespace dorvino.code.game.scriptable_objects.narrative
{
    [Serializable]
    public struct CostIcon
    {
        public string ID;
        public Sprite Icon;
    }
}
