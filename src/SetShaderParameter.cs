/*
 * At start, sets the named float on this renderer's material to a random value between min and
 * max.
 */
using UnityEngine;

public class SetShaderParameter : MonoBehaviour
{
    public string parameterName;
    public float min;
    public float max = Mathf.PI;

    void Start()
    {
        GetComponent<Renderer>().material.SetFloat(parameterName, Random.Range(min, max));
    }

}
