/*
 * Stores named string flags in the global data's flag list, adding a flag the first time it is set
 * and overwriting its value afterwards.
 */
using System;
using dorvino.code.engine;
using dorvino.code.game.user_data.data;

namespace dorvino.code.game.user_data.states
{
    public class GlobalFlags
    {
        private readonly GlobalData data;

        public GlobalFlags(GlobalData data)
        {
            this.data = data;
        }

        public void SetFlag(string id, string value)
        {
            // Updates the first flag with this id, so setting one id again never adds a second
            // entry.
            var c = data.Flags.Find(x => x.Id == id);

            if (c == null)
            {
                data.Flags.Add(new GlobalFlag(id, value));
            }
            else
            {
                c.Value = value;
            }
        }

        public string GetFlagValue(string id)
        {
            var c = data.Flags.Find(x => x.Id == id);

            // Null when no flag has this id.
            return c?.Value;
        }

        public bool FlagHasValue(string id, string value)
        {
            // True only for an exact match of both id and value; a missing flag gives false.
            var c = data.Flags.Find(x => x.Id == id && x.Value == value);

            return c != null;
        }
    }
}
