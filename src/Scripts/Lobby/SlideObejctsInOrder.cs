/*
 * Animates a fixed list of lobby objects into view, either all together with a stagger or one
 * index per call. Resting positions are recorded in Awake. Plain objects start animationDistance
 * below them and spring back with an elastic ease, while objects carrying a tk2dUIItem are faded
 * in instead of moved.
 */
using System.Collections.Generic;
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using UnityEngine;

public class SlideObejctsInOrder : MonoBehaviour
{
	private const float ANIMATION_GAP = 0.2f;

	public float animationDistance = 0f;
	public Transform[] objects = null;

	/// <summary>
	/// Matches objects by index and is filled once in Awake, so the objects array must keep its
	/// length after that.
	/// </summary>
	private List<Vector3> originalPositions = new List<Vector3>();

	private void Awake()
	{
		CheckInspectorMemebr();
		SaveOriginalPos();
	}

	public Sequence In()
	{
		ResetToOriginalPos();

		Sequence sequence = new Sequence();
		for( int i = 0; i < objects.Length; ++i )
		{
			var uiItem = objects[ i ].GetComponent<tk2dUIItem>();
			if( uiItem != null )
			{
				// Start times step by 0.2 s; for example, the fourth object starts at 0.6 s.
				sequence.Insert( ANIMATION_GAP * i, AnimateButotnIdle( uiItem.transform ) );
				continue;
			}

			// Set to deactivated postion first.
			Vector3 deactivatedPos = objects[ i ].localPosition;
			deactivatedPos.y -= animationDistance;
			objects[ i ].localPosition = deactivatedPos;

			// Move to original position.
			TweenParms parms = new TweenParms()
				.Prop( "localPosition", originalPositions[ i ] )
				.Ease( EaseType.EaseOutElastic, 1.0f, 0.6f );
			// Each move lasts 1 s from its staggered start.
			sequence.Insert( ANIMATION_GAP * i, HOTween.To( objects[ i ], 1.0f, parms ) );				
		}

		sequence.Play();

		return sequence;
	}

	public Sequence In( int idx )
	{
		// Only index 0 resets and lowers all plain objects; other indices animate from wherever
		// their object already sits.
		if( idx == 0 )
		{
			ResetToOriginalPos();

			// Set to deactivated postion first.
			for( int i = 0; i < objects.Length; ++i )
			{
				if( objects[ i ].GetComponent<tk2dUIItem>() != null )
					continue;

				Vector3 deactivatedPos = objects[ i ].localPosition;
				deactivatedPos.y -= animationDistance;
				objects[ i ].localPosition = deactivatedPos;
			}
		}

		Sequence sequence = new Sequence();
		var uiItem = objects[ idx ].GetComponent<tk2dUIItem>();
		if( uiItem != null )
		{
			sequence.Insert( 0f, AnimateButotnIdle( uiItem.transform ) );
			sequence.Play();

			return sequence;
		}

		// Move to original position.
		TweenParms parms = new TweenParms()
			.Prop( "localPosition", originalPositions[ idx ] )
			.Ease( EaseType.EaseOutElastic, 1.0f, 0.6f );
		sequence.Insert( 0f, HOTween.To( objects[ idx ], 1.0f, parms ) );
		sequence.Play();

		return sequence;
	}

	private void ResetToOriginalPos()
	{
		for( int i = 0; i < objects.Length; ++i )
		{
			objects[ i ].localPosition = originalPositions[ i ];
		}
	}

	private void SaveOriginalPos()
	{
		for( int i = 0; i < objects.Length; ++i )
		{
			originalPositions.Add( objects[ i ].localPosition );
		}
	}

	private Sequence AnimateButotnIdle( Transform t )
	{
		return t.gameObject.FadeInRecursively( 0.5f, 1f, null );
	}

	// for debug.
	private void CheckInspectorMemebr()
	{
		Debugger.Assert( objects != null, "Inspector member objects is null" );
	}
}
