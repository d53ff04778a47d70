using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Stops the conversation and ends the current story chapter.
	/// </summary>
	public class SequencerCommandRaltenexChapterEnd : SequencerCommand
	{
		public SequencerCommandRaltenexChapterEnd()
		{
		}

		/// <summary>
		/// The conversation is stopped before the chapter ends, so the next chapter does not start
		/// with this dialogue still open.
		/// </summary>
		public void Start()
		{
			DialogueManager.StopConversation();
			DorvinoGame.Stories.DoChapterEnd(true, ChapterEndOptions.AutoAdvance);
			Stop();
		}
		
	}
}
