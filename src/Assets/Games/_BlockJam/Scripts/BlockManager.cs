/*
 * Keeps the row of blocks the player can pick from. Each turn-on path (random, restored from a
 * save, or scripted tutorial) first empties the list, then fills it to maxBlockCount with pooled
 * blocks, then slides them into seatPositions. UpdateList runs during play: it drops blocks that
 * have left the OCCUPIED state and refills the row. It rerolls new blocks so the row is never all
 * the same type and rotation, except in tutorial mode. Awake must run first, because
 * InitSeatPositions needs the camera, and every GetBlock call reads seatPositions.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using PriveLio;

public class BlockManager : MonoBehaviour
{
    public Camera cam;
    public Transform container;

    /// <summary>
    /// Ordered the same as seatPositions: the block at index i is tweened to seat i.
    /// </summary>
    private List<Block> blocks = new List<Block>();
    /// <summary>
    /// Filled once in Awake; the last entry is also where newly made blocks are placed.
    /// </summary>
    private List<Vector3> seatPositions;
    /// <summary>
    /// The row is always topped up to this many blocks by every fill path.
    /// </summary>
    private int maxBlockCount = BJConst.MAX_GEN_BLOCK_COUNT + BJConst.PREPARE_BLOCK_COUNT;
    /// <summary>
    /// Set by the turn-on methods; in UpdateList it chooses fixed refills instead of random ones
    /// with rerolling.
    /// </summary>
    private bool isTutorial = false;
    /// <summary>
    /// Each entry is a list of [type, rotation] pairs, indexed by the tutorial mode index.
    /// </summary>
    private List<int[][]> tutorialBlocks = new List<int[][]>();
    private BJConst.GAME_MODE gameMode;

    public List<Block> Blocks { get { return blocks; } }

    void Awake()
    {
        InitSeatPositions();
        InitTutorialBlocks();
        CheckInspectorMemebr();
    }

    public void TurnOn()
    {
        // Read again on every turn-on, so GetBlock uses the mode that is current now for random
        // picks and colours.
        gameMode = BJHelper.CurrentMode;
        isTutorial = false;

        ClearBlocks();

        for (int i = 0; i < maxBlockCount; i++)
        {
            // COUNT acts as a "pick at random" sentinel in GetBlock.
            blocks.Add(GetBlock(BJConst.BLOCK_TYPE.COUNT));
        }

        AlignBlocks();
    }

    /// <summary>
    /// Each row of the saved state is a pair of [BLOCK_TYPE, ROTATION] cast from ints; any
    /// shortfall below maxBlockCount is padded with random blocks.
    /// </summary>
    public void TurnOnForSave(int[][] _blockManageState)
    {
        gameMode = BJHelper.CurrentMode;
        isTutorial = false;
        ClearBlocks();

        for (int i = 0; i < _blockManageState.Length; i++ )
        {
            BJConst.BLOCK_TYPE type = (BJConst.BLOCK_TYPE)_blockManageState[i][0];
            Block.ROTATION rotation = (Block.ROTATION)_blockManageState[i][1];
            blocks.Add(GetBlock(type, rotation));
        }

        if (blocks.Count < maxBlockCount)
        {
            for (int i = blocks.Count; i < maxBlockCount; i++)
            {
                blocks.Add(GetBlock(BJConst.BLOCK_TYPE.COUNT));
            }
        }

        AlignBlocks();
    }

    /// <summary>
    /// The modeIndex must select an entry of tutorialBlocks, and that entry must hold at least
    /// maxBlockCount rows.
    /// </summary>
    public void TurnOnForTutorial(int modeIndex)
    {
        isTutorial = true;
        ClearBlocks();

        for (int i = 0; i < maxBlockCount; i++)
        {
            BJConst.BLOCK_TYPE type = (BJConst.BLOCK_TYPE)tutorialBlocks[modeIndex][i][0];
            Block.ROTATION rotation = (Block.ROTATION)tutorialBlocks[modeIndex][i][1];
            blocks.Add(GetBlock(type, rotation));
        }
        AlignBlocks();
    }

    public void TurnOff()
    {
        
    }

    /// <summary>
    /// Returns the slide Sequence from AlignBlocks so the caller can wait for the row to settle.
    /// </summary>
    public Sequence UpdateList()
    {
        // remove placed block
        for (int i = blocks.Count - 1; i >= 0; i--)
        {
            // Only blocks still in the OCCUPIED state stay in the row; any other state drops the
            // block from the list without calling Abandon.
            if (blocks[i].State != RECYCLE_STATE.OCCUPIED)
            {
                blocks.RemoveAt(i);
            }
        }

        // Tutorial refills are always the same fixed type and rotation, so there is no reroll
        // step.
        if (isTutorial)
        {
            for (int i = blocks.Count; i < maxBlockCount; i++)
            {
                BJConst.BLOCK_TYPE type = BJConst.BLOCK_TYPE.B0;
                Block.ROTATION rotation = Block.ROTATION.A0;

                blocks.Add(GetBlock(type, rotation));
            }
        }
        else
        {
            for (int i = blocks.Count; i < maxBlockCount; i++)
            {
                blocks.Add(GetBlock(BJConst.BLOCK_TYPE.COUNT));
                // Checked after each addition, so a whole row of identical blocks is rerolled as
                // soon as it appears.
                RestrictSameBlock();
            }
        }

        return AlignBlocks();
    }

    /// <summary>
    /// Every tween is inserted at time 0, so all blocks slide at the same time over 0.2 seconds
    /// with ease-out.
    /// </summary>
    private Sequence AlignBlocks()
    {
        BMSoundHelper.Play("slide", false );

        Sequence seq = new Sequence();

        for (int i = 0; i < blocks.Count - 1; i++)
        {
            TweenParms parms = new TweenParms()
                .Prop("localPosition", seatPositions[i])
                .Ease(EaseType.EaseOutQuad);

            seq.Insert(0, HOTween.To(blocks[i].transform, 0.2f, parms));
        }
        seq.Play();
        return seq;
    }

    /// <summary>
    /// If the argument is left at COUNT, the size class and then the shape are picked at random,
    /// using the table for the current game mode. The block is then drawn from the pool under
    /// container and placed at the last seat at its spawn scale.
    /// </summary>
    public Block GetBlock(BJConst.BLOCK_TYPE _type = BJConst.BLOCK_TYPE.COUNT)
    {
        BJConst.BLOCK_TYPE type = _type;

        if (type == BJConst.BLOCK_TYPE.COUNT)
        {
            if (gameMode == BJConst.GAME_MODE.PLUS)
            {
                BJConst.BLOCK_TILE_COUNT_PLUSMODE count = GetRandomBlockTileCountForPlusMode();
                type = GetRandomBlockTypeForPlusMode(count); 
            }
            else
            {
                BJConst.BLOCK_TILE_COUNT count = GetRandomBlockTileCount();
                type = GetRandomBlockType(count);
            }
        }

        Block block = BMPool.GetItem<Block>("block", container);
        block.GenerateBlock(gameMode,type);

        // New blocks appear at the last seat, then AlignBlocks slides them into their own seat.
        block.transform.localPosition = seatPositions[maxBlockCount - 1];
        block.transform.localScale = BJConst.BLOCK_GEN_SIZE;
        block.SetEnableChildCollider(true);
        return block;
    }

    /// <summary>
    /// Same setup as the other overload, but with an explicit rotation and no random pick.
    /// </summary>
    public Block GetBlock(BJConst.BLOCK_TYPE _type, Block.ROTATION _rotation)
    {
        Block block = BMPool.GetItem<Block>("block", container);
        block.GenerateBlock(gameMode, _type, _rotation);

        block.transform.localPosition = seatPositions[maxBlockCount - 1];
        block.transform.localScale = BJConst.BLOCK_GEN_SIZE;
        block.SetEnableChildCollider(true);
        return block;
    }

    private void ClearBlocks()
    {
        // The static draw counter on Block is reset together with the row.
        Block.drawCount = 0;

        for (int i = 0; i < blocks.Count; i++)
        {
            blocks[i].Abandon();
        }
        blocks.Clear();
    }

    private void InitSeatPositions()
    {
        // The world point of the viewport's top-right corner; only its x is used below.
        Vector3 vPoint = cam.ViewportToWorldPoint(Vector3.one);
        Vector3 direct = Vector3.right;
        // The first three seats sit 4.5 units apart around the centre. The rest share one x that
        // depends on the viewport's right edge. For example, a vPoint.x of 60 gives 60 + 3 − 50 =
        // 13 for seats 3 to 5, so those blocks stack at one spot.
        seatPositions = new List<Vector3>()
        {
            direct * -4.5f,
            direct * 0f,
            direct * 4.5f,
            direct * (vPoint.x + 3f - 50f),
            direct * (vPoint.x + 3f - 50f),
            direct * (vPoint.x + 3f - 50f)
        };
    }

    /// <summary>
    /// Maps a standard-mode size class to a shape. Where two shapes share a class, a roll of 0
    /// picks the first one. A class with no case gives COUNT.
    /// </summary>
    private BJConst.BLOCK_TYPE GetRandomBlockType(BJConst.BLOCK_TILE_COUNT btc)
    {
        BJConst.BLOCK_TYPE type = BJConst.BLOCK_TYPE.COUNT;
        switch (btc)
        {
            case BJConst.BLOCK_TILE_COUNT.ONE:
                type = BJConst.BLOCK_TYPE.B0;
                break;
            case BJConst.BLOCK_TILE_COUNT.TWO:
                type = BJConst.BLOCK_TYPE.B1;
                break;
            case BJConst.BLOCK_TILE_COUNT.THREE:
                type = BMTool.Rand(0, 2) == 0 ? BJConst.BLOCK_TYPE.B2 : BJConst.BLOCK_TYPE.B5;
                break;
            case BJConst.BLOCK_TILE_COUNT.FOUR:
                type = BMTool.Rand(0, 2) == 0 ? BJConst.BLOCK_TYPE.B3 : BJConst.BLOCK_TYPE.B7;
                break;
            case BJConst.BLOCK_TILE_COUNT.FIVE:
                type = BMTool.Rand(0, 2) == 0 ? BJConst.BLOCK_TYPE.B4 : BJConst.BLOCK_TYPE.B6;
                break;
            case BJConst.BLOCK_TILE_COUNT.NINE:
                type = BJConst.BLOCK_TYPE.B8;
                break;
        }
        return type;
    }

    /// <summary>
    /// The plus-mode mapping differs from the standard one. For example, B5 comes from THREE in
    /// standard mode but from FOUR here, and B8 comes from SIX instead of NINE.
    /// </summary>
    private BJConst.BLOCK_TYPE GetRandomBlockTypeForPlusMode(BJConst.BLOCK_TILE_COUNT_PLUSMODE btc)
    {
        BJConst.BLOCK_TYPE type = BJConst.BLOCK_TYPE.COUNT;
        switch (btc)
        {
            case BJConst.BLOCK_TILE_COUNT_PLUSMODE.ONE:
                type = BJConst.BLOCK_TYPE.B0;
                break;

            case BJConst.BLOCK_TILE_COUNT_PLUSMODE.TWO:
                type = BJConst.BLOCK_TYPE.B1;
                break;

            case BJConst.BLOCK_TILE_COUNT_PLUSMODE.THREE:
                type = BJConst.BLOCK_TYPE.B2;
                break;

            case BJConst.BLOCK_TILE_COUNT_PLUSMODE.FOUR:
                int _rand = BMTool.Rand(0, 3);
                if (_rand == 0)
                {
                    type = BJConst.BLOCK_TYPE.B3;
                }
                else if (_rand == 1)
                {
                    type = BJConst.BLOCK_TYPE.B5;
                }
                else if (_rand == 2)
                {
                    type = BJConst.BLOCK_TYPE.B6;
                }
                else
                {
                    // A roll outside 0 to 2 only logs; type stays COUNT.
                    Debug.Log("GetRandomBlockTypeForPlusMode : Unkown Block Type");
                }
                break;
             
            case BJConst.BLOCK_TILE_COUNT_PLUSMODE.FIVE:
                type = BMTool.Rand(0, 2) == 0 ? BJConst.BLOCK_TYPE.B4 : BJConst.BLOCK_TYPE.B7;
                break;

            case BJConst.BLOCK_TILE_COUNT_PLUSMODE.SIX:
                type = BJConst.BLOCK_TYPE.B8;
                break;
        }
        return type;
    }

    private BJConst.BLOCK_TILE_COUNT GetRandomBlockTileCount()
    {
        // Casts a roll bounded by the enum's COUNT member to a size class.
        return (BJConst.BLOCK_TILE_COUNT)BMTool.Rand(0, (int)BJConst.BLOCK_TILE_COUNT.COUNT);
    }

    private BJConst.BLOCK_TILE_COUNT_PLUSMODE GetRandomBlockTileCountForPlusMode()
    {
        return (BJConst.BLOCK_TILE_COUNT_PLUSMODE)BMTool.Rand(0, (int)BJConst.BLOCK_TILE_COUNT_PLUSMODE.COUNT);
    }

    /// <summary>
    /// Modes 0 and 2 roll among the first three BLOCK_TYPE values; any other index returns COUNT.
    /// </summary>
    private BJConst.BLOCK_TYPE GetTutorialBlockType(int _modeIndex)
    {
        BJConst.BLOCK_TYPE type = BJConst.BLOCK_TYPE.COUNT;
        switch (_modeIndex)
        {
            case 0:
                type = (BJConst.BLOCK_TYPE)BMTool.Rand(0, 3);
                break;
            case 2:
                type = (BJConst.BLOCK_TYPE)BMTool.Rand(0, 3);
                break;
        }

        return type;
    }

    /// <summary>
    /// Modes 0 and 2 map to fixed rotations; any other index returns ROTATION.COUNT.
    /// </summary>
    private Block.ROTATION GetTutorialBlockRotation(int _modeIndex)
    {
        Block.ROTATION rot = Block.ROTATION.COUNT;
        switch (_modeIndex)
        {
            case 0:
                rot = Block.ROTATION.A90;
                break;
            case 2:
                rot = Block.ROTATION.A0;
                break;
        }

        return rot;
    }

    /// <summary>
    /// Compares each block with the first one by type and rotation. If all match, the newest block
    /// is returned to the pool, replaced with a random block, and the check repeats until the row
    /// differs. Callers only reach this right after adding a block, so the list is not empty here.
    /// </summary>
    private void RestrictSameBlock()
    {
        Block stdBlock = null;
        bool isAllSame = true;
        for (int i = 0; i < blocks.Count; i++)
        {
            if (stdBlock == null)
            {
                stdBlock = blocks[i];
            }
            else
            {
                if (stdBlock.Type != blocks[i].Type || stdBlock.Rotation != blocks[i].Rotation)
                {
                    isAllSame = false;
                    break;
                }
            }
        }

        if (isAllSame)
        {
            int lastIndex = blocks.Count - 1;
            blocks[lastIndex].Abandon();
            blocks.RemoveAt(lastIndex);
            blocks.Add(GetBlock(BJConst.BLOCK_TYPE.COUNT));
            RestrictSameBlock();
        }
    }

    private void InitTutorialBlocks()
    {
        // Rows are [type, rotation] pairs read by TurnOnForTutorial. Each list has seven rows,
        // which caps maxBlockCount for the tutorial.
        int[][] blocksOne = new int[7][]
        {
            new int[2] { 2, 1 },
            new int[2] { 1, 1 },
            new int[2] { 0, 1 },
            new int[2] { 0, 1 },
            new int[2] { 0, 1 },
            new int[2] { 0, 1 },
            new int[2] { 0, 1 },
        };

        int[][] blocksTwo = new int[7][]
        {
            new int[2] { 2, 0 },
            new int[2] { 1, 0 },
            new int[2],
            new int[2],
            new int[2],
            new int[2],
            new int[2]
        };

        tutorialBlocks.Add(blocksOne);
        tutorialBlocks.Add(blocksTwo);
    }

    #region Debugs

    /// <summary>
    /// Called from Awake so missing scene references show up before the seats are built.
    /// </summary>
    private void CheckInspectorMemebr()
    {
        Debugger.Assert(cam != null, "Inspector member cam is null");
        Debugger.Assert(container != null, "Inspector member container is null");
    }

    #endregion Debugs
}
