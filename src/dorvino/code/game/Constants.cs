namespace dorvino.code.game
{
    /*
     * Tweakable constants used in the game.
     * These shouldn't be serialized (in the inspector) because they are constants.
     * If they don't work, it means they need to be compiled and start anew.
     */
    public class Constants
    {
        /// <summary>
        /// These are the perspective values used when drawing the character in the perspective
        /// clearing.
        /// </summary>
        public class Isometric
        {
            /** Angle for calculating the character's x and y scaling when drawing in the first clearing
             * where the perspective is introduced.
             */
            public const float PerspectiveAngle = 60f;

            /** Y rotation for when drawing the character in the perspective clearing.
             * 2 degrees.
             */
            public const float AngleYAdjustment = 2f;

            /** Ratio of the view that is covered vertically by the isometric tilemap.
             */
            public const float IsometricVerticalRatio = 0.7f; // 70 per cent
        }
    }
}
