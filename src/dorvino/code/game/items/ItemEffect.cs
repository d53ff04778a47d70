/*
 * Base for item behaviours. Every hook is an empty virtual method, so a subclass overrides only
 * the events it reacts to.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.items
{
	public abstract class ItemEffect : MonoBehaviour
	{
		public string RuntimeUniqueId
		{
			get { return name + GetInstanceID(); }
		}

		public virtual void OnEquip(Entity targetEntity)
		{
		}

		public virtual void OnUnequip(Entity targetEntity)
		{
		}

		public virtual void OnConsumed(Entity targetEntity)
		{
		}

		public virtual void OnPickUp(Entity targetEntity)
		{
		}
	}
}
