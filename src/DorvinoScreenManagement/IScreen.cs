using UnityEngine;

namespace DorvinoScreenManagement
{
    /// <summary>
    /// A screen the ScreenStack can show and hide. A menu is hidden when another screen covers it.
    /// </summary>
    public interface IScreen
    {
        bool IsMenu { get; }

        YieldInstruction Add();

        YieldInstruction Remove();
    }
}
