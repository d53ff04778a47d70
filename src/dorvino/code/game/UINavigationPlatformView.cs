using UnityEngine;

namespace dorvino.code.game
{
    /// <summary>
    /// Sits beside a UINavigationController whose elements are laid out in another order on this
    /// platform, and maps a pointer index to the element index. An index without an entry is kept.
    /// </summary>
    public class UINavigationPlatformView : MonoBehaviour
    {
        public int[] MappedIndices;

        public int GetMappedIndex(int index)
        {
            if (MappedIndices == null || index < 0 || index >= MappedIndices.Length)
            {
                return index;
            }
            return MappedIndices[index];
        }
    }
}
