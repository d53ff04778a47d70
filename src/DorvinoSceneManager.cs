/*
 * Base for scene manager systems: on start it applies the saved language code to localized strings
 * when a Globals instance exists, and Destroy forwards to an empty virtual OnDestroy for
 * subclasses.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game;
using dorvino.code.game.utils;

public class DorvinoSceneManager : DorvinoSystem
{
    void Destroy()
    {
        OnDestroy();
    }
    
    protected override void OnStart()
    {
        base.OnStart();
        if (Globals.Instance != null)
        {
            LocalizedStrings.ChangeLanguage(DorvinoGame.MetaData.Settings.LanguageCode);
        }
    }

    protected virtual void OnDestroy()
    {
    }
}
