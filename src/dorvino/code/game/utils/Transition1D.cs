/*
 * Interpolates a value over time with an easing exponent. The caller feeds elapsed seconds into
 * Update. Each call sets Value to Interpolate(start, end, progress^power) and then advances time.
 * The first Update after currentTime exceeds totalTime snaps Value to the end, marks the
 * transition finished and raises TransitionEnded. Reverse and ReverseInPlace swap the endpoints
 * and invert the power, and Reinitialize restores the endpoints last given to SetNewParameters.
 * Float and int subclasses supply the interpolation.
 */
using System;
using UnityEngine;


namespace dorvino.code.game.utils
{
public abstract class Transition1DBase<T> : ITransition1D<T>
{
	public delegate void TransitionEndedHandler();
	public event TransitionEndedHandler TransitionEnded;

	private TimeSpan totalTime;
	private TimeSpan currentTime;
	private T startValue;
	private T endValue;
	/// <summary>
	/// The keepers keep the endpoints from the last SetNewParameters, because reversing swaps the
	/// live ones.
	/// </summary>
	private T startValueKeeper;
	private T endValueKeeper;
	private float power;
	private bool isFinished;
	private float v;

	private TransitionDirection direction = TransitionDirection.Forward;

	public TransitionDirection Direction
	{
		get { return direction; }
		protected set { direction = value; }
	}

	public Transition1DBase( T startValue, T endValue, TimeSpan tt, float pow )
	{
		SetNewParameters( startValue, endValue, tt, pow );
	}

	public Transition1DBase( T startValue, T endValue, TimeSpan tt )
		: this( startValue, endValue, tt, 1f )
	{
	}

	public Transition1DBase( T startValue, T endValue )
		: this( startValue, endValue, TimeSpan.FromSeconds( 1 ), 1f )
	{
	}

	/// <summary>
	/// Starts finished, with default endpoints and zero time, until SetNewParameters is called.
	/// </summary>
	public Transition1DBase()
	{
		isFinished = true;
	}

	public T Value { get; set; }

	public TimeSpan TotalTime
	{
		get
		{
			return totalTime;
		}
		set
		{
			totalTime = value;
		}
	}

	public TimeSpan CurrentTime
	{
		get
		{
			return currentTime;
		}
		set
		{
			currentTime = value;
		}
	}

	public T EndValue
	{
		get
		{
			return endValue;
		}
		set
		{
			endValue = value;
		}
	}

	public T StartValue
	{
		get
		{
			return startValue;
		}
		set
		{
			startValue = value;
		}
	}

	public bool IsFinished
	{
		get
		{
			return isFinished;
		}
		set
		{
			isFinished = value;
		} 
	}

	public void Update( float elapsed )
	{
		// The end check runs before time advances, so completion lags a step. With 1 s total and
		// 0.5 s steps, calls set Value at progress 0, 0.5 and 1.0, and only the fourth call
		// finishes and raises the event.
		if ( currentTime.TotalSeconds > totalTime.TotalSeconds && !isFinished )
		{
			isFinished = true;
			Value = endValue;
			// On transition end, raise the event.
			if ( TransitionEnded != null )
				TransitionEnded();
		}
		if ( !isFinished )
		{
			v = (float)( currentTime.TotalSeconds / totalTime.TotalSeconds );
			float vt = (float)Math.Pow( v, power );
			Value = Interpolate( startValue, endValue, vt );

			// Time advances after Value is computed, so Value always reflects the time before this
			// call's elapsed.
			currentTime += TimeSpan.FromSeconds( elapsed );
		}
	}

	public void Reinitialize()
	{
		direction = TransitionDirection.Forward;
        currentTime = TimeSpan.FromSeconds( 0 );
        isFinished = false;
        startValue = startValueKeeper;
        endValue = endValueKeeper;
        // Restarts forward from the stored endpoints but keeps the current power, which Reverse
        // may have inverted.
        Value = startValue;
	}

	/// <summary>
	/// Reverse the transition. Harshly restarts at the start of the transition from the current value for the relative value to avoid snapping.
	/// </summary>
	public void Reverse()
	{
		direction = direction == TransitionDirection.Forward ? TransitionDirection.Backward : TransitionDirection.Forward;

		T tmp = startValue;
		startValue = endValue;
		endValue = tmp;
		isFinished = false;
		currentTime = TimeSpan.FromSeconds( 0 );
		// The power is inverted, for example 2 becomes 0.5.
		power = 1f / power;
	}

	/// <summary>
	/// Reverse the transition at the point where it is currently in the animation.
	/// </summary>
	public void ReverseInPlace()
	{
		direction = direction == TransitionDirection.Forward ? TransitionDirection.Backward : TransitionDirection.Forward;

		T tmp = startValue;
		startValue = endValue;
		endValue = tmp;
		isFinished = false;
		power = 1f / power;
		// Mirrors the elapsed time: at 0.3 s of 1 s the transition resumes at 0.7 s going back.
		// With power 1 this continues from the same value.
		currentTime = totalTime - currentTime;
	}

	public void SetNewParameters( T start, T end, TimeSpan tt, float pow )
	{
		direction = TransitionDirection.Forward;

        startValueKeeper = start;
        endValueKeeper = end;

        startValue = start;
        endValue = end;
        totalTime = tt;
        power = pow;
        isFinished = false;
        currentTime = TimeSpan.FromSeconds(0);
        Value = start;
	}

	public void SetNewParameters( T start, T end, TimeSpan tt )
	{
		SetNewParameters( start, end, tt, 1f );
	}

	public void SetNewParameters( T start, T end )
	{
		SetNewParameters( start, end, TimeSpan.FromSeconds( 1 ), 1f );
	}

	protected abstract T Interpolate( T startValue, T endValue, float vt );
}

public class Transition1D : Transition1DBase<float>
{
	public Transition1D( float start, float end, TimeSpan tt, float pow )
		: base( start, end, tt, pow )
	{
	}

	public Transition1D( float start, float end, TimeSpan tt )
		: base( start, end, tt )
	{
	}

	public Transition1D( float start, float end )
		: base( start, end )
	{
	}

	public Transition1D()
	{
	}

	protected override float Interpolate( float startValue, float endValue, float vt )
	{
		return Mathf.Lerp( startValue, endValue, vt );
	}
}

public class Transition1DInt : Transition1DBase<int>
{
	public Transition1DInt( int start, int end, TimeSpan tt, float pow )
		: base( start, end, tt, pow )
	{
	}

	protected override int Interpolate( int startValue, int endValue, float vt )
	{
		// float.Epsilon is the smallest positive float, so this tests for vt exactly 1.
		if ( Math.Abs( vt - 1f ) < float.Epsilon )
			return endValue;

		// Computes (end - start) * vt, then rounds with Math.Round's default round-half-to-even.
		// For example, 0 to 5 at vt 0.5 gives 2.5, which rounds to 2.
		double v = endValue * vt - startValue * vt;
		return startValue + (int)Math.Round( v );
	}
}
}
