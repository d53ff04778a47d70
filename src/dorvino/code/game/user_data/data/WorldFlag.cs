/*
 * A named world flag holding a string state, set at construction and replaced wholesale by
 * SetState.
 */
using System;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class WorldFlag
    {
        public string Id;
        public string State;

        public WorldFlag(string id, string startState)
        {
            Id = id;
            State = startState;
        }

        public void SetState(string state)
        {
            State = state;
        }
    }
}
