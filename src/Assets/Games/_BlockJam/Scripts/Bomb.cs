/*
 * A bomb's countdown display. Setting Timer clamps the value at 0, updates the label and, only
 * while the object is active, starts or stops a looping warning flash. Detonate plays a one-shot
 * expanding blast and returns its tweener so callers can wait for it.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using PriveLio.Diagnostics;

public class Bomb : MonoBehaviour
{
    /// <summary>
    /// A timer at or below this value counts as the danger zone, for both the warning effect and
    /// the red label.
    /// </summary>
    private const int WANRING_COUNT = 3;

    public TextMesh label;
    public Transform detonation;
    public tk2dSprite[] warnings;

    private int timer;
    /// <summary>
    /// Guards against starting a second warning coroutine while one is already running.
    /// </summary>
    private bool isWarning;

    /// <summary>
    /// Example: going from 4 to 3 plays the alert and starts the flashing. Going from 3 to 2 plays
    /// the alert again but leaves the running flash alone. Going back above 3 stops it. A value of
    /// 0 only updates the label.
    /// </summary>
    public int Timer
    {
        get { return timer; }
        set 
        {
            timer = Mathf.Max(0, value);
            UpdateLabel(timer);

            if (false == this.gameObject.activeSelf)
            {
                return;
            }

            if (timer > 0)
            {
                if (timer <= WANRING_COUNT)
                {
                    BMSoundHelper.Play("ready_to_explode");
                }

                if (timer <= WANRING_COUNT)
                {
                    if (isWarning == false)
                    {
                        ShowWarning();
                    }
                }
                else
                {
                    StopWarning();
                }
            }
        }
    }

    void Awake()
    {
        CheckInspectorMemebr();
    }

    private void ShowWarning()
    {
        isWarning = true;
        // Started by name so that StopWarning can stop it by name.
        StartCoroutine("coShowWarning");
    }

    /// <summary>
    /// Repeats while the object is active. Each pass resets the warnings to transparent and fades
    /// them to white and back, staggered 0.1 seconds apart, then waits for the whole sequence
    /// before looping.
    /// </summary>
    private IEnumerator coShowWarning()
    {
        while (gameObject.activeSelf)
        {
            Sequence seq = new Sequence();

            TweenParms parms = new TweenParms()
                .Prop("color", Color.white)
                .Loops(2, LoopType.Yoyo);

            for (int i = 0; i < warnings.Length; i++)
            {
                warnings[i].color = new Color(1, 1, 1, 0);
                seq.Insert(i * 0.1f, HOTween.To(warnings[i], 0.25f, parms));
            }

            seq.Play();

            yield return StartCoroutine(seq.WaitForCompletion());
        }
    }

    /// <summary>
    /// Clears the sprites and the flag before stopping, so a later countdown can start the flash
    /// again.
    /// </summary>
    public void StopWarning()
    {
        ResetWarnings();
        StopCoroutine("coShowWarning");
    }

    public void ResetWarnings()
    {
        for (int i = 0; i < warnings.Length; i++)
        {
            warnings[i].color = new Color(1, 1, 1, 0);
        }
        isWarning = false;
    }

    /// <summary>
    /// Scales the blast from 1 to 30 over 0.7 seconds with ease-in, then hides it. The blast's
    /// instance id is its tween id.
    /// </summary>
    public Tweener Detonate()
    {
        detonation.gameObject.SetActive(true);
        detonation.localScale = Vector3.one;

        TweenParms parms = new TweenParms()
            .Prop("localScale", Vector3.one * 30)
            .IntId(detonation.GetInstanceID())
            .Ease(EaseType.EaseInQuart)
            .OnComplete(() =>
            {
                detonation.gameObject.SetActive(false);
            });

        return HOTween.To(detonation, 0.7f, parms);
    }

    private void UpdateLabel(int count)
    {
        // The label turns red at 3 or less, including 0.
        bool countdown = count <= WANRING_COUNT ? true : false;
        Color fontColor = countdown ? Color.red : Color.black;

        label.text = count.ToString();
        label.color = fontColor;
    }

    #region Debugs

    private void CheckInspectorMemebr()
    {
        Debugger.Assert(label != null);
        Debugger.Assert(detonation != null);
        Debugger.Assert(warnings != null);
    }

    #endregion Debugs
}
