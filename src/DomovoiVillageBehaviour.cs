/*
 * On Awake, shows FinalGraphics only when the domovoi flag of quest domovois_confusion is
 * "angered", and shows InitialGraphics for any other value, including none.
 */
using UnityEngine;
using dorvino.code.game.utils;

public class DomovoiVillageBehaviour : MonoBehaviour
{
    public GameObject InitialGraphics;
    public GameObject FinalGraphics;

    public void Awake()
    {
        var state = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("domovois_confusion", "domovoi");

        InitialGraphics.SetActive(state != "angered");
        FinalGraphics.SetActive(state == "angered");
    }

}
