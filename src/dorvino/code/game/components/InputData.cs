/*
 * Holds one entity's input state as plain flags, mostly Pressed, Down and Up per action. It also
 * records whether any user input was seen and the last button id. It has no logic, so writers and
 * readers decide when values refresh.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.components
{
    public class InputData : DorvinoComponent
    {
        public bool MeleeIsPressed;
        public bool MeleeIsDown;
        public bool MeleeIsUp;

        public bool RangedIsPressed;
        public bool RangedIsDown;
        public bool RangedIsUp;
        
        public bool ItemIsPressed;
        
        public bool SecondaryIsPressed;
        public bool SecondaryIsDown;
        public bool SecondaryIsUp;

        public bool InventoryIsPressed;

        public bool UserInputDetected;

        public uint LastButtonPressedId;

        public bool BlockIsPressed;
        public bool SprintIsPressed;
        public bool SprintIsDown;
        public bool SprintIsUp;

        public bool DodgeIsPressed;
        public bool DodgeIsDown;
        public bool DodgeIsUp;
    }
}
