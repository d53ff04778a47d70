/*
 * Adds no members, so it behaves exactly like CharacterScreenExpandingCell.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.ui;

public class CharacterScreenCharmCell : CharacterScreenExpandingCell
{

}
