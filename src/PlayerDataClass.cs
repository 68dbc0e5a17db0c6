/*
 * Holds one player's scoreboard row: identity, kill and round scores, life state and last round's
 * statistics. Copy returns a new instance with each field assigned from this one, so later edits
 * to either object do not reach the other.
 */
using UnityEngine;

public class PlayerDataClass
{
	public int networkPlayer;
	public string playerName;
	public int playerKillScore;
	public int playerRoundScore;
	public bool playerIsDead;

	/// <summary>
	/// Kept as a float although it counts kills, matching the float values PlayerDatabase sends in
	/// its stats RPC.
	/// </summary>
	public float playerKillsThisRound;
	public float playerAccuracy;
	public float playerTimeSpentTurnedOff;
	public float playerTimeSpentTurnedOn;
	public float playerTimeSpentCloaked;

	
	public PlayerDataClass Copy()
	{
		return new PlayerDataClass()
		{
			networkPlayer = this.networkPlayer,
			playerName = this.playerName,
			playerKillScore = this.playerKillScore,
			playerRoundScore = this.playerRoundScore,
			playerIsDead = this.playerIsDead,
			
			playerKillsThisRound = this.playerKillsThisRound,
			playerAccuracy = this.playerAccuracy,
			playerTimeSpentTurnedOff = this.playerTimeSpentTurnedOff,
			playerTimeSpentTurnedOn = this.playerTimeSpentTurnedOn,
			playerTimeSpentCloaked = this.playerTimeSpentCloaked,

		};
	}
}
