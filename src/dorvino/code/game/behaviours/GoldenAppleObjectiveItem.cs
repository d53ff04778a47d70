using UnityEngine;

using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;



namespace dorvino.code.game.behaviours
{
	internal class GoldenAppleObjectiveItem : ObjectiveItem
	{
		public GameObject RoomExit;

		protected override void OnSelfEvent( uint eventId, engine.DorvinoEventArgs eventArgs )
		{
			//VANILLA BEHAVIOURS
			if (eventId == engine.DorvinoEvents.InteractedWith)
			{
				// open the exit from the room here after the 1st pickup. 
				RoomExit.SetActive( true );
			}

			// The base handler runs after the exit is shown, so the exit is already active when
			// the objective's own pickup handling runs.
			base.OnSelfEvent( eventId, eventArgs );
		}
	}
}
