/*
 * When this entity is destroyed, it hides the dialogue encounter and ends the active chapter if
 * the current quest's "brother_tied" flag is set.
 */
using NodeCanvas.BehaviourTrees;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.utils;

public class BanditLeaderBehaviour: DorvinoBehaviour {
	BehaviourTreeOwner behaviourTree;
	private DialogueEncounter dialogueEncounter;

	void Start () {
		// The encounter is looked up under the parent, so Start must have run before a Destroyed
		// event arrives.
		dialogueEncounter = this.transform.parent.GetComponentInChildren<DialogueEncounter>();
	}
	
	protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
		base.OnSelfEvent (eventId, eventArgs);

		if (eventId == DorvinoEvents.Destroyed) {
			dialogueEncounter.gameObject.SetActive(false);	
			
			string activeQuest = DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState.QuestId;
			// The flag is compared as the exact string "true"; any other value, including null,
			// counts as not tied.
			bool brotherTied = DorvinoGame.CurrentGame.Narrative.GetQuestFlag(activeQuest, "brother_tied") == "true";
	
			if (brotherTied) {
				DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
			}
		}
	}
}
