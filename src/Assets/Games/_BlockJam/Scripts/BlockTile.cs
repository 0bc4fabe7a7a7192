/*
 * Adds colouring, a drop-shadow toggle and two tweened effects to a recyclable tile sprite. The
 * tweens use the parent's instance id as their tween id, which groups the tweens of one parent
 * under a single id.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class BlockTile : BMRecycler
{
    public tk2dSlicedSprite bg;

    public tk2dSlicedSprite dropShadow;

    public tk2dSlicedSprite hintGlow;
    
    private int index;

    /// <summary>
    /// Set and read by code that owns the tile.
    /// </summary>
    public int Index { get { return index; } set { index = value; } }

    public void SetColor(Color color)
    {
        bg.color = color;
    }

    public void ActiveDropShadow(bool active)
    {
        dropShadow.gameObject.SetActive(active);
    }

    /// <summary>
    /// Tweens to a uniform scale over 0.2 seconds. The id ties it to the parent's group.
    /// </summary>
    public void AnimateScale(float scale)
    {
        TweenParms parms = new TweenParms()
                .Prop("localScale", Vector3.one * scale)
                .IntId(transform.parent.GetInstanceID());

        HOTween.To(transform, 0.2f, parms);
    }

    public void AnimateHint()
    {
        // The glow starts fully transparent so the hint fades in from nothing.
        hintGlow.color = new Color(1, 1, 1, 0f);
        hintGlow.gameObject.SetActive(true);

        // A yoyo with four loops fades in, out, in and out to 0.3 alpha. After that the completion
        // callback hides the glow again.
        TweenParms parms = new TweenParms()
                .Prop("color", new Color(1, 1, 1, 0.3f))
                .IntId(transform.parent.GetInstanceID())
                .Loops(4, LoopType.Yoyo)
                .OnComplete( () =>
                {
                    hintGlow.gameObject.SetActive(false);
                });

        HOTween.To(hintGlow, BJConst.HINT_ANIMATION_SEC, parms);
    }
}
