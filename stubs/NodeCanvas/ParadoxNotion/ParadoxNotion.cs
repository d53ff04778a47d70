// Stand-in for the ParadoxNotion framework (ParadoxNotion, ParadoxNotion.Design, ParadoxNotion.Services): comparisons, the two drawer attributes the game's Attributes.cs lacks, and the coroutine host.
using System;
using UnityEngine;

namespace ParadoxNotion
{
    public enum CompareMethod
    {
        EqualTo,
        GreaterThan,
        LessThan,
        GreaterOrEqualTo,
        LessOrEqualTo
    }

    public static class OperationTools
    {
        public static string GetCompareString(CompareMethod cm)
        {
            switch (cm)
            {
                case CompareMethod.EqualTo: return " == ";
                case CompareMethod.GreaterThan: return " > ";
                case CompareMethod.LessThan: return " < ";
                case CompareMethod.GreaterOrEqualTo: return " >= ";
                default: return " <= ";
            }
        }

        public static bool Compare(float a, float b, CompareMethod cm, float floatingPoint)
        {
            switch (cm)
            {
                case CompareMethod.EqualTo: return Math.Abs(a - b) <= floatingPoint;
                case CompareMethod.GreaterThan: return a > b;
                case CompareMethod.LessThan: return a < b;
                case CompareMethod.GreaterOrEqualTo: return a >= b;
                default: return a <= b;
            }
        }
    }
}

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SliderFieldAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public SliderFieldAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PopupFieldAttribute : Attribute
    {
        public readonly string staticPath;

        public PopupFieldAttribute(string staticPath)
        {
            this.staticPath = staticPath;
        }
    }
}

namespace ParadoxNotion.Services
{
    // Hidden object that runs the coroutines tasks start (tasks are not MonoBehaviours).
    public class MonoManager : MonoBehaviour
    {
        private static MonoManager _current;

        /// <summary>
        /// This host only runs coroutines. ParadoxNotion's MonoManager also raises per-frame update
        /// events for code that is not a MonoBehaviour.
        /// </summary>
        public static MonoManager current
        {
            get
            {
                if (_current == null)
                {
                    var go = new GameObject("_MonoManager");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    _current = go.AddComponent<MonoManager>();
                }
                return _current;
            }
        }
    }
}
