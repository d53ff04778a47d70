/*
 * Holds one inspector-assigned ControllerAwarePrompt reference and has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;

public class WeaponDefinitionProperty : MonoBehaviour
{
    public ControllerAwarePrompt ActionPrompt;
}
