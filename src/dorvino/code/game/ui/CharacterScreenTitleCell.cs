/*
 * Title cell whose text is set once, at Start, from the localized string for TextID.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dorvino.code.game.ui
{
public class CharacterScreenTitleCell : CharacterScreenTableCell {
    public string TextID;
    public Text Title;

    public void Start() {
        Title.text = LocalizedStrings.GetString(TextID);
    }
}
}
