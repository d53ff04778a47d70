/*
 * A PropertyAttribute with no fields; marking a serialized field with it adds no data.
 */
using UnityEngine;

public class SortingLayerAttribute : PropertyAttribute
{

}
