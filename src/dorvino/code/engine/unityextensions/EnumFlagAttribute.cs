/*
 * A PropertyAttribute with no fields and an empty constructor, used only as a marker on serialized
 * fields.
 */
using UnityEngine;

namespace dorvino.code.engine.unityextensions
{
    public class EnumFlagAttribute : PropertyAttribute
    {


        public EnumFlagAttribute()
        {
        }
    }
}
