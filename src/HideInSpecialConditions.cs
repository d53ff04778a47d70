using UnityEngine;
using dorvino.code.game.utils;

public class HideInSpecialConditions : MonoBehaviour
{
    public bool RestrictToDemo;
    public bool RestrictToDevMode;

    void Start()
    {
        var isDemo = DorvinoGame.MetaData != null && DorvinoGame.MetaData.Settings.IsDemoMode;
        var isDevMode = DorvinoGame.IsDevMode;

        // The +demomode launch argument forces demo behaviour in any case of letters, even when
        // the settings do not ask for it.
        foreach( var arg in System.Environment.GetCommandLineArgs() )
        {
            if( arg.Equals( "+demomode", System.StringComparison.InvariantCultureIgnoreCase ) )
            {
                isDemo = true;
            }
        }

        // this is just a simple trick that avoids using compiler flags (and coopting one for our needs)
        if (RestrictToDemo && isDemo == false)
        {
            // When both flags are set, the object stays active only in a demo that is also in dev
            // mode.
            gameObject.SetActive(false);
        }

        if( RestrictToDevMode && isDevMode == false )
        {
        	gameObject.SetActive(false);
        }
    }
}
