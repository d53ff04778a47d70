/*
 * Base MonoBehaviour that holds off a subclass's OnStart until Globals.Instance exists, calls it
 * once, and from then on calls OnUpdate every frame.
 */
using dorvino.code.game.utils;

namespace dorvino.code.engine
{
    public class DorvinoSystem : UnityEngine.MonoBehaviour
    {
        private bool isStarted;

        private void Awake()
        {
            isStarted = false;
        }

        private void Update()
        {
            if (!isStarted)
            {
                // Until globals exist, neither hook runs, so OnUpdate can never run before
                // OnStart.
                if (!Globals.Instance)
                    return;

                OnStart();
                isStarted = true;
            }

            OnUpdate();
        }

        protected virtual void OnStart() { }

        protected virtual void OnUpdate() { }
    }
}
