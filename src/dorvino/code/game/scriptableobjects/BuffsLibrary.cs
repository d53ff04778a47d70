using dorvino.code.game.buffs;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class BuffsLibrary : ContentTypeLibrary<Buff>
    {
        /// <summary>
        /// Forces Id to match the buff's GameObject name when the list is rebuilt.
        /// </summary>
        protected override void OnRebuild(Buff item)
        {
            base.OnRebuild(item);

            // Keeping Id equal to the object name makes id lookups and name lookups return the
            // same buff.
            if (item.Id != item.gameObject.name)
            {
                item.Id = item.gameObject.name;
            }
        }
    }
}
