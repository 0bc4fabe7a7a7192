/*
 * Drives a character face's sprite animations as a small state machine. Each Animate call sets
 * currentState, plays a named clip and returns the clip's length in seconds, or 0 when the call is
 * refused. Sleep, wink and connecting also manage a speech bubble. Coroutines loop the sleep
 * letters and sweat drops until the matching Stop method ends them.
 */
using PriveLio.Diagnostics;
using Holoville.HOTween;
using UnityEngine;
using System.Collections;

public class TMFace : MonoBehaviour
{
	public enum STATE
	{
		IDLE,
		OPEN_MOUTH,
		CLOSE_MOUTH,
		DID_EAT,
		WILL_EAT_TO_IDLE,
		FAIL_EAT,
		SLEEP,
		WINK,
		CONNECTING,
		SPLIT_GEH,
		OTL
	}

	public tk2dSpriteAnimator faceAnimator = null;
	public tk2dSprite[] ballons = null;
	public GameObject[] sleepLetters = null;
	public GameObject[] sweats = null;
	public Transform ballonHeart;
	public tk2dSpriteAnimator connectionAnimator = null;

	/// <summary>
	/// Unlike faceAnimator.Playing, this stays at the last requested state after its clip ends, and
	/// several guards test both.
	/// </summary>
	private STATE currentState;

	public STATE CurrentState
	{
		get { return currentState; }
		set { currentState = value; }
	}

	public bool IsPlaying
	{
		get { return faceAnimator.Playing; }
	}
	
	private void Awake()
	{
		CheckInspectorMemebr();
	}

	public float AnimateIdle()
	{
		if( currentState == STATE.IDLE || faceAnimator.Playing )
			return 0f;

		currentState = STATE.IDLE;

		faceAnimator.Stop();
		faceAnimator.Play( "Idle" );

		return GetClipTime( faceAnimator.CurrentClip );
	}

	public float AnimateOpenMouth()
	{
		// && binds tighter than ||, so the call is refused if the mouth is already open, or if a
		// clip is playing unless the state is OTL; an OTL clip can therefore be cut off.
		if( currentState == STATE.OPEN_MOUTH || faceAnimator.Playing && currentState != STATE.OTL )
			return 0f;

		currentState = STATE.OPEN_MOUTH;

		faceAnimator.Stop();
		faceAnimator.Play( "OpenMouth" );

		return GetClipTime( faceAnimator.CurrentClip );
	}

	
	public float AnimateCloseMouth()
	{
		// Only reachable from OPEN_MOUTH; from any other state the call returns 0.
		if( currentState == STATE.CLOSE_MOUTH || currentState != STATE.OPEN_MOUTH )
			return 0f;

		currentState = STATE.CLOSE_MOUTH;

		faceAnimator.Stop();
		faceAnimator.Play( "CloseMouth" );

		return GetClipTime( faceAnimator.CurrentClip );
	}

	public float AnimateDidEat()
	{
		if( currentState == STATE.DID_EAT )
			return 0f;

		currentState = STATE.DID_EAT;

		faceAnimator.Stop();
		faceAnimator.Play( "Eating" );

		return GetClipTime( faceAnimator.CurrentClip );
	}

	public float AnimateWillEatToIdle()
	{
		if( currentState == STATE.WILL_EAT_TO_IDLE || faceAnimator.Playing )
			return 0f;

		currentState = STATE.WILL_EAT_TO_IDLE;

		faceAnimator.Stop();
		// Reuses the OpenMouth clip under its own state, so a following AnimateCloseMouth is
		// refused.
		faceAnimator.Play( "OpenMouth" );

		return GetClipTime( faceAnimator.CurrentClip );
	}

	public float AnimateGeh()
	{
		if( currentState == STATE.FAIL_EAT )
			return 0f;

		currentState = STATE.FAIL_EAT;

		faceAnimator.Stop();
		faceAnimator.Play( "Geh" );

		return GetClipTime( faceAnimator.CurrentClip );
	}
	
	public float AnimateSleep()
	{
		if( currentState == STATE.SLEEP || currentState == STATE.OTL )
			return 0f;		
		
		currentState = STATE.SLEEP;
		// Called after the state changes so the switch sees SLEEP.
		SetBubbleChildActive();

		faceAnimator.Stop();
		faceAnimator.Play( "Sleep" );
		
		float clipTime = GetClipTime( faceAnimator.CurrentClip );
		// Started by name so that StopSleepAnimation can stop them by the same name.
		StartCoroutine( "coAnimateShowBubble", clipTime );
		StartCoroutine( "coAnimateSleepLabel", clipTime );		
		
		return clipTime;
	}
	
	public float AnimateWink()
	{
		if( currentState == STATE.WINK || currentState == STATE.SLEEP || currentState == STATE.OTL )
			return 0f;		
		if( faceAnimator.Playing ) 
			return 0f;
		
		currentState = STATE.WINK;
		SetBubbleChildActive();
		
		faceAnimator.Stop();
		faceAnimator.Play( "Wink" );
		
		float clipTime = GetClipTime( faceAnimator.CurrentClip );
		StartCoroutine( "coAnimateShowBubble", clipTime );	
		// Returns the clip length plus one second; for example, a 0.5 s clip yields 1.5.
		return clipTime + 1f;
	}

	public float AnimateConnecting()
	{
		if( currentState == STATE.CONNECTING )
			return 0f;
		
		currentState = STATE.CONNECTING;
		SetBubbleChildActive();

		faceAnimator.Stop();
		faceAnimator.Play( "Eating_looping" );

		AnimateConnectionBubble();

		float clipTime = GetClipTime( faceAnimator.CurrentClip );

		return clipTime + 1f;
	}

	/// <summary>
	/// Has no guard, so the clip restarts even when the state is already SPLIT_GEH.
	/// </summary>
	public float AnimateSplitGeh()
	{
		currentState = STATE.SPLIT_GEH;
		SetBubbleChildActive();


		faceAnimator.Stop();
		faceAnimator.Play( "Split_Geh" );

		return GetClipTime( faceAnimator.CurrentClip );
	}
	
	public float AnimateOTL()
	{
		currentState = STATE.OTL;
		
		faceAnimator.Stop();
		faceAnimator.Play( "OTL" );

		// Stopping first keeps a repeated call from running two sweat loops at once.
		StopCoroutine( "coAnimateSweat" );
		StartCoroutine( "coAnimateSweat" );

		return GetClipTime( faceAnimator.CurrentClip );
	}
	
	public void StopSleepAnimation()
	{
		faceAnimator.Stop();		
		StopCoroutine( "coAnimateShowBubble" );
		StopCoroutine( "coAnimateSleepLabel" );		
		// The first balloon's parent serves as the bubble container, so the balloon array must not
		// be empty.
		ballons[0].transform.parent.gameObject.SetActive( false );
	
	}
	
	public void StopWinkAnimation()
	{
		faceAnimator.Stop();
		ballons[0].transform.parent.gameObject.SetActive( false );
	}
	
	public void StopOTLAnimation()
	{
		faceAnimator.Stop();
		StopCoroutine( "coAnimateSweat" );
		sweats[ 0 ].transform.parent.gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Hides the connection animation and every balloon, shows the container and waits for the face
	/// clip. It then pops each balloon in from zero scale, 0.2 s apart.
	/// </summary>
	private IEnumerator coAnimateShowBubble( float delaySec )
	{
		connectionAnimator.gameObject.SetActive( false );
		
		for( int i = 0; i < ballons.Length; ++i )
			ballons[ i ].gameObject.SetActive( false );
		ballons[0].transform.parent.gameObject.SetActive( true );
		yield return new WaitForSeconds( delaySec );
		
		for( int i = 0; i < ballons.Length; ++i )
		{
			TweenParms parms = new TweenParms().Prop( "localScale", Vector3.zero ).Ease( EaseType.EaseOutBack );
			HOTween.From( ballons[ i ].transform, 0.5f, parms );
			ballons[ i ].gameObject.SetActive( true );

			yield return new WaitForSeconds( 0.2f );
		}
	}
	
	private IEnumerator coAnimateSleepLabel( float delaySec )
	{
		ActiveAllSleepLetters( false );
		yield return new WaitForSeconds( delaySec );
		
		// Loops until stopped: the letters appear 0.5 s apart, then all of them clear and the
		// cycle starts again.
		while( true )
		{			
			ActiveAllSleepLetters( false );
			for( int i = 0; i < sleepLetters.Length; ++i )
			{
				sleepLetters[ i ].SetActive( true );
				yield return new WaitForSeconds( 0.5f );
			}
		}
	}
	
	private IEnumerator coAnimateSweat()
	{
		ActiveAllSweats( false );
		sweats[ 0 ].transform.parent.gameObject.SetActive( true );
		
		while( true )
		{	
			ActiveAllSweats( false );
			yield return new WaitForSeconds( 0.2f );
			
			for( int i = 0; i < sweats.Length; ++i )
			{
				sweats[ i ].SetActive( true );
				yield return new WaitForSeconds( 0.2f );
			}
		}
	}
	
	private float GetClipTime( tk2dSpriteAnimationClip clip )
	{
		// An integer frame count divided by a float fps gives seconds; for example, 12 frames at
		// 24 fps is 0.5 s.
		return clip.frames.Length / clip.fps;
	}
	
	private void SetBubbleChildActive()
	{
		switch( currentState )
		{
		// Wink shows the heart and hides the sleep letters, and sleep hides the heart; other
		// states leave the bubble children unchanged.
		case STATE.WINK:
			ballonHeart.gameObject.SetActive( true );
			ActiveAllSleepLetters( false );
			break;
		case STATE.SLEEP:
			ballonHeart.gameObject.SetActive( false );
			break;
		default:
			break;
		}
	}
	
	private void ActiveAllSleepLetters( bool active )
	{
		for( int i = 0; i < sleepLetters.Length; ++i )
			sleepLetters[ i ].SetActive( active );
	}
	
	private void ActiveAllSweats( bool active )
	{
		for( int i = 0; i < sweats.Length; ++i )
			sweats[ i ].SetActive( active );
	}

	private void AnimateConnectionBubble()
	{
		connectionAnimator.gameObject.SetActive( true );
		connectionAnimator.Play( "Connection" );
	}

	// for debug.
	private void CheckInspectorMemebr()
	{
		Debugger.Assert( faceAnimator != null );
		Debugger.Assert( ballons != null );
		Debugger.Assert( sleepLetters != null );
		Debugger.Assert( sweats != null );
		Debugger.Assert( ballonHeart != null );
		Debugger.Assert( connectionAnimator != null  );
	}
}
