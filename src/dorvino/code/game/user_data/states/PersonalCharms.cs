/*
 * Keeps a character's perk and blessing ids in its CharmsData and keeps their effects on a player
 * entity in step with those lists. Adding an id stores it, then looks up its
 * PersonalCharmDefinition and calls OnApply. ClearCurses and ClearBlessings call OnRemove before
 * dropping ids, while RemovePerk and RemoveBlessing only edit the lists. RestoreCharms re-applies
 * every stored id, perks first and then blessings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using dorvino.code.engine;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.user_data.states
{
    public class PersonalCharms
    {
        /// <summary>
        /// List of perks
        /// Removal is handled by this component.
        /// </summary>
        CharmsData charmsData;

        public PersonalCharms(CharacterData data)
        {
            this.charmsData = data.Charms;
        }

        public int BlessingsCount { get { return charmsData.Blessings.Count; } }



        /// <summary>
        /// adds a perk to the perk list.
        /// </summary>
        /// <param name="playerEntity"></param>
        /// <param name="charm"></param>
        public void AddPerk(Entity playerEntity, PersonalCharmDefinition charm)
        {
            if (charm == null) return;
            // No duplicate check: adding a perk that is already held stores a second copy and
            // applies it again.
            charmsData.Perks.Add(charm.Id);
            ApplyCharm(playerEntity, charm);
        }

        public PersonalCharmDefinition AddPerk(Entity playerEntity, string charm_id)
        {
            // The id is stored before it is looked up, so an unknown id stays in Perks while
            // ApplyCharm returns null and applies nothing.
            charmsData.Perks.Add(charm_id);
            return ApplyCharm(playerEntity, charm_id);
        }

        /// <summary>
        /// Add a charm of being cursed from a mysterious being.
        /// </summary>
        /// <param name="playerEntity"></param>
        public PersonalCharmDefinition AddBlessing(Entity playerEntity, string charm_id)
        {
            // If it exists, don't add anything
            if (HasBlessing(charm_id))
            {
                // The definition may be missing even when the id is already held.
                PersonalCharmDefinition existing = Globals.Content.PersonalCharms.GetById(charm_id);
                // But! Only if it's not multiple instances!
                if (existing == null || existing.SingleInstance)
                {
                    // Nothing is added here, so the caller gets the held definition back, or null
                    // if it is missing; a blessing that is not SingleInstance falls through and
                    // gets a second entry and a second OnApply.
                    return existing;
                }
            }
            charmsData.Blessings.Add(charm_id);
            return ApplyCharm(playerEntity, charm_id);
        }

        public bool HasBlessing(string charm_id)
        {
            return charmsData.Blessings.Contains(charm_id);
        }

        public void RemoveBlessing(string charm_id)
        {
            // Every copy goes, for example [a, b, a] becomes [b]; OnRemove is not called.
            charmsData.Blessings.RemoveAll(x => x == charm_id);
        }

        public bool HasPerk(string perk_id)
        {
            return charmsData.Perks.Contains(perk_id);
        }

        public void RemovePerk(string perk_id)
        {
            charmsData.Perks.RemoveAll(x => x == perk_id);
        }

        public ReadOnlyCollection<string> GetPersonalCharmIds()
        {
            // Perks come before blessings, and duplicates are kept, so RestoreCharms applies each
            // copy.
            List<string> charmsIdsList = new List<string>();
            foreach (var item in charmsData.Perks)
            {
                charmsIdsList.Add(item);
            }
            foreach (var item in charmsData.Blessings)
            {
                charmsIdsList.Add(item);
            }
            return charmsIdsList.AsReadOnly();
        }

        /// <summary>
        /// Remove all curses from the player.
        /// </summary>
        /// <param name="playerEntity"></param>
        public void ClearCurses(Entity playerEntity)
        {
            // Ids are collected first because removing from Blessings inside its own foreach would
            // throw.
            List<string> cursesToRemove = new List<string>();
            foreach (var item in charmsData.Blessings)
            {
                var charmDef = Globals.Content.PersonalCharms.GetById(item);
                if (charmDef && charmDef.Tags.HasTag("curse"))
                {
                    cursesToRemove.Add(item);
                    charmDef.OnRemove(playerEntity);
                }
            }
            foreach (var item in cursesToRemove)
            {
                // Remove drops one copy per call; a curse held twice appears twice in
                // cursesToRemove, so both copies go and OnRemove ran twice.
                charmsData.Blessings.Remove(item);
            }
        }

        internal void ClearBlessings(Entity playerEntity)
        {
            foreach (var item in charmsData.Blessings)
            {
                var charmDef = Globals.Content.PersonalCharms.GetById(item);
                if(charmDef)
                    charmDef.OnRemove(playerEntity);
            }
            // Ids with no definition got no OnRemove but are cleared all the same.
            charmsData.Blessings.Clear();
        }

        private void ApplyCharm(Entity playerEntity, PersonalCharmDefinition charm)
        {
            if (charm != null)
                charm.OnApply(playerEntity);
        }

        private PersonalCharmDefinition ApplyCharm(Entity playerEntity, string charmId)
        {
            var charm = Globals.Content.PersonalCharms.GetById(charmId);
            ApplyCharm(playerEntity, charm);
            return charm;
        }

        public void RestoreCharms(Entity playerEntity)
        {
            foreach (var charmDefinitionId in GetPersonalCharmIds())
            {
                // Nothing is removed first, so calling this twice on the same entity applies every
                // charm twice.
                ApplyCharm(playerEntity, charmDefinitionId);
            }
        }
    }
}
