/*
 * While an object tagged "Player" is inside this trigger, GiantHen sits on the "Enemy" layer; when
 * such an object leaves, GiantHen moves to "EnvironmentBox".
 */
using UnityEngine;
using dorvino.code.engine;

public class SwitchLayerOnTriggerBehaviour :DorvinoBehaviour
{
    public GameObject GiantHen;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            GiantHen.layer = LayerMask.NameToLayer("Enemy");
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            GiantHen.layer = LayerMask.NameToLayer("EnvironmentBox");
        }

    }
}
