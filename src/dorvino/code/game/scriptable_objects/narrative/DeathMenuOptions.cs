using System;
using UnityEngine;
using dorvino.code.game.scriptable_objects.narrative;

namespace dorvino.code.game.scriptable_objects.narrative
{
    /// <summary>
    /// How the player is brought back after dying.
    /// </summary>
    [Serializable]
    public enum DeathReviveType
    {
        /// <summary>
        /// Both listed cases count as helper revives.
        /// </summary>
        RevivedByHelper, // crawling or the Black Cat
        RevivedByMagic,
        RevivedAtACost
    }
    
    /// <summary>
    /// The kinds of options offered on the death menu.
    /// </summary>
    [Serializable]
    public enum DeathOptionSubtype
    {
        CrossroadDeathOption,
        /// <summary>
        /// Covers both listed masks.
        /// </summary>
        MagicItemOption, // abandoned mask or Death Mask
        WorldFlagOption,
        PayACostOption,
        FinalDeathOption
    }
}
