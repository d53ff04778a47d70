/*
 * Presents one CharacterData as the player's state. The inventory, reputation, charms and runes
 * helpers each wrap that same instance, and the stat properties read and write it directly, so
 * every change lands in that shared object. RestorePlayerData applies the stored weapons, items
 * and charms back onto a game entity.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.user_data.states
{
    public class PlayerState
    {
        private CharacterData playerData;

        public PlayerState(CharacterData playerData)
        {
            this.playerData = playerData;
            // Each helper is built once here and keeps the CharacterData passed in.
            this.Inventory = new Inventory(playerData);
            this.Reputation = new Reputation(playerData);
            Charms = new PersonalCharms(playerData);
            this.Runes = new Runes(playerData);
        }

        public Reputation Reputation { get; private set; }

        public Inventory Inventory { get; private set; }

        public PersonalCharms Charms { get; private set; }

        public Runes Runes { get; private set; }

        #region Character Stats Accessors
       

        /// <summary>
        /// Setters write straight into playerData.Stats or playerData.Inventory without range
        /// checks, so values such as negative coins are stored as given.
        /// </summary>
        public float BadLuck
        {
            get { return playerData.Stats.BadLuck; }
            set { playerData.Stats.BadLuck = value; }
        }

        public float XP
        {
            get { return playerData.Stats.Experience; }
            set { playerData.Stats.Experience = value; }
        }

        public int NrOfCoins
        {
            get { return playerData.Inventory.Kopeks; }
            set { playerData.Inventory.Kopeks = value; }
        }

        public int NrOfBodyParts
        {
            get { return playerData.Inventory.BodyParts; }
            set { playerData.Inventory.BodyParts = value; }
        }

        public float BodyBonus
        {
            get { return playerData.Stats.BodyBonus; }
        }

        public float MindBonus
        {
            get { return playerData.Stats.MindBonus; }
        }

        public float FateBonus
        {
            get { return playerData.Stats.FateBonus; }
        }
        #endregion

        public void RestorePlayerData(Entity playerEntity)
        {
            // Inventory is restored before charms on the given entity.
            this.Inventory.RestoreWeaponsAndItems(playerEntity);
            this.Charms.RestoreCharms(playerEntity);
        }
    }
}
