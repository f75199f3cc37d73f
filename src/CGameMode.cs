/*
 * Runs one timed round of a tap-to-match puzzle on a 7×10 grid. Each grid cell has a block type in
 * block and a spawned object in blockObj, and every action must keep the two arrays in step.
 * Update counts down the ready delay, the round timer, combo, hint and fever timers, and sends
 * taps to CheckBlocks. CheckBlocks flood-fills the tapped group with CheckBlock, scores and
 * removes it, then calls DropBlock, FillEmpty and, if no move is left, Suffle. Shared values such
 * as score, combo and fever live in CCommon.
 */
using UnityEngine;

public class CGameMode : CModeObject 
{
	/// <summary>
	/// Prefab table indexed as [block set, block type]. Types 0 to maxNumber-1 hold normal blocks
	/// and index 9 holds the bomb, so types 5 to 8 stay empty.
	/// </summary>
	private Object[,] blockRes = new Object[3,10];
	private int blockSizeX = 7;
	private int blockSizeY = 10;
	/// <summary>
	/// Selects which of the three block sets in blockRes PutBlock spawns from. Init picks it at
	/// random.
	/// </summary>
	private int currentBlockIdx;
	private float blockSize = 0.71f;
	private float verticalOffset = 0.5f;
	/// <summary>
	/// Block type per cell, with x as the column and y as the row. Row 0 is the top, because
	/// PutBlock negates y, so a larger j is lower on screen.
	/// </summary>
	private byte[,] block = new byte[7,10];
	private GameObject[,] blockObj = new GameObject[7,10];
	private int maxNumber = 5;
	private float readyTime = 2.5f;
	
	
	// ui
	public CUiManager uiManager;
	public CFeverGauge feverGauge;
	
	private CGameUI gameUI;
	private CEffectManager effectManager;
	private CSoundManager soundManager;
	private float comboTime;
	/// <summary>
	/// Seconds to wait before the falling animation in Update starts moving blocks toward their
	/// slots.
	/// </summary>
	private float dropDelay; 
	/// <summary>
	/// Seconds of no successful action before GuideEffect shows a hint. GuideClear resets it to 3.
	/// </summary>
	private float guideTimeLeft;
	
	private float gameTime;
	/// <summary>
	/// Last low-time beep played, counting down from 5 to 0, so each whole second under five beeps
	/// only once.
	/// </summary>
	private int lessTimeFlag;
	/// <summary>
	/// Blocks removed per type during one tap. The counts are sent as achievement increments at the
	/// end of CheckBlocks.
	/// </summary>
	private int[] blockCnt = new int[5];
	
	// Use this for initialization
	void Start () 
	{
		
			
	}
	
	private bool isGameOver ;
	private GameObject ui ;
	private int feverCnt ;
	
	// Update is called once per frame
	void Update () 
	{
		// Nothing else runs until the ready delay that Init sets has run out.
		if (readyTime > 0.0f)
		{
			readyTime -= Time.smoothDeltaTime;
			return;
		}
		
		// The round timer stops while fever is active.
		if ( CCommon.isFeverMode == false )
		{
			gameTime -= Time.smoothDeltaTime;
			if ( gameTime < 0.0f ) gameTime = 0.0f;
			gameUI.UpdateTimeGauge ( gameTime );
		}
		
		PlayLessTimeAlarm ();
		
		// A tap counts only if no UI widget is hovered or the hovered one is the UI root. A
		// zero-direction 2D raycast then finds the collider under the pointer.
		if(  isGameOver == false )
		if (  UICamera.hoveredObject == null || UICamera.hoveredObject == ui )
		if ( Input.GetMouseButtonDown(0) )
		{
			Vector3 mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        	RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(mousePos), Vector2.zero);
			if ( hit )
			{
				Debug.Log("hit!");
				// The break leaves only the inner loop, so the remaining columns are still
				// scanned, but they no longer match the hit object.
				for( int i = 0; i < blockSizeX; i ++ )
				for( int j = 0; j < blockSizeY; j ++ ) 
				{
					if ( hit.collider.gameObject == blockObj[i,j] ) 
					{
						CheckBlocks ( i, j );
						break;
					}
				}
			}
		}
		
		dropDelay -= Time.smoothDeltaTime;
		if ( dropDelay <= 0.0f )
		{
			// Moves each block down at 16 units per second until it reaches its slot, and clamps
			// it so it does not overshoot. Blocks are only ever moved down. This reads every
			// cell's transform, so every cell must hold an object when it runs, which FillEmpty
			// ensures.
			for( int i = 0; i < blockSizeX; i ++ )
			for( int j = 0; j < blockSizeY; j ++ ) 
			{
				Vector3 pos = blockObj[i,j].transform.position;
				Vector3 destPos = new Vector3(i*blockSize - blockSizeX/2f*blockSize+ blockSize/2,-(j*blockSize - blockSizeY/2f*blockSize+ blockSize/2+verticalOffset),0.0f);
				if ( pos.y > destPos.y )
				{
					pos.y -= 16.0f*Time.smoothDeltaTime;
					if ( pos.y < destPos.y ) pos.y = destPos.y;
					blockObj[i,j].transform.position = pos;
				}
			}
		}
		
		// If no new combo arrives within 3 seconds of the last DoCombo, the combo resets.
		if ( comboTime > 0.0f )
		{
			comboTime -= Time.smoothDeltaTime;
			if ( comboTime <= 0.0f )
			{
				CCommon.curCombo = 0;
			}
		}
		
		// ESC 
		if ( Input.GetKeyUp(KeyCode.Escape) == true && Application.platform == RuntimePlatform.Android )
		{
			Pause ( CCommon.isPaused == false );
		}
		
		
		if ( isGameOver == false )
		if ( guideTimeLeft > 0.0f )
		{
			guideTimeLeft -= Time.smoothDeltaTime;
			if ( guideTimeLeft <= 0.0f )
			{
				GuideEffect();
			}
		}
		
		// The fever gauge drains 1 point per second and is shown as a 0 to 1 fraction of 100.
		if ( CCommon.feverValue > 0.0f )
		{
			feverGauge.SetGaugeValue( CCommon.feverValue / 100.0f );
			CCommon.feverValue -= 1.0f * Time.smoothDeltaTime;
			if ( CCommon.feverValue < 0 ) CCommon.feverValue = 0.0f;
		}
		else 
		{
			feverGauge.SetGaugeValue(0.0f);
		}

		// While fever time remains, the gauge is held full and isFeverMode stays true. When the
		// time runs out, the fever music stops and the normal music resumes.
		if ( CCommon.feverTime > 0.0f )
		{
			CCommon.isFeverMode = true;
			CCommon.feverValue = 100.0f;
			
			CCommon.feverTime -= Time.smoothDeltaTime;
			if ( CCommon.feverTime <= 0.0f )
			{
				CCommon.feverValue = 0;
				soundManager.StopBGM();
				gameUI.PlayBgm(true);
			}
		}
		else
		{
			CCommon.isFeverMode = false;
		}
	}
	
	/// <summary>
	/// Adds 2*cnt-3 points to the fever gauge, so a group of 5 adds 7. Reaching 100 starts 5
	/// seconds of fever. This does nothing while fever is already active.
	/// </summary>
	void FeverUp( int cnt )
	{
		if ( CCommon.isFeverMode == true ) return;
		
		float value = cnt + (cnt-3);
		CCommon.feverValue += value;
		
		if ( CCommon.feverValue >= 100.0f )
		{
			CCommon.feverTime = 5.0f;
			CCommon.feverValue = 100.0f;

			soundManager.PlayBGM ( "Sound/sndPrefab_FeverBGM" );
			
			effectManager.CreateEffect ( enumEffect.enterFever, Vector3.zero, null, 1.0f );
			gameUI.PlayBgm ( false );
			feverCnt ++;
		}
		
		Debug.Log ( "cnt : "+cnt+ "    value : " + value );
	}
	
	/// <summary>
	/// Asks the ModeControl object to switch to the result mode. GameOver calls this 4 seconds
	/// after it blocks further input.
	/// </summary>
	void DoGameOver ()
	{
		GameObject ctrl = GameObject.Find ("ModeControl");
		if ( ctrl != null ) 
			ctrl.SendMessage ( "Set",  "ResultMode" );
	}
	
	void GameOver() 
	{
		isGameOver = true;
		Invoke ( "DoGameOver", 4.0f );
	}
	
	/// <summary>
	/// Recursive flood fill. It marks with 1 in checkB each in-bounds cell that is up, down, left
	/// or right of (x,y) and has the same block type, then continues from that cell. The caller
	/// must mark the start cell itself, and cells already marked 1 are not visited again. The
	/// marked count includes the start cell.
	/// </summary>
	void CheckBlock( int x, int y, int[,] checkB  )
	{
		int nextX = 0, nextY = 0;
		int className = block[x,y];
		for ( int i = 0; i < 4; i ++ )
		{
			switch ( i )
			{
				case 0:
					nextX = x+1;
					nextY = y;
					break;
				case 1:
					nextX = x-1;
					nextY = y;
					break;
				case 2:
					nextX = x;
					nextY = y+1;
					break;
				case 3:
					nextX = x;
					nextY = y-1;
					break;
			}
			if ( nextX < 0 ) continue;
			if ( nextX >= blockSizeX ) continue;
			if ( nextY < 0 ) continue;
			if ( nextY >= blockSizeY ) continue;
			if ( checkB[nextX,nextY] == 1 ) continue;
			if ( className != block[nextX,nextY] ) 
				continue;
			checkB[nextX,nextY] = 1;

			CheckBlock( nextX, nextY, checkB );
		}
	}
	
	void DoCombo()
	{
		CCommon.curCombo ++;
		comboTime = 3.0f;
		
		if ( CCommon.curCombo >= 2 ) 
		{
			gameUI.ActiveComboEft( CCommon.curCombo );
		}
	}
	
	/// <summary>
	/// Removes the bomb and every non-bomb block in the 3×3 area around it, clipped to the grid. It
	/// scores 1000 plus a fixed value per block that doubles with each type, 30 for type 0 up to
	/// 7680 for type 8. The gaps are not refilled here, because CheckBlocks calls DropBlock and
	/// FillEmpty afterwards.
	/// </summary>
	void DoBomb( int x, int y )
	{
		DoCombo();
		
		effectManager.CreateEffect ( enumEffect.bomb, blockObj[x,y].transform.position, null, 1.0f );
		Destroy ( blockObj[x,y] );
		blockObj[x,y] = null;
		
		GuideClear();
		
		CCommon.curScore += 1000;
		
		for( int i = x-1; i <= x+1; i ++ )
		for( int j = y-1; j <= y+1; j ++ )
		{
			if ( i < 0 ) continue;
			if ( j < 0 ) continue;
			if ( i >= blockSizeX ) continue;
			if ( j >= blockSizeY ) continue;
			if ( blockObj[i,j] == null ) continue;
			if ( block[i,j] == 9 ) continue;
			
			blockCnt[ block[i,j] ] ++;
			
			switch ( block[i,j] )
			{
				case 0:
					CCommon.curScore += 30;
					break;
				case 1:
					CCommon.curScore += 60;
					break;
				case 2:
					CCommon.curScore += 120;
					break;
				case 3:
					CCommon.curScore += 240;
					break;
				case 4:
					CCommon.curScore += 480;
					break;
				case 5:
					CCommon.curScore += 960;
					break;
				case 6:
					CCommon.curScore += 1920;
					break;
				case 7:
					CCommon.curScore += 3840;
					break;
				case 8:
					CCommon.curScore += 7680;
					break;
			}
			
			
			Destroy (  blockObj[i,j] );
			blockObj[i,j] = null;
		}
		
		dropDelay = 0.2f;
	}
	
	/// <summary>
	/// Clears every non-bomb block in rows 2 to 8 of all columns, then drops and refills the grid
	/// at once.
	/// </summary>
	void DoItemRainbowStar()
	{
		DoCombo();
		
		GuideClear();
		
		effectManager.CreateEffect ( enumEffect.rainbowStar, Vector3.zero, null, 1.0f );		
		
		CCommon.curScore += 1000;
		
		for( int i = 0; i <= 6; i ++ )
		for( int j = 2; j <= 8; j ++ )
		{
			if ( i < 0 ) continue;
			if ( j < 0 ) continue;
			if ( i >= blockSizeX ) continue;
			if ( j >= blockSizeY ) continue;
			if ( blockObj[i,j] == null ) continue;
			if ( block[i,j] == 9 ) continue;
			
			blockCnt[ block[i,j] ] ++;
			
			switch ( block[i,j] )
			{
				case 0:
					CCommon.curScore += 30;
					break;
				case 1:
					CCommon.curScore += 60;
					break;
				case 2:
					CCommon.curScore += 120;
					break;
				case 3:
					CCommon.curScore += 240;
					break;
				case 4:
					CCommon.curScore += 480;
					break;
				case 5:
					CCommon.curScore += 960;
					break;
				case 6:
					CCommon.curScore += 1920;
					break;
				case 7:
					CCommon.curScore += 3840;
					break;
				case 8:
					CCommon.curScore += 7680;
					break;
			}
			
			
			Destroy (  blockObj[i,j] );
			blockObj[i,j] = null;
		}
		
		DropBlock();
		FillEmpty();
		
		dropDelay = 0.2f;
	}
	
	/// <summary>
	/// Upgrades each non-bomb block. Types below 4 are replaced in place by the next type. Type 4
	/// blocks are removed and counted, and the gaps are dropped and refilled.
	/// </summary>
	void DoItemUpBlock()
	{
		DoCombo();
		
		GuideClear();
	
		for( int i = 0; i <= 6; i ++ )
		for( int j = 0; j <= 9; j ++ )
		{
			if ( i < 0 ) continue;
			if ( j < 0 ) continue;
			if ( i >= blockSizeX ) continue;
			if ( j >= blockSizeY ) continue;
			if ( blockObj[i,j] == null ) continue;
			if ( block[i,j] == 9 ) continue;
			
			effectManager.CreateEffect ( enumEffect.upAllBlock, blockObj[i,j].transform.position, null, 1.0f );
			Destroy (  blockObj[i,j] );
			blockObj[i,j] = null;
				
			switch ( block[i,j] )
			{
				case 0:
					CCommon.curScore += 10;
					break;
				case 1:
					CCommon.curScore += 20;
					break;
				case 2:
					CCommon.curScore += 40;
					break;
				case 3:
					CCommon.curScore += 80;
					break;
				case 4:
					CCommon.curScore += 160;
					break;
				case 5:
					CCommon.curScore += 320;
					break;
				case 6:
					CCommon.curScore += 640;
					break;
				case 7:
					CCommon.curScore += 1280;
					break;
				case 8:
					CCommon.curScore += 2560;
					break;
			}
			
			int idx = block[i,j];
			if ( idx < 4 ) {
				PutBlock( i, j, idx+1 );
			}
			else 
				blockCnt[ block[i,j] ] ++;
			
			
		}
		
		DropBlock();
		FillEmpty();
		
	}
	
	void DoItemClearBlock()
	{
		DoCombo();
		
		GuideClear();		
		
		// Picks one type from 0 to maxNumber-1, so bombs (type 9) are never cleared here.
		int idx = Random.Range(0,maxNumber);
		
		for( int i = 0; i <= 6; i ++ )
		for( int j = 0; j <= 9; j ++ )
		{
			if ( i < 0 ) continue;
			if ( j < 0 ) continue;
			if ( i >= blockSizeX ) continue;
			if ( j >= blockSizeY ) continue;
			if ( blockObj[i,j] == null ) continue;
			if ( block[i,j] != idx ) continue;
			
			blockCnt[ block[i,j] ] ++;
			
			switch ( block[i,j] )
			{
				case 0:
					CCommon.curScore += 10;
					break;
				case 1:
					CCommon.curScore += 20;
					break;
				case 2:
					CCommon.curScore += 40;
					break;
				case 3:
					CCommon.curScore += 80;
					break;
				case 4:
					CCommon.curScore += 160;
					break;
				case 5:
					CCommon.curScore += 320;
					break;
				case 6:
					CCommon.curScore += 640;
					break;
				case 7:
					CCommon.curScore += 1280;
					break;
				case 8:
					CCommon.curScore += 2560;
					break;
			}
			
			
			effectManager.CreateEffect ( enumEffect.destroyBlock, blockObj[i,j].transform.position, null, 1.0f );
			Destroy (  blockObj[i,j] );
			blockObj[i,j] = null;
		}
		
		DropBlock();
		FillEmpty();
		
		CCommon.curScore += 1000;
	}
	
	/// <summary>
	/// In fever, widens a matched group by one ring. Unmarked cells next to a cell marked 1 become
	/// 2. Then each non-bomb cell marked 2 is scored by its type and set to 1, so the removal loop
	/// in CheckBlocks destroys it too. Because the new marks are 2 during the first pass, the ring
	/// does not spread further. Ring blocks are not added to cnt or blockCnt.
	/// </summary>
	void DoFeverBlockCheck( int[,] checkB )
	{
		int i,j;
		for( i = 0; i < blockSizeX; i ++ )
		for( j = 0; j < blockSizeY; j ++ )
		{
			if ( checkB[i,j] == 1 )
			{
				if ( i-1 >= 0 ) if ( checkB[i-1,j] == 0 ) checkB[i-1,j] = 2;
				if ( i+1 < blockSizeX ) if ( checkB[i+1,j] == 0 ) checkB[i+1,j] = 2;
				if ( j-1 >= 0 ) if ( checkB[i,j-1] == 0 ) checkB[i,j-1] = 2;
				if ( j+1 < blockSizeY ) if ( checkB[i,j+1] == 0 ) checkB[i,j+1] = 2;
			}	
		}
		
		for( i = 0; i < blockSizeX; i ++ )
		for( j = 0; j < blockSizeY; j ++ )
		{
			if ( checkB[i,j] == 2 )
			{
				if ( block[i,j] == 9 ) continue;
				int scoreAdd = 0;
				switch ( block[i,j] )
				{
					case 0:
						scoreAdd = 10;
						break;
					case 1:
						scoreAdd = 20;
						break;
					case 2:
						scoreAdd = 40;
						break;
					case 3:
						scoreAdd = 80;
						break;
					case 4:
						scoreAdd = 160;
						break;
					case 5:
						scoreAdd = 320;
						break;
					case 6:
						scoreAdd = 640;
						break;
					case 7:
						scoreAdd = 1280;
						break;
					case 8:
						scoreAdd = 2560;
						break;
				}
				CCommon.curScore += scoreAdd;
				checkB[i,j] = 1;
			}
		}
		
	}
	
	/// <summary>
	/// Handles one tap on cell (x,y). A bomb explodes. Otherwise a group of 3 or more same-type
	/// blocks is scored and removed, and the tapped cell is refilled with the next higher type. A
	/// smaller group resets the combo and plays the miss effect. In every case the grid is then
	/// dropped, refilled, and shuffled if no group of 3 remains.
	/// </summary>
	void CheckBlocks(int x, int y)
	{
		for ( int k = 0; k < blockCnt.Length; k ++ ) blockCnt[k] = 0;
		
		int i,j;
		
		Vector3 pos = blockObj[x,y].transform.position;
		int className = block[x,y];
		
		if ( className == 9 )
		{
			DoBomb(x,y);
		}
		else
		{
			int[,] checkB = new int[blockSizeX,blockSizeY];
			checkB[x,y] = 1;
			CheckBlock( x,y, checkB ); 
			
			int cnt = 0;
			for( i = 0; i < blockSizeX; i ++ )
			for( j = 0; j < blockSizeY; j ++ ) 
			{
				if ( checkB[i,j] == 1 ) cnt ++;
			}
			Debug.Log ( "cnt = " + cnt );
			if ( cnt >= 3 )
			{
				if ( cnt >= 10 ) SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_MATCH_10");
				if ( cnt >= 20 ) SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_MATCH_20");
				GuideClear();
				FeverUp( cnt );
				dropDelay = 0.2f;
				int scoreAdd = 0;
				switch ( className )
				{
					case 0:
						scoreAdd = 10;
						break;
					case 1:
						scoreAdd = 20;
						break;
					case 2:
						scoreAdd = 40;
						break;
					case 3:
						scoreAdd = 80;
						break;
					case 4:
						scoreAdd = 160;
						break;
					case 5:
						scoreAdd = 320;
						break;
					case 6:
						scoreAdd = 640;
						break;
					case 7:
						scoreAdd = 1280;
						break;
					case 8:
						scoreAdd = 2560;
						break;
				}
				// The score is the type value times the group size, times (1 + 0.1 per block above
				// 3), times (1 + 0.3 × combo). The int casts truncate. Example: type 0 with 5
				// blocks gives 10*5=50, then 50*1.2=60, then with combo 1 about 60*1.3≈78, and
				// doubled in fever.
				scoreAdd *= cnt;
				float rate = 1.0f + 0.1f*(cnt-3);
				scoreAdd = (int)(scoreAdd *rate );
				
				// DoCombo must run before the multiplier, so the tap's own combo count is used.
				// The first match of a chain gets ×1.3, not ×1.
				DoCombo();
				scoreAdd = (int)(scoreAdd * (1.0f + 0.3f*CCommon.curCombo));

				if ( CCommon.isFeverMode == true )
				{
					DoFeverBlockCheck( checkB );
					scoreAdd *= 2;
				}
				
				CCommon.curScore += scoreAdd;
				// Points add to the bomb gauge as well, and FillEmpty turns that gauge into bomb
				// blocks.
				CCommon.bombGuage += scoreAdd;
				
				blockCnt[ className ] += cnt;
				
				for( i = 0; i < blockSizeX; i ++ )
				for( j = 0; j < blockSizeY; j ++ ) 
				{
					if ( checkB[i,j] == 1 ) 
					{
						Vector3 pos1 = blockObj[i,j].transform.position;
						
						if ( CCommon.isFeverMode == true )
							effectManager.CreateEffect ( enumEffect.destroyBlockFever, pos1, null, 1.0f );
						else
							effectManager.CreateEffect ( enumEffect.destroyBlock, pos1, null, 1.0f );
						
						Destroy( blockObj[i,j] );
						blockObj[i,j] = null;
						
						// The tapped cell gets a block one type higher. With maxNumber 5, matching
						// type 4 blocks leaves the cell empty for FillEmpty.
						if ( i == x && j == y ) 
						{ 
							className ++; 
							if ( className < maxNumber ) 
							{ 
								PutBlock ( i, j, className ); 
								effectManager.CreateEffect ( currentBlockIdx, className-1, pos1, blockObj[i,j], 0.17f ); 
							}
						}
						
					}
				}
				
				if ( CCommon.curCombo < 2 ) soundManager.Play( enumSound.touch, pos, 2.0f );
				else soundManager.Play( enumSound.touchCombo, pos, 2.0f );
			}
			else
			{
				CCommon.curCombo = 0;
				
				soundManager.Play( enumSound.touchMiss, pos, 2.0f );
				
				for( i = 0; i < blockSizeX; i ++ )
				for( j = 0; j < blockSizeY; j ++ ) 
				{
					if ( checkB[i,j] == 1 ) 
						effectManager.CreateEffect ( enumEffect.miss, blockObj[i,j].transform.position, blockObj[i,j], 1.0f );
				}
			}
			
			
		}
		
		if ( blockCnt[0] > 0 ){ SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_BLOCK0_A",blockCnt[0]); SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_BLOCK0_B",blockCnt[0]);}
		if ( blockCnt[1] > 0 ){ SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_BLOCK1_A",blockCnt[1]); SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_BLOCK1_B",blockCnt[1]);}
		if ( blockCnt[2] > 0 ){ SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_BLOCK2_A",blockCnt[2]); SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_BLOCK2_B",blockCnt[2]);}
		if ( blockCnt[3] > 0 ){ SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_BLOCK3_A",blockCnt[3]); SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_BLOCK3_B",blockCnt[3]);}
		if ( blockCnt[4] > 0 ){ SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_BLOCK4_A",blockCnt[4]); SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_BLOCK4_B",blockCnt[4]);}
		
		DropBlock();
		FillEmpty();
		
		if ( CheckCanPlay() == false )
		{
			Suffle();
		}
		
		return;
	}
	
	/// <summary>
	/// Moves blocks down in the arrays until no block has an empty cell below it. Rescanning from
	/// the top is needed because one pass moves each gap up by only one row. Only the array slots
	/// change, and Update animates the objects down to their new slots later.
	/// </summary>
	void DropBlock()
	{
		int i,j;
		bool flag = true;
		while ( flag )
		{
			flag = false;
			for( i = 0; i < blockSizeX; i ++ )
			{
				for( j = 0; j < blockSizeY-1; j ++ )
				{
					if ( blockObj[i,j] == null ) continue;
				
					if ( blockObj[i,j+1] == null )
					{
						blockObj[i,j+1] = blockObj[i,j];
						block[i,j+1] = block[i,j];
						
						blockObj[i,j] = null;
						flag = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns a random type in each empty cell, 6 units above its slot so it falls in. If the bomb
	/// gauge is full, one gauge's worth is spent and a bomb (type 9) is placed instead. Each spawn
	/// rechecks the gauge, so a large gauge can produce several bombs in one fill.
	/// </summary>
	void FillEmpty()
	{
		for( int i = 0; i < blockSizeX; i ++ )
		{
			for( int j = 0; j < blockSizeY; j ++ )
			{
				if ( blockObj[i,j] == null )
				{
					int idx = Random.Range(0,maxNumber);
					
					if ( CCommon.bombGuage >= CCommon.bombGuageMax )
					{
						CCommon.bombGuage -= CCommon.bombGuageMax;	
						idx = 9;
						
						
					}
					
					PutBlock ( i, j, idx );
					
					Vector3 pos = blockObj[i,j].transform.position;
					pos.y += 6.0f;
					blockObj[i,j].transform.position = pos;
				}
			}
		}
	}
	
	/// <summary>
	/// Makes 100 random swaps of cell pairs in both arrays so type and object stay paired. A pair
	/// can be the same cell. Each block is then set 6 units above its new slot so all of them fall
	/// into place. The result is not checked again for a playable group.
	/// </summary>
	void Suffle()
	{
		for( int i = 0; i < 100; i ++ )
		{
			int x1 = Random.Range ( 0, blockSizeX );
			int y1 = Random.Range ( 0, blockSizeY );
			int x2 = Random.Range ( 0, blockSizeX );
			int y2 = Random.Range ( 0, blockSizeY );
			
			byte b = block[x1,y1];
			block[x1,y1] = block[x2,y2];
			block[x2,y2] = b;
			
			GameObject obj = blockObj[x1,y1];
			blockObj[x1,y1] = blockObj[x2,y2];
			blockObj[x2,y2] = obj;
			
		}
		
		for( int i = 0; i < blockSizeX; i ++ )
		for( int j = 0; j < blockSizeY; j ++ ) 
		{
			if ( blockObj[i,j] != null )
			{
				Vector3 pos = new Vector3(i*blockSize - blockSizeX/2f*blockSize+ blockSize/2,-(j*blockSize - blockSizeY/2f*blockSize+ blockSize/2+verticalOffset),0.0f);
				
				pos.y += 6.0f;
				
				blockObj[i,j].transform.position = pos;
			}
		}
		
	}
	
	/// <summary>
	/// Flood-fills from every cell and returns true at the first group of 3 or more. This is up to
	/// 70 fills on a fresh mark array each time.
	/// </summary>
	bool CheckCanPlay()
	{
		for( int i = 0; i < blockSizeX; i ++ )
		for( int j = 0; j < blockSizeY; j ++ ) 
		{
			int[,] checkB = new int[blockSizeX,blockSizeY];
			checkB[i,j] = 1;
			CheckBlock( i,j, checkB ); 
			int cnt = 0;
			for( int x = 0; x < blockSizeX; x ++ )
			for( int y = 0; y < blockSizeY; y ++ ) 
			{
				if ( checkB[x,y] == 1 ) cnt ++;
			}
			if ( cnt >= 3 ) 
				return true;
		}
			
		return false;
	}
	
	int CheckMatchCount( int x, int y )
	{
		int[,] checkB = new int[blockSizeX,blockSizeY];
		checkB[x,y] = 1;
		CheckBlock( x,y, checkB ); 
		int cnt = 0;
		for( int a = 0; a < blockSizeX; a ++ )
		for( int b = 0; b < blockSizeY; b ++ ) 
		{
			if ( checkB[a,b] == 1 ) cnt ++;
		}
		return cnt;
	}
	
	void GuideClear()
	{
		GameObject[] guide = GameObject.FindGameObjectsWithTag("GuideEffect");
		for( int i = 0; i < guide.Length; i ++ )
		{
			Destroy ( guide[i] );
		}
		guideTimeLeft = 3.0f;
	}
	
	/// <summary>
	/// Scans the grid from a random start cell, wrapping past the last column and row. The first
	/// cell whose group has 3 or more blocks gets guide effects on the whole group and a finger
	/// effect on itself. If no cell qualifies, nothing is shown.
	/// </summary>
	void GuideEffect()
	{
		int cx = Random.Range ( 0, blockSizeX );
		int cy = Random.Range ( 0, blockSizeY );
		
		int cnt;
		for( int i = 0; i < blockSizeX; i ++ )
		{
			for( int j = 0; j < blockSizeY; j ++ )
			{
				int x = cx+i;
				int y = cy+j;
				
				if ( x >= blockSizeX ) x -= blockSizeX;
				if ( y >= blockSizeY ) y -= blockSizeY;
				
				cnt = CheckMatchCount( x, y );
			
				if ( cnt >= 3 )
				{
					int[,] checkB = new int[blockSizeX,blockSizeY];
					checkB[x,y] = 1;
					CheckBlock( x,y, checkB );
					
					for( int a = 0; a < blockSizeX; a ++ )
					for( int b = 0; b < blockSizeY; b ++ ) 
					{
						if ( checkB[a,b] == 1 )
							effectManager.CreateEffect ( enumEffect.guide, blockObj[a,b].transform.position, null, -1.0f );
					}
					
					effectManager.CreateEffect ( enumEffect.finger, blockObj[x,y].transform.position, null, -1.0f );
					return;
				}
			}
		}
		
	}

	private bool isAssetLoaded;
	void AssetLoad()
	{
		// Assets load only once, even if Init runs again for a later round.
		if ( isAssetLoaded == true ) return;
		isAssetLoaded = true;
		
		// Random.Range with ints excludes the upper bound, so the effect set is 1, 2 or 3.
		int effectIdx = Random.Range(1,4);
		for( int j = 0; j < 3; j ++ )
			for( int i = 0; i < maxNumber; i ++ )
			{
				blockRes[j,i] = Resources.Load ( "Prefabs/BlockSet"+(j+1)+"/block_"+i ); 
			}
			
		blockRes[0,9] = Resources.Load ( "Prefabs/BombBlock" ); 
		blockRes[1,9] = Resources.Load ( "Prefabs/BombBlock" ); 
		blockRes[2,9] = Resources.Load ( "Prefabs/BombBlock" ); 
		
		effectManager.LoadAsset ( effectIdx );
	}
	
	/// <summary>
	/// Computes a cell's world slot and spawns the prefab for idx from the current set. Example:
	/// cell (0,0) gives x = -3.5*0.71 + 0.355 = -2.13 and y = -(-5*0.71 + 0.355 + 0.5) = 2.695. The
	/// old object in that cell is not destroyed here.
	/// </summary>
	void PutBlock ( int i, int j, int idx )
	{
		Vector3 pos = new Vector3(i*blockSize - blockSizeX/2f*blockSize + blockSize/2,-(j*blockSize - blockSizeY/2f*blockSize+ blockSize/2+verticalOffset),0.0f);
		block[i,j] = (byte)idx;
		blockObj[i,j] = (GameObject)Instantiate ( blockRes[currentBlockIdx, block[i,j]], pos, Quaternion.identity );
	}
	
	void PlayLessTimeAlarm()
	{
		if ( gameTime <= 5.0f )
		{
			// Truncates to whole seconds, so 4.7 becomes 4. The flag check makes each beep play
			// only once.
			int i = (int)(gameTime*10) / 10;
			
			if ( i == 4 && lessTimeFlag == 5 ) { soundManager.Play( enumSound.lessTime, Vector3.zero, 1.0f ); lessTimeFlag = 4; }
			if ( i == 3 && lessTimeFlag == 4 ) { soundManager.Play( enumSound.lessTime, Vector3.zero, 1.0f ); lessTimeFlag = 3; }
			if ( i == 2 && lessTimeFlag == 3 ) { soundManager.Play( enumSound.lessTime, Vector3.zero, 1.0f ); lessTimeFlag = 2; }
			if ( i == 1 && lessTimeFlag == 2 ) { soundManager.Play( enumSound.lessTime, Vector3.zero, 1.0f ); lessTimeFlag = 1; }
			if ( i == 0 && lessTimeFlag == 1 ) { soundManager.Play( enumSound.lessTime, Vector3.zero, 1.0f ); lessTimeFlag = 0; }		
		}
	}
	
	// interface
	public override void Init()
	{
		isGameOver = false;
		effectManager = CEffectManager.GetInstance();
		soundManager = CSoundManager.GetInstance();
		soundManager.StopBGM();
		ui = GameObject.Find("UI Root");
		AssetLoad();
		currentBlockIdx = Random.Range(0,3);
		for( int i = 0; i < blockSizeX; i ++ )
		{
			for( int j = 0; j < blockSizeY; j ++ )
			{
				PutBlock( i,j, Random.Range(0,maxNumber-1) );
			}
		}
		uiManager.SetUI ( UiMode.UM_GAME );
		
		CCommon.curScore = 0;
		CCommon.bombGuage = 0.0f;
		CCommon.curCombo = 0;
		comboTime = 0.0f;
		guideTimeLeft = 3.0f;
		gameTime = 60.0f;
		readyTime = 2.0f;
		
		CCommon.feverValue = 0.0f;
		CCommon.isFeverMode = false;
		CCommon.feverTime = 0.0f;
		feverCnt = 0;
		// gameUI is assigned only if the UI manager has a current UI object, and Update depends on
		// it after the ready delay.
		GameObject gameUIObj = uiManager.UiObject;
		if ( gameUIObj ) gameUI = gameUIObj.GetComponent <CGameUI>();
		lessTimeFlag = 5;
	}
	
	/// <summary>
	/// Destroys every block object and any hint effects, then unlocks an achievement if fever was
	/// entered at least 4 times this round.
	/// </summary>
	public override void Close()
	{
		for( int i = 0; i < blockSizeX; i ++ )
		{
			for( int j = 0; j < blockSizeY; j ++ )
			{
				Destroy ( blockObj[i,j] );
			}
		}
		
		GuideClear();
		if ( feverCnt >= 4 ) SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_FEVER_4");
		
	}
	
	/// <summary>
	/// Pausing sets the global time scale to 0 and resuming sets it to 1.
	/// </summary>
	public override void Pause( bool isPause )
	{
		CCommon.isPaused = isPause; 
		Debug.Log ( "pause " + CCommon.isPaused );
		if ( isPause == true )
		{
			Time.timeScale = 0.0f;
		}
		else
		{
			Time.timeScale = 1.0f;
		}
	}
}
