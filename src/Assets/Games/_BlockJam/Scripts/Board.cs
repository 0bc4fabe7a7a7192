/*
 * Builds a width × height grid of pooled BoardTiles, stored row-major in one list, so the tile at
 * column i of row j is tiles[j * width + i]. GenerateBoard fills the grid either with plain tiles
 * or from a per-cell plan, then centres the container horizontally. CheckAndRemoveEachLines finds
 * every full row and full column before clearing any of them, then reports how many lines and
 * bombs were cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio.Diagnostics;

public class Board : MonoBehaviour
{
    public Transform boardContainer;

    private int width;
    private int height;

    private List<BoardTile> tiles = new List<BoardTile>();

    public List<BoardTile> Tiles
    {
        get { return tiles; }
    }

    /// <summary>
    /// Width and Height stay set from the last GenerateBoard call, and every index calculation
    /// depends on them.
    /// </summary>
    public int Width { get { return width; } }
    public int Height { get { return height; } }

    void Awake()
    {
        CheckInspectorMemebr();
    }

    /// <summary>
    /// Cells are laid out TILE_GAP apart, row by row from j = 0, with every tile BASIC and empty.
    /// </summary>
    public void GenerateBoard(int _width, int _height)
    {
        width = _width;
        height = _height;
        tiles.Clear();

        // For example, with width 8 the tile at column 3 of row 2 gets index 2 * 8 + 3 = 19.
        int index = 0;
        for (int j = 0; j < height ; j++)
        {
            for (int i = 0; i < width; i++)
            {
                BoardTile tile = BMPool.GetItem<BoardTile>("boardTile", boardContainer);
                tile.transform.localPosition = 
                    new Vector3(BJConst.TILE_GAP * i, BJConst.TILE_GAP * j , 0);
                tile.InitWithType(BJConst.BOARD_TYPE.BASIC);

                tile.Index = index++;
                tiles.Add(tile);
            }
        }

        AlignBoard();
    }

    /// <summary>
    /// The plan has one row per cell in row-major order: [board type, block type, 1 if a block is
    /// present, optional bomb timer]. A row with only three entries gets no bomb.
    /// </summary>
    public void GenerateBoard(int _width, int _height, int[][] plan)
    {
        width = _width;
        height = _height;
        tiles.Clear();

        int index = 0;
        for (int j = 0; j < height; j++)
        {
            for (int i = 0; i < width; i++)
            {
                BoardTile tile = BMPool.GetItem<BoardTile>("boardTile", boardContainer);

                tile.transform.localPosition =
                    new Vector3(BJConst.TILE_GAP * i, BJConst.TILE_GAP * j, 0);

                int pIndex = (j * width + i);
                BJConst.BOARD_TYPE bt = (BJConst.BOARD_TYPE)plan[pIndex][0];
                BJConst.BLOCK_TYPE blt = (BJConst.BLOCK_TYPE)plan[pIndex][1];
                bool hasBlock = plan[pIndex][2] == 1 ? true : false;
                int bombTimer = 0;
                if (plan[pIndex].Length >= 4)
                {
                    bombTimer = plan[pIndex][3];
                }
                tile.Init(bt, blt, hasBlock, bombTimer);

                tile.Index = index++;
                tiles.Add(tile);
            }
        }

        AlignBoard();
    }

    /// <summary>
    /// Returns [line count, bomb count]. Both line lists are computed before anything is removed,
    /// so a row and a column that cross are both found. A bomb at a crossing is counted once,
    /// because RemoveBlock clears HasBomb during the row pass, before the column pass sees the
    /// tile.
    /// </summary>
    public List<int> CheckAndRemoveEachLines()
    {
        List<int> ret = new List<int>();
        List<int> hor = GetRemoveableHorizonLines();
        List<int> ver = GetRemoveableVerticalLines();
        int bombCount = 0;

        // remove
        for (int i = 0; i < hor.Count; i++)
        {
            for (int j = 0; j < width; j++)
            {
                BoardTile tile = tiles[hor[i] * width + j];

                if (tile.HasBomb)
                {
                    bombCount++;
                }

                tile.RemoveBlock();
                
            }
        }

        for (int i = 0; i < ver.Count; i++)
        {
            for (int j = 0; j < height; j++)
            {
                BoardTile tile = tiles[j * width + ver[i]];
                
                if (tile.HasBomb)
                {
                    bombCount++;
                }

                tile.RemoveBlock();
            }
        }

        int lineCount = hor.Count + ver.Count;

        ret.Add(lineCount);
        ret.Add(bombCount);

        return ret;
    }

    /// <summary>
    /// Reports full rows and full columns without removing anything; index 0 holds the row numbers
    /// and index 1 the column numbers.
    /// </summary>
    public List<int>[] GetRemoveableAllLines()
    {
        List<int> hor = GetRemoveableHorizonLines();
        List<int> ver = GetRemoveableVerticalLines();
        return new List<int>[2] { hor, ver };
    }

    /// <summary>
    /// Hands each tile's GameObject back to the pool and then forgets them all.
    /// </summary>
    public void AbandonAllTiles()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            BMPool.Abandon(tiles[i].gameObject);
        }

        tiles.Clear();
    }

    public void HideAllShadows()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].HideShadow();
        }
    }

    /// <summary>
    /// A row counts as complete only if every tile has a block; the first empty tile stops the
    /// scan. With width 0, complete stays false.
    /// </summary>
    private List<int> GetRemoveableHorizonLines()
    {
        List<int> ret = new List<int>();

        for (int j = 0; j < height; j++)
        {
            bool complete = false;
            for (int i = 0; i < width; i++)
            {
                BoardTile tile = tiles[j * width + i];
                if (tile.HasBlock)
                {
                    complete = true;
                }
                else
                {
                    complete = false;
                    break;
                }
            }

            if (complete)
            {
                ret.Add(j);
            }
        }

        return ret;
    }

    /// <summary>
    /// The same check as for rows, walking down each column with a step of width.
    /// </summary>
    private List<int> GetRemoveableVerticalLines()
    {
        List<int> ret = new List<int>();

        for (int i = 0; i < width; i++)
        {
            bool complete = false;
            for (int j = 0; j < height; j++)
            {
                BoardTile tile = tiles[j * width + i];
                if (tile.HasBlock)
                {
                    complete = true;
                }
                else
                {
                    complete = false;
                    break;
                }
            }

            if (complete)
            {
                ret.Add(i);
            }
        }

        return ret;
    }

    /// <summary>
    /// Moves the container left by its half-width less half a tile gap. For example, with 8 tiles 1
    /// unit apart whose bounds span 8 units, the shift is 4 − 0.5 = 3.5, so tile centres run from
    /// −3.5 to 3.5.
    /// </summary>
    private void AlignBoard()
    {
        float boardHalfWidth = Scene.GetBound(boardContainer.gameObject).extents.x;
        boardContainer.localPosition = Vector3.left * (boardHalfWidth - BJConst.TILE_GAP * 0.5f);
    }

    #region Debugs

    private void CheckInspectorMemebr()
    {
        Debugger.Assert(boardContainer != null, "Inspector memeber boardContainer is null");
    }

    #endregion Debugs
}
