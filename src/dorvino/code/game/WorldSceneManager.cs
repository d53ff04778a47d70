/*
 * Sets the in-game camera's orthographic size to 7.5 when the scene starts, and stops the ambient
 * soundtrack when it is destroyed, first checking that the globals instance still exists.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game {
    public class WorldSceneManager : DorvinoSceneManager {
        protected override void OnStart() {
            base.OnStart();

            Globals.Instance.InGameCamera.orthographicSize = 7.5f;
        }

        protected override void OnUpdate() {
            base.OnUpdate();
        }

        private void OnNewPlayerSpawned(DorvinoEventArgs eventArgs) {
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            if (Globals.Instance) {
                Globals.Instance.Soundtrack.StopAmbient();
            }
        }
    }
}
