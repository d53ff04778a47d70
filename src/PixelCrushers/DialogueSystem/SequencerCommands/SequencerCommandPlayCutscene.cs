/*
 * Starts a dialogue cutscene through the director and decides what the game does when it finishes.
 * Parameter 0 names the cutscene. Parameter 1 picks the director state, the overlay state, an
 * optional routine to run during the fade-out and the end callback. The default callback ends the
 * command. The endgame and miller branches add routines that move the player to a spawn point
 * after one frame. The endgame callback also stops the conversation, opens the end Raltenex
 * dialogue, updates the main quest chapter and saves.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.gameplay;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Params:
	/// 1) Cutscene
	/// Jump back into dialogue when finished. 
	/// </summary>
	public class SequencerCommandPlayCutscene : SequencerCommandDorvinoBase
	{
		public SequencerCommandPlayCutscene()
		{
		}

		protected override void OnStart()
		{
			SetContinueBehaviour(true, true, true);
			var cutsceneName = GetParameter(0);
			var nextSceneId = GetParameter(1);
			// These defaults stay in force when parameter 1 is missing or unknown, which gives the
			// same result as "dialogue".
			var cutsceneOptions = new RaltenexEndCutsceneOptions()
			{
				callbackOnEnd = DorvinoDirector_CutsceneFinished,
				nextState = GameDirectorState.Dialogue,
				nextOverlayState = RaltenexOverlayState.RaltenexOverlayStateGame
			};
			switch (nextSceneId)
			{
				case "dialogue":
					cutsceneOptions.nextState = GameDirectorState.Dialogue;
					cutsceneOptions.nextOverlayState = RaltenexOverlayState.RaltenexOverlayStateGame;
					break;
				case "raltenex":
					cutsceneOptions.nextState = GameDirectorState.Dialogue;
					cutsceneOptions.nextOverlayState = RaltenexOverlayState.RaltenexOverlayStateStory;
					break;
				case "gameplay":
					cutsceneOptions.nextState = GameDirectorState.Gameplay;
					cutsceneOptions.nextOverlayState = RaltenexOverlayState.RaltenexOverlayStateGame;
					break;
				case "go_to_endgame":
					// Calling an iterator method only creates the enumerator; its body does not
					// run until the director iterates it during the fade-out.
					cutsceneOptions.routineDuringFadeout = PrepareEndgameTransition();
					cutsceneOptions.callbackOnEnd = EndGameCutsceneFinished;
					cutsceneOptions.nextState = GameDirectorState.Dialogue;
					// This branch keeps the default Game overlay because it sets no overlay state
					// of its own.
					break;
				case "go_to_miller_goodbye":
					// In this branch the command ends inside the fade-out routine, not in the end
					// callback.
					cutsceneOptions.routineDuringFadeout = PrepareMillerGoodbyeTransition();
					cutsceneOptions.callbackOnEnd = LeshyEndQuestCutsceneFinished;
					cutsceneOptions.nextState = GameDirectorState.Gameplay;
					cutsceneOptions.nextOverlayState = RaltenexOverlayState.RaltenexOverlayStateGame;
					break;
				case "go_to_onion_kingdom":
					// This branch replaces the callback, so EndCommand is never called through
					// DorvinoDirector_CutsceneFinished.
					cutsceneOptions.callbackOnEnd = PreparePostOnionKingdomTransition;
					cutsceneOptions.nextState = GameDirectorState.Gameplay;
					cutsceneOptions.nextOverlayState = RaltenexOverlayState.RaltenexOverlayStateGame;
					break;
				
			}
			DorvinoGame.Director.DoDialogueCutscene(cutsceneName, cutsceneOptions);
		}

		void DorvinoDirector_CutsceneFinished()
		{
			// This is the default end callback, used by every branch that does not replace it.
			EndCommand();
		}
		
		IEnumerator PrepareEndgameTransition()
		{
			yield return null; //need delay to ensure director is in gameplay state when trying to position player
			var playerEntity = Globals.Instance.CurentGameState.GetPlayer(0).Entity;
			// The player is placed at the "EndgameTapestry" spawn point once a frame has passed.
			LevelRuntime.PlaceEntityAtSpawnPoint(playerEntity, "EndgameTapestry");
		}

		void PreparePostOnionKingdomTransition()
		{
			// The onion_kingdom chapter end is handed to the stories system, together with the id
			// of the entry that follows it.
			DorvinoGame.Stories.HandleChapterEnd("onion_kingdom","onion_kingdom.start");
		}
		
		void EndGameCutsceneFinished()
		{	
			// The order is: end the command, stop the conversation, start the end Raltenex
			// dialogue, record the endgame chapter as in progress, and save, so the save includes
			// the updated chapter.
			EndCommand();
			DialogueManager.StopConversation();
			DorvinoGame.Director.DoRaltenexDialogue(RaltenexDialogueData.FromConversation("Quest/Wedding/EndGame/RaltenexEnd"), null, null);
			DorvinoGame.CurrentGame.Narrative.UpdateActiveChapter("zaldezo_main_quest", "endgame",
				dorvino.code.game.user_data.data.ProgressState.InProgress, "icon_main_quest_endgame");
			DorvinoGame.SaveCurrentGameData();
		}
		
		IEnumerator PrepareMillerGoodbyeTransition()
		{
			yield return null; //need delay to ensure director is in gameplay state when trying to position player
			var playerEntity = Globals.Instance.CurentGameState.GetPlayer(0).Entity;
			LevelRuntime.PlaceEntityAtSpawnPoint(playerEntity, "MillerGoodbye");
			EndCommand(); //we need to lock dialogue while we move the player in position
			DialogueManager.StopConversation();
		}
		
		void LeshyEndQuestCutsceneFinished()
		{	
			// The command already ended inside PrepareMillerGoodbyeTransition, so this callback
			// only resumes gameplay.
			DorvinoGame.Director.StartGameplay(true);
		}
	}
}
