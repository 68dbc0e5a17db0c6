/*
 * Draws the in-game scoreboard and the end-of-round awards with immediate-mode GUI. While the Show
 * Player Scores button is held, OnGUI copies PlayerDatabase's rows into SortingList, sorts them by
 * kill score and draws a round-status header, one score row per player and, when the stats view is
 * on, each player's last-round statistics. When the button is up but the stats view is on, it
 * instead draws five award columns filled from winners. PlayerDatabase switches the stats view
 * through DisplayPlayerStats, calls RecalculateWinners when stats arrive and ResetWinners when
 * stats are reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreTable : MonoBehaviour {

	public List<PlayerDataClass> SortingList = new List<PlayerDataClass>();
	public bool showScoretable;
	public bool showStatsTable;
	public Texture2D whiteBackGroundTexture;
	/// <summary>
	/// Holds the skin's box background captured the first time the table is shown, so rows can
	/// switch back after the shared GUI.skin has been set to the white texture.
	/// </summary>
	private Texture2D defaultGUIBackgroundTexture;
	private GUIStyle myStyle = new GUIStyle();
	private string ScoreTableHeader;
	private bool toggleOff;
	/// <summary>
	/// Five names in the order of the award columns: Killer, Sniper, LightHouse, Coward, Assassin.
	/// </summary>
	private string[] winners;
	private bool calculatedNewWinners;
	private MultiplayerManagerScript gameManagerScript;
	
	void Start(){
		gameManagerScript = gameObject.GetComponent<MultiplayerManagerScript>();
		myStyle.fontStyle = FontStyle.Bold;
		myStyle.normal.textColor = Color.white;
	}
	
	
	void Update () {
		// GetButton keeps the table on while the button is held and GetButtonUp hides it on
		// release, so it is visible only while the button is down.
		if(Network.peerType!=NetworkPeerType.Disconnected)
		{
			if(Input.GetButton("Show Player Scores"))
			{
				showScoretable = true;
			}
		
			if(Input.GetButtonUp("Show Player Scores"))
			{
				showScoretable = false;
			}
		}

	}
	
	public void DisplayPlayerStats(bool DisplayStats)
	{
		showStatsTable = DisplayStats;
	}
	
	void ManageSortingList()
	{
		SortingList.Clear();

				
		// SortingList receives references to the same PlayerDataClass objects, so edits to those
		// rows show through until the next rebuild.
		PlayerDatabase list = transform.GetComponent<PlayerDatabase>();
		for(int i=0; i<list.PlayerList.Count; i++)
		{		
			SortingList.Add(list.PlayerList[i]);
		}
		// Ascending by kill score; OnGUI walks the list from the end, so the highest kill score is
		// drawn first.
		SortingList.Sort(delegate(PlayerDataClass player1, PlayerDataClass player2)
		{   return player1.playerKillScore.CompareTo(player2.playerKillScore); });
	}
	
	void OnGUI()
	{	
		//GLOBAL PLAYER SCOREKEEPING----------------------------------------------------------------------------------------------
		if(showScoretable)
		{
			if(toggleOff==false)
			{
				defaultGUIBackgroundTexture =  GUI.skin.box.normal.background;
				toggleOff=true;
			}
			ManageSortingList();
			
			
			if(gameManagerScript.RoundIsInProgress)
			{
				if(gameManagerScript.RoundCommencing)
				{
					ScoreTableHeader = "Round is Starting";
				}
				else
				{
					ScoreTableHeader = "Round in Progress " + gameManagerScript.roundTimer.ToString("0.00");
				}
			}
			else
			{
				ScoreTableHeader = "Round has not Started";
			}


			GUI.skin.box.normal.background = whiteBackGroundTexture;
			myStyle.normal.textColor = Color.black;
			// A 520-pixel strip centred horizontally: on a 1280-wide screen it starts at x = 640 -
			// 260 = 380.
			GUILayout.BeginArea(new Rect(Screen.width/2-260,15,520,30));
			GUILayout.BeginHorizontal("box");
			GUILayout.FlexibleSpace();
			GUILayout.Label(ScoreTableHeader,myStyle);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			
			GUILayout.BeginArea(new Rect(Screen.width/2-260,46,520,Screen.height-10));
			GUILayout.BeginHorizontal("box");
			GUILayout.Space(5);
			GUILayout.Label("Player Name",myStyle,GUILayout.Width(170));
			GUILayout.Label("Round Score",myStyle,GUILayout.Width(140));
			GUILayout.Label("Kill Score",myStyle,GUILayout.Width(120));
			GUILayout.Label("Status",myStyle,GUILayout.Width(100));
			GUILayout.EndHorizontal();

			// GUI.skin is shared, so the background and text colour are set again before every
			// block that depends on them.
			GUI.skin.box.normal.background = defaultGUIBackgroundTexture;
			myStyle.normal.textColor = Color.white;
			for(int i=SortingList.Count-1; i>=0; i--)
			{	
				
				// Living players get the white background with black text, dead ones the default
				// background with white text.
				if(SortingList[i].playerIsDead == false)
				{
					GUI.skin.box.normal.background = whiteBackGroundTexture;
					myStyle.normal.textColor = Color.black;
				}
				else
				{
					GUI.skin.box.normal.background = defaultGUIBackgroundTexture;
					myStyle.normal.textColor = Color.white;
				}
				
				GUILayout.BeginHorizontal("box");
				GUILayout.Space(5);
				GUILayout.Label(SortingList[i].playerName,myStyle,GUILayout.Width(205));
				GUILayout.Label((SortingList[i].playerRoundScore).ToString(),myStyle,GUILayout.Width(130));
				GUILayout.Label((SortingList[i].playerKillScore).ToString(),myStyle,GUILayout.Width(99));
				if(SortingList[i].playerIsDead == true) GUILayout.Label("Dead",myStyle,GUILayout.Width(100));
				else GUILayout.Label("Alive",myStyle,GUILayout.Width(100));
				GUILayout.EndHorizontal();
			}
			if(showStatsTable)
			{
				GUILayout.Space(50);
				GUI.skin.box.normal.background = whiteBackGroundTexture;
				myStyle.normal.textColor = Color.black;
				GUILayout.BeginHorizontal("box");
				GUILayout.FlexibleSpace();
				GUILayout.Label("Last Round's Player Statistics",myStyle);
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.Space(5);
				GUILayout.BeginHorizontal("box");
				GUILayout.Space(5);
				GUILayout.Label("Player Name",myStyle,GUILayout.Width(140));
				GUILayout.Label("Kills",myStyle,GUILayout.Width(60));
				GUILayout.Label("Accuracy",myStyle,GUILayout.Width(90));
				GUILayout.Label("Lit Up",myStyle,GUILayout.Width(70));
				GUILayout.Label("Unlit",myStyle,GUILayout.Width(65));
				GUILayout.Label("Cloaked",myStyle,GUILayout.Width(90));
				GUILayout.EndHorizontal();

					
				GUI.skin.box.normal.background = defaultGUIBackgroundTexture;
				myStyle.normal.textColor = Color.white;
				
				for(int i=SortingList.Count-1; i>=0; i--)
				{					
					GUILayout.BeginHorizontal("box");
					GUILayout.Space(5);
					GUILayout.Label(SortingList[i].playerName,myStyle,GUILayout.Width(143));
					GUILayout.Label((SortingList[i].playerKillsThisRound).ToString(),myStyle,GUILayout.Width(70));
					// Format ".0" gives one decimal with no forced leading digit, e.g. 25 gives
					// 25.0 and 0.5 gives .5; "00" below pads to two rounded digits, e.g. 7.6 gives
					// 08.
					GUILayout.Label((SortingList[i].playerAccuracy).ToString(".0")+ "%",myStyle,GUILayout.Width(80));
					// Lit Up shows playerTimeSpentTurnedOn and Unlit shows
					// playerTimeSpentTurnedOff, which PlayerDatabase fills from its
					// percentTimeAlive and percentTimeLit.
					GUILayout.Label((SortingList[i].playerTimeSpentTurnedOn).ToString("00")+ "%",myStyle,GUILayout.Width(70));
					GUILayout.Label((SortingList[i].playerTimeSpentTurnedOff).ToString("00")+ "%",myStyle,GUILayout.Width(75));
					GUILayout.Label((SortingList[i].playerTimeSpentCloaked).ToString("00")+ "%",myStyle,GUILayout.Width(90));
					GUILayout.EndHorizontal();
				}
			}
			GUILayout.EndArea();
			
		}
		//GLOBAL PLAYER SCOREKEEPING----------------------------------------------------------------------------------------------
		//GOES OFF WHEN THE PLAYER SCORETABLE IS NOT SHOWING BUT WE JUST FINISHED A ROUND
		else if(Network.peerType!=NetworkPeerType.Disconnected && showStatsTable)
		{
			GUI.skin.box.normal.background = whiteBackGroundTexture;
			myStyle.normal.textColor = Color.black;
			GUILayout.BeginArea(new Rect(Screen.width/2-260,15,520,30));
			GUILayout.BeginHorizontal("box");
			GUILayout.FlexibleSpace();
			GUILayout.Label("Last Round's Wall of Fame and Shame",myStyle);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			
			GUILayout.BeginArea(new Rect(Screen.width/2-260,46,520,Screen.height-10));
			GUILayout.BeginHorizontal("box");
			GUILayout.Space(38);
			GUILayout.Label("Killer",myStyle,GUILayout.Width(90));
			GUILayout.Label("Sniper",myStyle,GUILayout.Width(90));
			GUILayout.Label("LightHouse",myStyle,GUILayout.Width(110));
			GUILayout.Label("Coward",myStyle,GUILayout.Width(100));
			GUILayout.Label("Assassin",myStyle,GUILayout.Width(100));
			GUILayout.EndHorizontal();

			ManageSortingList();
			GUI.skin.box.normal.background = defaultGUIBackgroundTexture;
			myStyle.normal.textColor = Color.white;
			GUILayout.BeginHorizontal("box");
			GUILayout.Space(30);
			// Until RecalculateWinners runs, or after ResetWinners, this row holds only spacing.
			if(calculatedNewWinners)
			{
				// Each name sits between flexible spaces at width 100, lining up roughly under the
				// five headers above.
				for(int i = 0; i <= winners.Length-1;i++)
				{
					GUILayout.FlexibleSpace();
					GUILayout.Label(winners[i],myStyle,GUILayout.Width(100));
					GUILayout.FlexibleSpace();
				}
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.EndArea();

			
		}
	}
	
	
	/// <summary>
	/// Clears the names in place and drops the flag, so the awards row stays empty until the next
	/// GetWinners; does nothing before winners first exists.
	/// </summary>
	public void ResetWinners()
	{
		if(winners!=null)
		{
			for(int i = 0; i <= winners.Length -1;i++)
			{
				winners[i] = string.Empty;
			}
			calculatedNewWinners = false;
		}
	}
	
	public void RecalculateWinners()
	{
		// Works on SortingList as last rebuilt in OnGUI, not on a fresh copy of PlayerDatabase's
		// list.
		GetWinners();
	}
	
	/// <summary>
	/// Each award is a running maximum over SortingList starting at 0; with &gt;= and a walk from
	/// the end, a tie goes to the entry nearer the front. E.g. playerKillsThisRound values 2, 5, 5
	/// in list order: index 2 sets 5, index 1 ties and takes over, index 0 fails. An empty list
	/// leaves every award null.
	/// </summary>
	void GetWinners()
	{
		winners = new string [5];
		
		float killCount = 0;
		for(int i=SortingList.Count-1; i>=0; i--)
		{	
			if(SortingList[i].playerKillsThisRound >= killCount)
			{
				killCount = SortingList[i].playerKillsThisRound;
				winners[0] = (SortingList[i].playerName);
			}
		}
		
		
		float accuracy = 0;
		for(int i=SortingList.Count-1; i>=0; i--)
		{	
			if(SortingList[i].playerAccuracy >= accuracy)
			{
				accuracy = SortingList[i].playerAccuracy;
				winners[1] = (SortingList[i].playerName);
			}
		}

		float timeLit = 0;
		for(int i=SortingList.Count-1; i>=0; i--)
		{	
			if(SortingList[i].playerTimeSpentTurnedOn >= timeLit)
			{
				timeLit = SortingList[i].playerTimeSpentTurnedOn;
				winners[2] = (SortingList[i].playerName);
			}
		}
		
		float timeOff = 0;
		for(int i=SortingList.Count-1; i>=0; i--)
		{	
			if(SortingList[i].playerTimeSpentTurnedOff >= timeOff)
			{
				timeOff = SortingList[i].playerTimeSpentTurnedOff;
				winners[3] = (SortingList[i].playerName);
			}
		}
		
		float percentTimeCloaked = 0;
		for(int i=SortingList.Count-1; i>=0; i--)
		{	
			if(SortingList[i].playerTimeSpentCloaked >= percentTimeCloaked)
			{
				percentTimeCloaked = SortingList[i].playerTimeSpentCloaked;
				winners[4] = (SortingList[i].playerName);
			}
		}
		
		calculatedNewWinners = true;
	}
}
