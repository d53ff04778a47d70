/*
 * A one-dimensional transition that yields a Value of type T, can restart, reverse in place, and
 * report completion and direction.
 */
using UnityEngine;

namespace dorvino.code.game.utils
{
    public interface ITransition1D<T>
    {
        void Reinitialize();
        T Value { get; }

        bool IsFinished { get; }

        void ReverseInPlace();
        TransitionDirection Direction { get; }
    }
    
}
