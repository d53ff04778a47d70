/*
 * Wraps a shared list of world flags, each an id with a string state, and answers queries against
 * it; ids are compared exactly and null entries are skipped. ValidateWorldFlagsList checks quest
 * conditions: every required flag must hold its value and no forbidden flag may, with states
 * compared case-insensitively.
 */
using System.Collections.Generic;
using dorvino.code.game.user_data.data;


namespace dorvino.code.game.user_data.states
{
    public class WorldFlags
    {

        private List<WorldFlag> flags;

        public WorldFlags(List<WorldFlag> flags)
        {
            // The list is kept by reference, so flags added here appear in the owner's list.
            this.flags = flags;
        }

        public void InitializeFlag(string id, string state)
        {
            // Unlike UpdateOrCreateNewFlag, this leaves an existing flag's state unchanged.
            WorldFlag flag = this.flags.Find(x => x != null && x.Id == id);
            if (flag == null)
            {
                this.flags.Add(new WorldFlag(id, state));
            }
        }

        public void UpdateOrCreateNewFlag(string id, string state)
        {
            WorldFlag flag = this.flags.Find(x => x != null && x.Id == id);
            if (flag == null)
            {
                this.flags.Add(new WorldFlag(id, state));
            }
            else
            {
                flag.SetState(state);
            }
        }

        public bool FlagHasState(string id, string state)
        {
            // Matches any entry with both the id and the state, whereas GetFlagState reads the
            // first entry with the id.
            WorldFlag flag = this.flags.Find(x => x != null && x.Id == id && x.State == state);
            return flag != null;
        }

        public string GetFlagState(string id)
        {
            WorldFlag flag = this.flags.Find(x => x != null && x.Id == id);
            return flag == null ? null : flag.State;
        }

        public bool HasFlag(string flagId)
        {
            // A flag whose state is null counts as absent.
            return this.GetFlagState(flagId) != null;
        }

        public bool ValidateWorldFlagsList(List<QuestFlag> requriedFlags, List<QuestFlag> forbiddenFlags)
        {
            if (requriedFlags != null && requriedFlags.Count > 0)
            {
                // check that every required flag is present in world state
                foreach (var worldFlag in requriedFlags)
                {
                    // A missing flag has state null, which compares unequal to any non-null
                    // required value and so fails; a required ("door", "open") passes when the
                    // state is "OPEN".
                    if (string.Compare(GetFlagState(worldFlag.FlagId), worldFlag.FlagValue, System.StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        return false;
                    }
                }
            }

            if (forbiddenFlags != null && forbiddenFlags.Count > 0)
            {
                // reject if any forbidden flag is set
                foreach (var worldFlag in forbiddenFlags)
                {
                    // A forbidden value of null matches an absent flag, so such an entry rejects
                    // when the flag is missing.
                    if (string.Compare(GetFlagState(worldFlag.FlagId), worldFlag.FlagValue, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
