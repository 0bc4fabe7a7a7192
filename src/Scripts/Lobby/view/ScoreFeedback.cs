/*
 * Pops up a "+score" label that rises, falls back and fades, then returns itself to the pool. Show
 * sets the text, colour and scale, pulls the label back inside the camera's horizontal view and
 * starts the tween sequence.
 */
using Holoville.HOTween;
using UnityEngine;


public class ScoreFeedback : BMRecycler
{
	private const float ANIMATION_SEC = 0.5f;

	public tk2dTextMesh label;

	public void Show( int _score, float _scale )
	{		
		SetLabel( _score );
		SetColor( Color.white );
		SetScale( _scale );
		CheckAndFixOutOfCameraBounds();
		Animate();
	}
	
	private void SetLabel( int _score )
	{
		label.text = string.Format( "+{0}", _score.ToString() );
		label.Commit();
	}	
	
	private void SetColor( Color _color )
	{
		label.color = _color;
		label.Commit();
	}
	
	private void SetScale( float _scale )
	{
		transform.localScale = Vector3.one * _scale;
	}
	
	private void Animate()
	{
		var sequence = new Sequence();
		
		// A relative move up 3 units, yoyoed twice: up in 0.5 s and back down in 0.5 s, after
		// which the object is handed to BMPool.
		var translateParms = new TweenParms()
			.Prop( "localPosition", Vector3.up * 3f, true )
			.Loops( 2, LoopType.Yoyo )
			.Ease( EaseType.EaseOutQuad )
			.OnComplete (
				() =>
				{
					BMPool.Abandon( gameObject );
				}
			);
		sequence.Insert( 0, HOTween.To( transform, ANIMATION_SEC, translateParms ) );
		
		var orgColor = label.color;
		var colorParms = new TweenParms()
			.Prop( "color", new Color( orgColor[ 0 ], orgColor[ 1 ], orgColor[ 2 ], 0 ) )
			.Ease( EaseType.Linear );
		// The fade starts at 0.5 × 2 / 5 = 0.2 s and lasts 0.8 s, so it reaches zero alpha at 1.0
		// s, when the move also ends.
		sequence.Insert( ANIMATION_SEC * 2 / 5, HOTween.To( label, 0.8f, colorParms ) );
		
		sequence.Play();
	}

	private void CheckAndFixOutOfCameraBounds()
	{
		Bounds bounds = Scene.GetRenderBound( gameObject );
		float maxWidth = Scene.SceneCamera.ViewportToWorldPoint( Vector3.right ).x;
		float minWidth = Scene.SceneCamera.ViewportToWorldPoint( Vector3.zero ).x;
		float maxX = bounds.max.x;
		float minX = bounds.min.x;
		Vector3 tempLocalPos = transform.localPosition;

		// Shifts by the overflow; for example, a right edge at 5.5 against a view edge at 5 moves
		// the label 0.5 left. The left-edge case adds the shortfall instead.
		if( maxX > maxWidth )
		{
			tempLocalPos.x -= maxX - maxWidth;
			transform.localPosition = tempLocalPos;
		}
		else if( minX < minWidth )
		{
			tempLocalPos.x -= minX - minWidth;
			transform.localPosition = tempLocalPos;
		}
	}
}
