/*
 * An event id paired with an integer timestamp.
 */
using System;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class StoryEventEntry
    {
        public string EventId;
        public int Timestamp;
    }
}
