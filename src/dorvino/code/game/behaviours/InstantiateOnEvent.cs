/*
 * Spawns an unrotated copy of Prefab at this object's position on each self event whose id equals
 * DorvinoEvent, after the base handler has run.
 */
using UnityEngine;

namespace dorvino.code.game.behaviours
{
	public class InstantiateOnEvent : engine.DorvinoBehaviour
	{
		public GameObject Prefab;
		public uint DorvinoEvent;

		protected override void OnSelfEvent( uint eventId, engine.DorvinoEventArgs eventArgs )
		{
			base.OnSelfEvent( eventId, eventArgs );

			if( eventId == DorvinoEvent )
			{
				GameObject.Instantiate( Prefab, transform.position, Quaternion.identity );
			}
		}        
	}
}
