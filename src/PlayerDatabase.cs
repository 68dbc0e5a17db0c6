/*
 * Keeps a replicated list of PlayerDataClass rows on every peer and feeds this peer's own changes
 * into it. Callers such as SpawnScript set the public flags and values, and Update turns each
 * raised flag into one buffered RPC that edits the matching row everywhere; the SaveStat methods
 * accumulate round counters locally until SubmitStats turns them into percentages and broadcasts
 * them. Rows are matched by the integer parsed from NetworkPlayer.ToString(). Receiving round
 * stats switches on the stats view and recomputes winners in the ScoreTable on the same object.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerDatabase : MonoBehaviour
{
	public NetworkPlayer networkPlayer;
	public List<PlayerDataClass> PlayerList = new List<PlayerDataClass>();
	public bool nameSet;
	public string playerName;
	public bool scoredKill;
	public bool scoredRound;
	public int playerKillScore;
	public int playerRoundScore;
	public bool playerDiedOrSpawned;
	public bool playerIsDead;
		
	public float playerKillsThisRound;
	public float shotsFired;
	public float cloakUses;
	public float timeSpentTurnedOff;
	public float timeAlive;
	public float accuracy;

	private MultiplayerManagerScript gameManagerScript;
	private ScoreTable scoreTableScript;
		
	void Start()
	{
		gameManagerScript = gameObject.GetComponent<MultiplayerManagerScript>();
		scoreTableScript = gameObject.GetComponent<ScoreTable>();
	}
		
	/// <summary>
	/// Each flag is cleared right after its RPC, so a change is sent once; AllBuffered also runs
	/// the RPC locally and replays it to peers that connect later.
	/// </summary>
	void Update()
	{
		if(nameSet)
		{
			networkView.RPC("EditPlayerListWithName",RPCMode.AllBuffered,Network.player,playerName);
			nameSet = false;
		}
		if(scoredKill)
		{
			networkView.RPC("EditPlayerListWithKillScore",RPCMode.AllBuffered,Network.player,playerKillScore);
			scoredKill = false;
		}
		if(scoredRound)
		{
			networkView.RPC("EditPlayerListWithRoundScore",RPCMode.AllBuffered,Network.player,playerRoundScore);
			scoredRound = false;
		}

		if(playerDiedOrSpawned)
		{
			networkView.RPC("EditPlayerListWithLifeOrDeathState",RPCMode.AllBuffered,Network.player,playerIsDead);
			playerDiedOrSpawned = false;
		}
							
	}
	public void SaveStat_TimeAlive()
	{
		// Subtracts a fixed 10 seconds from the manager's timer, e.g. a roundTimer of 70 gives 60.
		timeAlive = gameManagerScript.roundTimer-10f;
	}
	
	public void SaveStat_UsedCloak()
	{
		cloakUses ++;
	}
	
	public void SaveStat_ShotFired()
	{
		shotsFired ++;
	}
	
	public void SaveStat_KilledPlayer()
	{
		playerKillsThisRound ++;
	}
	
	public void SaveStat_timeSpentTurnedOff(float timeUnlit)
	{
		timeSpentTurnedOff += timeUnlit;
	}
	
	
	
	public void ResetStats()
	{
		playerKillsThisRound = 0;
		shotsFired = 0;
		cloakUses = 0;
		timeSpentTurnedOff = 0;
		timeAlive = 0;
		scoreTableScript.DisplayPlayerStats(false);
		scoreTableScript.ResetWinners();
	}
	
	public void SubmitStats()
	{
		// Example: 3 kills from 12 shots gives 25; with no shots fired accuracy is set to 0
		// instead of dividing.
		if(shotsFired > 0) accuracy = (playerKillsThisRound / shotsFired) * 100;
		else accuracy = 0;
		// With no recorded unlit time the whole timeAlive is used, so percentTimeLit becomes 100
		// and percentTimeAlive 0; with 15 of 60 seconds they are 25 and 75.
		if(timeSpentTurnedOff == 0) timeSpentTurnedOff = timeAlive;
		float percentTimeLit = (timeSpentTurnedOff / timeAlive) * 100;
		float percentTimeAlive = 100 - percentTimeLit;
		float percentTimeCloaked = ((cloakUses * GameVariables.cloakDuration) / timeAlive) * 100;
						
		// Sent with RPCMode.All and not buffered, so only peers connected at this moment receive
		// this round's stats.
		networkView.RPC("EditPlayerListWithStatsFromThisRound",RPCMode.All,Network.player,playerKillsThisRound,accuracy,percentTimeLit,percentTimeAlive,percentTimeCloaked);

	}
	
	void OnPlayerConnected(NetworkPlayer netPlayer)
	{
		// Buffered so that peers joining later replay every add and remove and rebuild the same
		// list.
		networkView.RPC("AddPlayerToList",RPCMode.AllBuffered,netPlayer);	
	}
	
	void OnPlayerDisconnected(NetworkPlayer netPlayer)
	{
		networkView.RPC("RemovePlayerFromList",RPCMode.AllBuffered,netPlayer);	
	}
	
	[RPC] private void AddPlayerToList(NetworkPlayer nPlayer)
	{
		// New rows start dead and nameless until EditPlayerListWithName and the life-state RPC for
		// that player arrive.
		PlayerDataClass newPlayer = new PlayerDataClass();
		newPlayer.networkPlayer = int.Parse(nPlayer.ToString());
		newPlayer.playerIsDead = true;
		PlayerList.Add(newPlayer);

	}
	
	[RPC] private void RemovePlayerFromList(NetworkPlayer nPlayer)
	{
		for (int i=0; i<PlayerList.Count; i++)
		{
			if(PlayerList[i].networkPlayer == int.Parse(nPlayer.ToString())) PlayerList.RemoveAt(i);
		}
	}
	
	[RPC] private void EditPlayerListWithName(NetworkPlayer nPlayer, string pName)
	{
		for (int i=0; i<PlayerList.Count; i++)
		{
			if(PlayerList[i].networkPlayer == int.Parse(nPlayer.ToString())) PlayerList[i].playerName = pName;
		}
	}
	
	[RPC] private void EditPlayerListWithKillScore(NetworkPlayer nPlayer, int pKillScore)
	{
		for (int i=0; i<PlayerList.Count; i++)
		{
			if(PlayerList[i].networkPlayer == int.Parse(nPlayer.ToString())) PlayerList[i].playerKillScore = pKillScore;
		}
	}
	
	[RPC] private void EditPlayerListWithRoundScore(NetworkPlayer nPlayer, int pRoundScore)
	{
		for (int i=0; i<PlayerList.Count; i++)
		{
			if(PlayerList[i].networkPlayer == int.Parse(nPlayer.ToString())) PlayerList[i].playerRoundScore = pRoundScore;
		}
	}
	
	[RPC] private void EditPlayerListWithLifeOrDeathState(NetworkPlayer nPlayer, bool pIsDead)
	{
		for (int i=0; i<PlayerList.Count; i++)
		{
			if(PlayerList[i].networkPlayer == int.Parse(nPlayer.ToString())) PlayerList[i].playerIsDead = pIsDead;
		}
	}

	[RPC] private void EditPlayerListWithStatsFromThisRound(NetworkPlayer nPlayer, float pKillsThisRound, float pAccuracy, float pTimeOff, float pTimeOn, float pTimeCloaked)
	{
		for (int i=0; i<PlayerList.Count; i++)
		{
			if(PlayerList[i].networkPlayer == int.Parse(nPlayer.ToString()))
			{
				PlayerList[i].playerKillsThisRound = pKillsThisRound;
				PlayerList[i].playerAccuracy = pAccuracy;
				PlayerList[i].playerTimeSpentTurnedOff = pTimeOff;
				PlayerList[i].playerTimeSpentTurnedOn = pTimeOn;
				PlayerList[i].playerTimeSpentCloaked = pTimeCloaked;
			}
		}
		// Runs once per reporting player, so the winners are recomputed each time another player's
		// stats arrive.
		scoreTableScript.DisplayPlayerStats(true);
		scoreTableScript.RecalculateWinners();
	}
}
