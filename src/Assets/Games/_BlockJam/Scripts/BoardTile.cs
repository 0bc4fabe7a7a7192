/*
 * A single board cell that tracks its board type, whether it holds a block, and an optional bomb.
 * While the tile is enabled it subscribes to BlockJam's block-placed event; each placement counts
 * its bomb down by one. Bombs are switched on through ActiveBomb and off through DeactiveBomb, and
 * those two keep the static wholeBombCount in step across all tiles. Init, InitWithType and
 * Release all clear a bomb that is still there, so a recycled tile does not keep the old bomb or
 * miscount.
 */
using UnityEngine;
using System.Collections;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class BoardTile : BMRecycler
{
    /// <summary>
    /// The starting countdown for a bomb placed during play.
    /// </summary>
    private const int BOMB_DEFAULT_COUNT = 9;

    public tk2dSlicedSprite block;

    public GameObject disappearParticle;

    public tk2dSlicedSprite shadow;
    public Bomb bomb;
    public GameObject removeBlockParticle;

    /// <summary>
    /// Indexed by the int value of BOARD_TYPE; SwitchTypeElements shows only the matching element.
    /// </summary>
    public GameObject[] typeElements;

    /// <summary>
    /// Shared across all tiles: one is added when a bomb activates and one removed when it
    /// deactivates.
    /// </summary>
    public static int wholeBombCount = 0;

    private BJConst.BOARD_TYPE boardType;
    private BJConst.BLOCK_TYPE blockType;

    private bool enable;
    private bool hasBlock;
    private bool hasBomb;

    private int index;

    public int Index { get { return index; } set { index = value; } }
    public BJConst.BOARD_TYPE BoardType { get { return boardType; } }
    public BJConst.BLOCK_TYPE BlockType { get { return blockType; } }
    public bool Enable { get { return enable; } }
    public bool HasBlock { get { return hasBlock; } }
    public bool HasBomb { get { return hasBomb; } }
    /// <summary>
    /// True only for a tile with no block whose board type is BASIC or JELLY.
    /// </summary>
    public bool CanPlaceBlock
    {
        get
        {
            if (hasBlock)
            {
                return false;
            }
            else
            {
                if (boardType == BJConst.BOARD_TYPE.BASIC ||
                    boardType == BJConst.BOARD_TYPE.JELLY)
                {
                    return true;
                }

                return false;
            }
        }
    }

    public int BombTimer { get { return bomb.Timer; } }

    void OnEnable()
    {
        // The subscription lasts only while the tile is enabled, so pooled tiles that are disabled
        // do not tick their bombs.
        BlockJam.OnDidPlaceBlock += OnDidPlaceBlock;
    }

    void OnDisable()
    {
        BlockJam.OnDidPlaceBlock -= OnDidPlaceBlock;
    }

    void OnDidPlaceBlock()
    {
        if (hasBomb)
        {
            // The Bomb.Timer setter clamps at 0 and drives the warning effects.
            bomb.Timer--;
        }
    }

    /// <summary>
    /// Clearing the bomb here keeps wholeBombCount correct when the tile goes back to the pool.
    /// </summary>
    public override void Release()
    {
        base.Release();

        removeBlockParticle.SetActive(false);

        if (hasBomb)
        {
            DeactiveBomb();
        }
    }

    public void PlaceBlock(Block b)
    {
        blockType = b.Type;
        // The colour is looked up by the block type's int value in the current mode's palette.
        block.color = BJHelper.GetCurrentModeColor((int)blockType);
        block.gameObject.SetActive(true);
        hasBlock = true;
    }

    public void PlaceBomb()
    {
        Debugger.Assert(enable || hasBlock, "Can't place bomb on this boardTile");

        BMSoundHelper.Play("spark");
        ActiveBomb(BOMB_DEFAULT_COUNT);
    }

    public void RemoveBlock()
    {
        hasBlock = false;
        block.gameObject.SetActive(false);
        block.color = Color.white;
        // Turning the particle object off and then on restarts its effect even if it was already
        // active.
        disappearParticle.SetActive(false);
        disappearParticle.SetActive(true);

        // Clearing a block that carries a bomb also removes the bomb, with its own particle and
        // sound.
        if (hasBomb)
        {
            DeactiveBomb();
            removeBlockParticle.SetActive(false);
            removeBlockParticle.SetActive(true);
            BMSoundHelper.Play("shatter");
        }
    }

    public void ShowShadow(Block b)
    {
        Color c = BJHelper.GetCurrentModeColor((int)b.Type);

        // Uses the block's mode colour at half alpha.
        shadow.color = new Color(c[0], c[1], c[2], 0.5f);
        shadow.gameObject.SetActive(true);
    }

    public void HideShadow()
    {
        shadow.gameObject.SetActive(false);
    }

    public void InitWithType(BJConst.BOARD_TYPE _boardType)
    {
        boardType = _boardType;
        // EMPTY and DISABLE tiles are marked not enabled; every other type is enabled.
        enable = (_boardType == BJConst.BOARD_TYPE.EMPTY || _boardType == BJConst.BOARD_TYPE.DISABLE) ? false : true;
        hasBlock = false;

        SwitchTypeElements(_boardType);

        block.gameObject.SetActive(false);
        disappearParticle.gameObject.SetActive(false);
        block.color = Color.white;

        if (hasBomb) { DeactiveBomb(); }
    }

    public void Init(BJConst.BOARD_TYPE _boardType, BJConst.BLOCK_TYPE _blockType, bool _hasBlock, int _bombTimer)
    {
        boardType = _boardType;
        blockType = _blockType;
        hasBlock = _hasBlock;
        enable = (_boardType == BJConst.BOARD_TYPE.EMPTY || _boardType == BJConst.BOARD_TYPE.DISABLE) ? false : true;

        SwitchTypeElements(_boardType);

        block.gameObject.SetActive(_hasBlock);
        block.color = BJHelper.GetCurrentModeColor((int)_blockType);
        disappearParticle.gameObject.SetActive(false);

        // Any old bomb is cleared first, so re-initialising a pooled tile does not count a bomb
        // twice before a new one may be activated.
        if (hasBomb) { DeactiveBomb(); }
        if (_bombTimer > 0) { ActiveBomb(_bombTimer); }
    }

    private void SwitchTypeElements(BJConst.BOARD_TYPE _type)
    {
        for (int i = 0; i < typeElements.Length; i++)
        {
            bool active = (int)_type == i;
            typeElements[i].SetActive(active);
        }
    }

    /// <summary>
    /// Sets hasBomb and the shared count at once. The flip animation runs as a coroutine, so the
    /// tile must be active.
    /// </summary>
    private void ActiveBomb(int limitCount)
    {
        hasBomb = true;
        StartCoroutine(coAnimateActiveBomb(limitCount));
        wholeBombCount++;
    }

    public Tweener ShowDetonateBombAnimation()
    {
        return bomb.Detonate();
    }

    private void DeactiveBomb()
    {
        // Zeroing the timer also refreshes the label before the bomb is hidden.
        bomb.Timer = 0;
        bomb.gameObject.SetActive(false);
        hasBomb = false;
        wholeBombCount--;       
    }

    /// <summary>
    /// A flip effect: the bomb starts turned 90° about y, the block turns 90° and is hidden and
    /// reset, then the bomb turns back to 0°. Each step takes 0.2 seconds, and the second waits for
    /// the first.
    /// </summary>
    private IEnumerator coAnimateActiveBomb(int limitCount)
    {
        bomb.transform.eulerAngles = Vector3.up * 90;
        bomb.gameObject.SetActive(true);
        // The timer is set after the bomb is activated, so the setter's warning logic runs for a
        // starting value of 3 or less.
        bomb.Timer = limitCount;
        
        PlugQuaternion pq = new PlugQuaternion(new Vector3(0, 90, 0), EaseType.Linear).Beyond360();
        TweenParms parms = new TweenParms()
           .Prop("localRotation", pq)
           .OnComplete(() => 
           {
               block.gameObject.SetActive(false);
               block.transform.eulerAngles = Vector3.zero;
           });
        yield return StartCoroutine(HOTween.To(block.transform, 0.2f, parms).WaitForCompletion());

        pq = new PlugQuaternion(new Vector3(0, 0, 0), EaseType.Linear).Beyond360();
        parms = new TweenParms()
           .Prop("localRotation", pq);
           
        yield return StartCoroutine(HOTween.To(bomb.transform, 0.2f, parms).WaitForCompletion());
    }
}
