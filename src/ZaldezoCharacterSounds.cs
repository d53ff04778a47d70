/*
 * Zaldezo's character sounds: effect event ids are built from the animation id under the zaldezo
 * event folder, and a returning hammer plays the catch sound.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;
using FMODUnity;

public class ZaldezoCharacterSounds : CharacterSounds {

    [EventRef] public string HammerReturnedSoundID;

    protected override string GetCharacterSfxEventId(string animationId) {
        // Only the animation id is inserted into the path, so "hammer_catch" gives
        // "event:/zaldezo/zaldezo_hammer_catch".
        return string.Format("event:/zaldezo/zaldezo_{1}", characterId, animationId);
    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
        // The base handling runs first, and HammerReturned then adds the catch sound on top of it.
        base.OnSelfEvent(eventId, eventArgs);
        switch (eventId) {
            case DorvinoEvents.HammerReturned:
                {
                    TryPlayCharacterSound("hammer_catch");
                    break;
                }
        }
    }
}
