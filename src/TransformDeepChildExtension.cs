/*
 * Finds the first transform named aName in breadth-first order, starting with aParent itself, so
 * shallower matches win. It returns null when there is no match.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformDeepChildExtension
{
	//Breadth-first search
	public static Transform FindDeepChild( this Transform aParent, string aName )
	{
		var queue = new Queue<Transform>();
		queue.Enqueue(aParent);
		while( queue.Count > 0 )
		{
			var c = queue.Dequeue();
			if( c.name == aName )
				return c;
			foreach( Transform t in c )
				queue.Enqueue(t);
		}
		return null;
	}
}
