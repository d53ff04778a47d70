/*
 * Context-menu tool that lays this object's children out on a grid scaled by distance, using world
 * positions.
 */
using UnityEngine;

public class ArrangeChildren : MonoBehaviour
{
    public float distance = 25;

    [ContextMenu("Arrange Children")]
    private void ArrangeChildrenEx()
    {
        var childrenCount = transform.childCount;
        
        var cols = childrenCount / 8;
        for (int i = 0; i < childrenCount; i++)
        {
            var col = i / 4;
            var row = i % 4;
            
            var child = transform.GetChild(i);
            // Each column holds four children, and every child is shifted by childCount/8 columns.
            // With 10 children, child 5 lands at (1+1, 1)*25 = (50, 25).
            child.position = new Vector3(cols + col, row) * distance;
        }
    }
    
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }
}
