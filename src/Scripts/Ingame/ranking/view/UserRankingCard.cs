/*
 * Fills a ranking list row from one entry dictionary holding rank, name and points, and remembers
 * the rank for the medal effect. SetData serves general rows: it trims long names and shows a
 * medal for the top three. SetDataForMyCard fills the same labels without doing either, so the
 * icon keeps whatever state it had before.
 */
using System;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using UnityEngine;

public class UserRankingCard : BMRecycler
{	
	public tk2dSprite rankingIcon;
	public tk2dTextMesh rankingLabel;
	public tk2dTextMesh userNameLabel;
	public tk2dTextMesh scoreLabel;
	
	public ParticleSystem medalParticle;

	public int Ranking { get; set; }

	private void Awake()
	{
		CheckInspectorMemebr();
	}
	
	public void SetData( Dictionary<string, object> data )
	{
		Debugger.Assert( data != null, "SetData : parameter data is null" );
		
		string playerid = data[ "playerid" ].ToString();
		string playername = data[ "playername" ].ToString();
		string rank = data[ "rank" ].ToString();
		// Kept so that PlayMedalPartcle can later tell whether this is a top-three row.
		Ranking = Convert.ToInt32( data[ "rank" ] );

		// For this device's own entry, a locally stored name replaces the server name when one has
		// been saved.
		if( playerid == SystemInfo.deviceUniqueIdentifier )
		{
			playername = PlayerPrefs.GetString( "PLAYER_ID", playername );
		}

		// Names over ten characters are cut to ten and given an ellipsis; for example, a
		// 13-character name shows its first 10 characters followed by "...".
		if( playername.Length > 10 )
		{
			playername = playername.Substring( 0, 10 ) + "...";
		}
		
		rankingLabel.text = string.Format( "#{0}", rank );
		rankingLabel.Commit();	
		
		userNameLabel.text = playername;
		userNameLabel.Commit();
		
		// "N0" adds group separators and no decimals; for example, 1234567 becomes "1,234,567"
		// under an English culture.
		scoreLabel.text = string.Format( "{0}", Convert.ToInt32( data[ "points" ] ).ToString( "N0" ) );
		scoreLabel.Commit();

		// Ranks 1 to 3 select sprites medal_01 to medal_03, and a rank of 0 would select medal_00.
		// Higher ranks hide the icon.
		if( Convert.ToInt32( rank ) <= 3 )
		{			
			rankingIcon.spriteName = string.Format( "medal_0{0}", Convert.ToInt32( rank ) );
		}
		
		rankingIcon.gameObject.SetActive( Convert.ToInt32( rank ) <= 3 );
	}



	public void SetDataForMyCard( Dictionary<string, object> data )
	{
		Debugger.Assert( data != null, "SetData : parameter data is null" );
		
		string playerid = data[ "playerid" ].ToString();
		string playername = data[ "playername" ].ToString();
		string rank = data[ "rank" ].ToString();
		Ranking = Convert.ToInt32( data[ "rank" ] );
		
		if( playerid == SystemInfo.deviceUniqueIdentifier )
		{
			playername = PlayerPrefs.GetString( "PLAYER_ID", playername );
		}
		
		rankingLabel.text = string.Format( "#{0}", rank );
		rankingLabel.Commit();	
		
		userNameLabel.text = playername;
		userNameLabel.Commit();
		
		scoreLabel.text = string.Format( "{0}", Convert.ToInt32( data[ "points" ] ).ToString( "N0" ) );
		scoreLabel.Commit();

	}
	
	public void SetId( string id )
	{
		userNameLabel.text = id;
		userNameLabel.Commit();
	}
	
	public void PlayMedalPartcle()
	{
		if( Ranking > 3 ) return;
		medalParticle.Play();
	}
	
	public void SetYellowTextColor()
	{
		bool isBlackTheme = string.Equals( BMThemeHelper.ThemeName, "Black" );
		// The Black theme gets the first shade, and every other theme uses the second.
		Color textColor = isBlackTheme ? new Color32( 247, 193, 16, 255 ) : new Color32( 236, 127, 12 , 255 );
		rankingLabel.color = textColor;
		rankingLabel.Commit();
		userNameLabel.color = textColor;
		userNameLabel.Commit();
		scoreLabel.color = textColor;
	}
	
	private void CheckInspectorMemebr()
	{	
		Debugger.Assert( rankingIcon != null, "Inspector member rankingIcon is null" );
		Debugger.Assert( rankingLabel != null, "Inspector member rankingLabel is null" );
		Debugger.Assert( userNameLabel != null, "Inspector member userNameLabel is null" );
		Debugger.Assert( scoreLabel != null, "Inspector member scoreLabel is null" );
		Debugger.Assert( medalParticle != null, "Inspector member medalParticle is null" );
	}
}
