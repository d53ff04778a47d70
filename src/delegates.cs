/*
 * Declares parameterless callbacks for chapters, gameplay dialogue and cutscenes, a dialogue
 * callback taking results and tag data, and a struct bundling cutscene-end options.
 */
using System.Collections;
using System.Collections.Generic;
using dorvino.code.game.enums;

public delegate void ChapterEnd();
public delegate void ChapterStart();
public delegate void GameplayDialogueCallback();

public struct RaltenexEndCutsceneOptions
{
    public RaltenexCutsceneCallback callbackOnEnd;
    public IEnumerator routineDuringFadeout;
    public GameDirectorState nextState;
    public RaltenexOverlayState nextOverlayState;
}

public delegate void RaltenexCutsceneCallback();
/// <summary>
/// Receives the dialogue results alongside an untyped tag object.
/// </summary>
public delegate void RaltenexDialogueCallback(RaltenexDialogueResults dialogueResults, object tagData);
