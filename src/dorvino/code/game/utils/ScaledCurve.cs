/*
 * Evaluates the curve at a time and multiplies the result by Scale, or by InputScale when
 * UseInputScale is set and a non-zero input direction is passed.
 */
using UnityEngine;

namespace dorvino.code.game.utils
{
[System.Serializable]
public class ScaledCurve
{
	public AnimationCurve Curve = new AnimationCurve();
	public float Scale;
	public bool UseInputScale;
	public float InputScale;

	public float GetValue( float time, Vector2 inputDirection = default( Vector2 ) )
	{
		float scale = UseInputScale && inputDirection != Vector2.zero ? InputScale : Scale;
		return Curve.Evaluate( time ) * scale;
	}
}
}
