/*
 * Keeps Target disabled until the world flag test of FlagId against FlagValue equals CheckEquals,
 * polling every five seconds, then enables it and stops checking.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class EnableComponentOnFlag : MonoBehaviour
    {
        const float CheckTime = 5f;

        public Behaviour Target;

        public string FlagId;
        public string FlagValue;

        public bool CheckEquals;

        private void Awake()
        {
            StartCoroutine(CheckCondition());
        }

        IEnumerator CheckCondition()
        {
            Target.enabled = DorvinoGame.CurrentGame.WorldFlags.FlagHasState(FlagId, FlagValue) == CheckEquals;
            // The check runs once immediately; if it already passes the loop never starts, and
            // otherwise each pass rechecks and then waits.
            while (!Target.enabled)
            {
                Target.enabled = DorvinoGame.CurrentGame.WorldFlags.FlagHasState(FlagId, FlagValue) == CheckEquals;
                yield return new WaitForSeconds(CheckTime);
            }
        }

    }
}
