/*
 * Builds a puzzle piece from a shape grid picked by game mode and block type, turns it a chosen or
 * random number of counterclockwise quarter turns, and spawns one pooled tile child for each
 * nonzero cell. The rotated grid, rotation and colour stay on the block for other code to read.
 * SnapTo tweens the block to a point and turns its child colliders back on when the tween ends.
 * Colour, shadow, scale and hint calls fan out to every tile in the list. Abandon hands the
 * children back to the pool before the block itself.
 */
using UnityEngine;
using System.Collections.Generic;

using Holoville.HOTween;
using PriveLio;


public class Block : BMRecycler
{
	/// <summary>
	/// Each value is the number of counterclockwise quarter turns GenerateBlock applies, and COUNT
	/// asks GenerateBlock for a random turn.
	/// </summary>
	public enum ROTATION
	{
		A0 = 0,
		A90,
		A180,
		A270,
		COUNT,
	}


	private BJConst.BLOCK_TYPE type;													// 현재 Block Type
	public BJConst.BLOCK_TYPE Type{								get{	return type; }		}

	private List<BlockTile> tiles = new List<BlockTile>();								// BlockTile 컨테이너
	public List<BlockTile> Tiles{								get{	return tiles; }		}

	private ROTATION rotation;															// 현재 Block Rotation Type
	public ROTATION Rotation{									get{ 	return rotation; }	}
	
	private int[,] matrix;																// 현재 Block Shape(rotation 반영된 현재의 모양 배열)
	public int[,] Matrix{										get{	return matrix; }	}
	
	/// <summary>
	/// Static, so it counts GenerateBlock calls across every block, and nothing shown here resets
	/// it.
	/// </summary>
	public static int drawCount = 0;													// 이번 게임에서 Draw된 Block 개수
	
	private float offsetX;																// x축 기준(중심점 mass coord)
	private bool isSnapping;															// 부딪히는 중인가?
	public bool IsSnapping{										get{	return isSnapping; }	}

	private Color blockColor = Color.white;												// Block 색상
	public Color BlockColor{									get{ 	return blockColor; }	}

	public int TileCount{										get{	return GetTileCount(); }	}


	/** Generate Block 
	 * rotation이 COUNT이면 랜덤 rotation을 사용한다.
	 */
	public void GenerateBlock(BJConst.GAME_MODE _mode, BJConst.BLOCK_TYPE _type, ROTATION _rotation = ROTATION.COUNT)
	{
		// Recycled blocks keep their old list, so it is emptied before new tiles are added.
		tiles.Clear();
		type 		= _type;
		rotation 	= _rotation;

		// 기본 모양 결정.
		int[,] m;
		if(_mode == BJConst.GAME_MODE.PLUS)
			m = BJConst.BLOCK_SHAPES_PLUSMODE[(int)_type];
		else
			m = BJConst.BLOCK_SHAPES[(int)_type];

		
		// 랜덤 rotation 결정.
		if(rotation == ROTATION.COUNT)
		{
			if(_mode == BJConst.GAME_MODE.PLUS)
				rotation = GetRandomRotationForPlusMode(type);
			else
				rotation = GetRandomRotation(type);
		}

		// rotation 적용.
		for(int i = 0; i < (int)rotation; i++)
			m = RotateMatrixCounterClockwise(m);
		
		// tiles 생성.
		int rowCount = m.GetLength(0);
		int colCount = m.GetLength(1);
		// Half the grid width, used to centre the columns. For 3 columns it is TILE_GAP, so the
		// tiles sit at -TILE_GAP, 0 and +TILE_GAP. Rows are not centred: row i sits at TILE_GAP *
		// i.
		offsetX = ((colCount-1) * BJConst.TILE_GAP) * 0.5f;
			
		for(int i = 0; i < rowCount; i++)
		{
			for(int j = 0; j < colCount; j++)
			{
				if(m[i, j] == 0)
					continue;
				
				BlockTile tile 				= BMPool.GetItem<BlockTile>("blockTile", transform);
				tile.transform.localPosition = new Vector3
				(
					BJConst.TILE_GAP * j - offsetX,
					BJConst.TILE_GAP * i,
					0.0f
				);
				tile.transform.localScale 	= Vector3.one;
				
				// Set only when a tile is spawned, so a grid with no nonzero cells keeps the
				// previous colour.
				blockColor = BJHelper.GetCurrentModeColor((int)type);
				tile.SetColor( this.blockColor );
				tile.ActiveDropShadow(false);
				
				tiles.Add(tile);
			}
		}
		
		// 매트릭스 갱신.
		matrix = m;
		
		// draw count 갱신.
		drawCount++;
	}

	/** 원하는 지점으로 보간을 하면서 이동 */
	public Tweener SnapTo(Vector2 pos, bool success = false)
	{
		isSnapping = true;

		// With success the x is shifted right by offsetX; otherwise pos.x is used as given. The
		// current z is kept.
		Vector3 destination = new Vector3(pos.x + (success?offsetX:0.0f), pos.y, transform.position.z);
		TweenParms parms 			= new TweenParms();
		parms.Prop("position", destination );
		parms.IntId(transform.GetInstanceID());
		parms.Ease(EaseType.EaseOutQuad);
		// The colliders are re-enabled only here, so they stay off until the tween finishes.
		parms.OnComplete(() => {
			this.isSnapping = false;
			this.SetEnableChildCollider(true);
		});
		
		return HOTween.To(transform, 0.2f, parms);
	}

	/** 콜라이더 on, off */
	public void SetEnableChildCollider(bool enable)
	{
		// The default overload skips inactive children and also returns any BoxCollider on the
		// block itself.
		BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>();
		for(int i = 0; i < colliders.Length; i++)
			colliders[i].enabled = enable;
	}
	
	/** BlockTile과 Block을 풀로 되돌림. */
	public void Abandon()
	{
		AbandonBlockTiles();
		// The tiles go back first, so they return to the pool as separate items rather than
		// staying under the block.
		BMPool.Abandon(gameObject);
	}
	
	public void SetTilesColor(Color color)
	{
		for(int i = 0; i < tiles.Count; i++)
			tiles[i].SetColor(color);
	}

	public void ActiveTilesDropShadow(bool active)
	{
		for(int i = 0; i < tiles.Count; i++)
			tiles[i].ActiveDropShadow(active);
	}
	
	public void AnimateTileScale(float scale)
	{
		for(int i = 0; i < tiles.Count; i++)
			tiles[i].AnimateScale(scale);
	}
	
	public void AnimateHint()
	{
		TweenParms parms = new TweenParms();
		parms.Prop("localScale", Vector3.one * 0.6f );
		parms.IntId(transform.GetInstanceID());
		// Four Yoyo loops grow to 0.6 scale and return twice.
		parms.Loops(4  , LoopType.Yoyo);
		HOTween.To(transform, BJConst.HINT_ANIMATION_SEC, parms );
		
		AnimateTilesColorForHint();
	}

	
	public void AnimateTilesColorForHint()
	{
		for(int i = 0; i < tiles.Count; i++)
			tiles[i].AnimateHint();
	}
	
	/** BlockTile 풀로 되돌림. */
	public void AbandonBlockTiles()
	{
		// Walks the transform's children rather than the tiles list, so any child object is sent
		// to the pool.
		for(int i = 0; i < transform.childCount; i++)
			BMPool.Abandon( transform.GetChild(i).gameObject );
	}

	/** rotation matrix 구하기 */
	int[,] RotateMatrixCounterClockwise(int[,] oldMatrix)
	{
		// Width and height swap. For example, [[1,2,3],[4,5,6]] becomes [[3,6],[2,5],[1,4]]: the
		// last old column is read first and becomes new row 0.
		int[,] newMatrix 	= new int[oldMatrix.GetLength(1), oldMatrix.GetLength(0)];
		int newColumn, newRow 	= 0;
		for(int oldColumn = oldMatrix.GetLength(1) - 1 ; oldColumn >= 0; oldColumn--)
		{
			newColumn = 0;
			for(int oldRow = 0; oldRow < oldMatrix.GetLength(0); oldRow++)
			{
				newMatrix[newRow, newColumn] = oldMatrix[oldRow, oldColumn];
				newColumn++;
			}
			newRow++;
		}
		
		return newMatrix;
	}

	/** Block Type별 랜덤 Rotation */
	ROTATION GetRandomRotation(BJConst.BLOCK_TYPE _bt)
	{
		int totalRot = (int)ROTATION.COUNT;
		int randRot = BMTool.Rand(0,totalRot);
		switch(_bt)
		{
			// 직선블럭.
			case BJConst.BLOCK_TYPE.B0: 	randRot = 0; 			break;
			// Folds the draw to A0 or A90; for example, 3 becomes 1. Types left out of the switch
			// keep the full draw.
			case BJConst.BLOCK_TYPE.B1: 	randRot %= 2;			break;
			case BJConst.BLOCK_TYPE.B2: 	randRot %= 2;			break;
			case BJConst.BLOCK_TYPE.B3: 	randRot %= 2;			break;
			case BJConst.BLOCK_TYPE.B4: 	randRot %= 2;			break;

			// J, L 블럭.
			case BJConst.BLOCK_TYPE.B5: 	break;
			case BJConst.BLOCK_TYPE.B6: 	break;
			
			// 정사각형.
			case BJConst.BLOCK_TYPE.B7: 	randRot = 0; 			break;
			case BJConst.BLOCK_TYPE.B8: 	randRot = 0; 			break;
		}
		
		return (ROTATION)randRot;
	}
	
	/** PLUS GAME Block Type별 랜덤 Rotation */
	ROTATION GetRandomRotationForPlusMode(BJConst.BLOCK_TYPE _bt)
	{
		int totalRot = (int)ROTATION.COUNT;
		int randRot = BMTool.Rand(0,totalRot);
		switch(_bt)
		{
			// 직선블럭.
			case BJConst.BLOCK_TYPE.B0: 	randRot = 0; 				break;
			case BJConst.BLOCK_TYPE.B1: 	randRot %= 2;				break;
			case BJConst.BLOCK_TYPE.B2: 	randRot %= 2;				break;
			case BJConst.BLOCK_TYPE.B3: 	randRot %= 2;				break;
			case BJConst.BLOCK_TYPE.B4: 	randRot %= 2;				break;

			// J, L 블럭.
			case BJConst.BLOCK_TYPE.B5: 	break;
			// Unlike normal mode, B6 here is fixed at A0, while B7 keeps the full draw and B8 is
			// folded to two turns.
			case BJConst.BLOCK_TYPE.B6: 	randRot = 0;				break;
			
			// T 모양.
			case BJConst.BLOCK_TYPE.B7: 	break;

			// Z,S 블럭.
			case BJConst.BLOCK_TYPE.B8: 	randRot %= 2;				break;
		}
		
		return (ROTATION)randRot;
	}
	

	int GetTileCount()
	{
		// In PLUS mode the count comes from the tiles actually spawned. In other modes it comes
		// from a fixed table by type, which gives 0 for a type not listed.
		if(BJHelper.CurrentMode == BJConst.GAME_MODE.PLUS)
			return tiles.Count;
		int tileCount = 0;
		switch(type)
		{
			// 직선블럭.
			case BJConst.BLOCK_TYPE.B0: 	tileCount = 1;		break;
			case BJConst.BLOCK_TYPE.B1: 	tileCount = 2;		break;
			case BJConst.BLOCK_TYPE.B2: 	tileCount = 3;		break;
			case BJConst.BLOCK_TYPE.B3: 	tileCount = 4;		break;
			case BJConst.BLOCK_TYPE.B4: 	tileCount = 5;		break;

			// J, L 블럭.
			case BJConst.BLOCK_TYPE.B5: 	tileCount = 3;		break;
			case BJConst.BLOCK_TYPE.B6: 	tileCount = 5;		break;
			
			// 정사각형.
			case BJConst.BLOCK_TYPE.B7: 	tileCount = 4;		break;

			// 3 x 3.
			case BJConst.BLOCK_TYPE.B8: 	tileCount = 9;		break;
		}
		
		return tileCount;
	}
}
