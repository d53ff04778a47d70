/*
 * Asset that maps personality ids to lists of perk charm definitions through a list of CharmsSet
 * entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.scriptableobjects;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class CharmsSet
    {
        public string PersonalityID;
        public List<PersonalCharmDefinition> Perks;
    }
    
    [Serializable]
    public class PersonalitiesCharmsData : ScriptableObject
    {
        public List<CharmsSet> PersonalityCharms;
    }
}
