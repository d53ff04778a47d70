/*
 * Score a personality earned from one event, with the event id and description.
 */
using System;
using UnityEngine;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class PersonalityEventScore
    {
        public string PersonalityId;
        public string EventId;
        public int TotalScore;
        public string EventDescription;
    }
}
