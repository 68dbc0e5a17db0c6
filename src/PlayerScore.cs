/*
 * Keeps the local player's kill and round scores in step with the PlayerDatabase on the
 * MultiplayerManager object. On Start, the owning instance loads its scores from the database
 * entry matching this client's network number and writes them back; other instances disable
 * themselves. The public flags and count act as requests that Update turns into score increments,
 * then clears.
 */
using UnityEngine;

public class PlayerScore : MonoBehaviour {

    public string DestroyedEnemyName;    
    public bool iDestroyedAnEnemy;
    public bool iWonTheRound;

    public int enemiesDestroyedInOneHit;
    public int myKillScore;
    public int myRoundScore;

	// Use this for initialization
	void Start () {
        if (networkView.isMine)
        {
            GameObject multiplayerManager = GameObject.Find("MultiplayerManager");
            PlayerDatabase dataScript = multiplayerManager.GetComponent<PlayerDatabase>();
            for (int i = 0; i < dataScript.PlayerList.Count; i++)
            {
                // Network.player is compared via its string parsed as an int; if no entry matches,
                // both scores stay 0 and nothing is written.
                if (dataScript.PlayerList[i].networkPlayer == int.Parse(Network.player.ToString()))
                {
                    //Load up players initial kills
                    myKillScore = dataScript.PlayerList[i].playerKillScore;
                    myRoundScore = dataScript.PlayerList[i].playerRoundScore;

                    UpdateKillScoreInPlayerDatabase(myKillScore);
                    UpdateRoundScoreInPlayerDatabase(myRoundScore);
                }
            }
        }
        else
        {
            this.enabled = false;
        }
    }   
	
	// Update is called once per frame
	void Update () {
        if (iDestroyedAnEnemy == true)
        {
            // Each kill is written separately: with a score of 5 and a count of 3, the database
            // receives 6, 7, then 8.
            for (int i = 0; i < enemiesDestroyedInOneHit; i++)
            {
                myKillScore++;
                UpdateKillScoreInPlayerDatabase(myKillScore);
            }
            // Resetting the count and flag keeps these kills from being counted again next frame.
            enemiesDestroyedInOneHit = 0;
            iDestroyedAnEnemy = false;
        }

        if (iWonTheRound == true)
        {
            myRoundScore++;
            UpdateRoundScoreInPlayerDatabase(myRoundScore);
            iWonTheRound = false;
        }
	}

    void UpdateKillScoreInPlayerDatabase(int killScore)
    {
        GameObject multiplayerManager = GameObject.Find("MultiplayerManager");
        PlayerDatabase dataScript = multiplayerManager.GetComponent<PlayerDatabase>();
        dataScript.scoredKill = true;
        dataScript.playerKillScore = killScore;
    }

    void UpdateRoundScoreInPlayerDatabase(int roundScore)
    {
        GameObject multiplayerManager = GameObject.Find("MultiplayerManager");
        PlayerDatabase dataScript = multiplayerManager.GetComponent<PlayerDatabase>();
        dataScript.scoredRound = true;
        dataScript.playerRoundScore = roundScore;
    }
}
