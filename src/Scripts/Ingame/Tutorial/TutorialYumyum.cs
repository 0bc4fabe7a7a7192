/*
 * Runs a step-by-step tutorial overlay. Begin shows the first step, and each button click advances
 * stepIdx. SwitchStepTo shows only the matching step object, grants wallet rewards at set steps
 * and hides the overlay once the index passes the last step. It also sets the overlay depth for
 * each step, and at start it lines up its copies of the pieces with the live game objects.
 */
using PriveLio.Diagnostics;
using UnityEngine;

public class TutorialYumyum : MonoBehaviour
{
	public GameObject[] steps = null;
	public Transform[] yumyums = null;
	public Transform[] blocks = null;
	public GameObject blockBlocker = null;
	public GameObject switchStepButton = null;
	public Transform blockManagerContainer = null;
	public Yumyum yumyum = null;

	private int stepIdx = 0;
	private float originalLocalPosZ = -4f;
	private float coverLocalPosZ = -6f;

	public int StepIdx
	{ 
		get { return stepIdx; }
		set
		{
			stepIdx = value;
			SwitchStepTo( stepIdx );
		}
	}
	
	private void Awake()
	{
		CheckInspectorMemebr();
	}

	private void Start()
	{
		AlignYumyumsAndBlocksPosition();
	}
	
	private void OnClickSwitchStep()
	{
		// Increments the field before the call, so the step shown and stepIdx stay equal.
		SwitchStepTo( stepIdx += 1 );
	}

	public void Begin()
	{
		SingletonMonoBehaviour<SideMenuOverlayHandler>.Instance.ActiveSideMenuSwitchBtnShadow( true );

		stepIdx = 0;
		gameObject.SetActive( true );
		blockBlocker.SetActive( false );
		SetLocalPosisionZ( originalLocalPosZ );
		SwitchStepTo( 0 );

		// The finished flag is saved as soon as the tutorial starts, not when the last step is
		// reached.
		PlayerPrefs.SetInt( "FINISH_TUTORIAL_YUMYUM", 1 );
		PlayerPrefs.Save();
	}
	
	public void SwitchStepTo( int idx )
	{
		if( idx == steps.Length )
		{
			gameObject.SetActive( false );

			SingletonMonoBehaviour<SideMenuOverlayHandler>.Instance.ActiveSideMenuSwitchBtnShadow( false );
			return;
		}

		for( int i = 0; i < steps.Length; ++i )
			steps[ i ].SetActive( stepIdx == i );

		// Step 1 makes the live yumyum clickable, refills the per-play count to its maximum, saves
		// the game and grants one yumyum; the last step grants three. If step 1 were also the last
		// step, only this branch would run.
		if( idx == 1 )
		{
			yumyum.ActiveCollider( true );
			yumyum.ActiveBallon( true );
			DataContainer<Data.Root>.Data.instantSaveData.useableYumyumCount = BJConst.MAX_YUMYUM_COUNT_PER_PLAY;
			SaveInstantData.SerializeGame( DataContainer<Data.Root>.Data.instantSaveData );
			PriveLio.Wallet.Gain( "yumyum", 1, null );
			PriveLio.Wallet.Save();
		}
		else if( idx == steps.Length - 1 )
		{
			PriveLio.Wallet.Gain( "yumyum", 3, null );
			PriveLio.Wallet.Save();
		}

		// Only on step 2 are the blocker and the switch button hidden; every other step shows
		// both.
		blockBlocker.SetActive( idx != 2 );		
		switchStepButton.SetActive( idx != 2 );

		// Steps 0, 2 and 3 sit at z -4; any other step, such as 1, moves the overlay forward to z
		// -6.
		float posZ = ( idx == 0 || idx == 2 || idx == 3 ) ? originalLocalPosZ : coverLocalPosZ; 
		SetLocalPosisionZ( posZ );
	}

	private void SetLocalPosisionZ( float amount )
	{
		// Sets local x and y to zero as well as z.
		transform.localPosition = Vector3.forward * amount;
	}

	private void AlignYumyumsAndBlocksPosition()
	{
		Vector3 yumyumPos = yumyum.transform.position;
		Vector3 blockManagerPos = blockManagerContainer.position;

		// Every copy takes the x and y of the live object and the z of the first copy, so both
		// arrays need at least one element.
		Vector3 targetY = new Vector3( yumyumPos.x, yumyumPos.y, yumyums[ 0 ].position.z );
		Vector3 targetB = new Vector3( blockManagerPos.x, blockManagerPos.y, blocks[ 0 ].position.z );

		for( int i = 0; i < yumyums.Length; ++i )
			yumyums[ i ].position = targetY;

		for( int i = 0; i < blocks.Length; ++i )
			blocks[ i ].position = targetB;
	}

	/// <summary>
	/// for debug 
	/// </summary>
	private void CheckInspectorMemebr()
	{
		Debugger.Assert( steps != null, "Inspector member steps is null" );
		Debugger.Assert( yumyums != null, "Inspector member yumyum is null" );
		Debugger.Assert( blocks != null, "Inspector member blocks is null" );
		Debugger.Assert( blockBlocker != null, "Inspector member blockBlocker is null" );
		Debugger.Assert( switchStepButton != null, "Inspector member switchStepButton is null" );
		Debugger.Assert( blockManagerContainer != null, "Inspector member blockManagerContainer is null" );
		Debugger.Assert( yumyum != null, "Inspector member yumyum is null" );
	}
}
