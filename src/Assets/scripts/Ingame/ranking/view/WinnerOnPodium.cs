/*
 * Shows one podium winner's name and score, and slides the podium up into place each time the
 * object is enabled. Awake stores the resting local position, OnEnable drops the object below it
 * and tweens it back, and SetData fills both labels from one ranking entry dictionary.
 */
using System;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using UnityEngine;
using Holoville.HOTween;

public class WinnerOnPodium : MonoBehaviour
{
	private const float ANIMATE_POS_AMOUNT_Y = 4.0f;

	public tk2dTextMesh userNameLabel;
	public tk2dTextMesh scoreLabel;
	public float delaySec = 0f;

	private Vector3 originalPos;

	private void Awake()
	{
		CheckInspectorMemebr();
		// Captured once, so every later show returns to this point; the object must already be
		// placed when Awake runs.
		originalPos = transform.localPosition;
	}

	private void OnEnable()
	{
		AnimateShow();
	}
	
	public void SetData( Dictionary<string, object> data )
	{
		Debugger.Assert( data != null, "SetData : parameter data is null" );
		
		string playerid = data[ "playerid" ].ToString();
		string playername = data[ "playername" ].ToString();

		if( playerid == SystemInfo.deviceUniqueIdentifier )
		{
			playername = PlayerPrefs.GetString( "PLAYER_ID", playername );
		}
		
		userNameLabel.text = playername;
		userNameLabel.Commit();
		
		scoreLabel.text = string.Format( "{0}", Convert.ToInt32( data[ "points" ] ).ToString( "N0" ) );
		scoreLabel.Commit();
	}

	private void AnimateShow()
	{
		// Finishes any earlier tween with this transform's id, so enabling again does not leave
		// two tweens moving localPosition.
		HOTween.Complete( transform.GetInstanceID() );

		// Starts 4 units below rest, then eases back over 0.5 s after delaySec, overshooting
		// slightly before it settles.
		transform.localPosition = originalPos + Vector3.down * ANIMATE_POS_AMOUNT_Y;		
		TweenParms tweenParms = new TweenParms()
			.Prop( "localPosition", originalPos )
			.IntId( transform.GetInstanceID() )
			.Delay( delaySec )
			.Ease( EaseType.EaseOutBack );
		HOTween.To( transform, 0.5f, tweenParms );	
	}
	
	private void CheckInspectorMemebr()
	{
		Debugger.Assert( userNameLabel != null, "Inspector member userNameLabel is null" );
		Debugger.Assert( scoreLabel != null, "Inspector member scoreLabel is null" );
	}
}
