/*
 * Tracks a player's health and handles death across the network. Other code reports a hit by
 * setting myAttacker, iWasJustAttacked and hitByRailGun. Update applies a railgun hit only on the
 * peer whose network player matches the attacker's entry in PlayerDatabase: it drains myMaxHealth,
 * sends the attacker and health to the other peers, and credits the attacker's PlayerScore on a
 * kill. On the owning peer, CheckIfIDied runs every frame; once myMaxHealth reaches 0 it announces
 * the kill. KillMyself then spawns a dying character and death camera, records stats and destroys
 * the player object on every peer.
 */
using UnityEngine;

public class CharHealthAndDamageController : MonoBehaviour
{
    GameObject parentObject;

    public string myAttacker;
    public bool iWasJustAttacked;
    public bool hitByRailGun;
    bool destroyed;
    int railgunLightDrain = 100;

    public float myHealth;
    public float myMaxHealth;

    public GameObject dyingCharacter;
    public GameObject deathCamera;

    SpawnScript spawnScript;
    PlayerDatabase dataScript;
    MultiplayerManagerScript gameManager;

    CharHudDisplay charHudScript;



    void Start()
    {
        parentObject = transform.parent.gameObject;
        // The path is built from the parent's name, so it finds this player's own "perso" mesh,
        // which is moved to layer 10 for the owner.
        string path = parentObject.name + "/" + "Character/perso";
        if (parentObject.networkView.isMine)
            GameObject.Find(path).layer = 10;

        dataScript = GameObject.Find("MultiplayerManager").GetComponent<PlayerDatabase>();
        gameManager = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManagerScript>();

        charHudScript = transform.parent.GetComponent<CharHudDisplay>();

        // Both start at 100, and the railgun drains 100, so a single railgun hit takes myMaxHealth
        // to 0.
        myHealth = 100;
        myMaxHealth = 100;
    }

    void Update()
    {
        if (iWasJustAttacked)
        {
            for (int i = 0; i < dataScript.PlayerList.Count; i++)
            {
                if (myAttacker == dataScript.PlayerList[i].playerName)
                {
                    // Network.player is parsed from its string form and compared with the stored
                    // networkPlayer, so only the attacker's own peer applies the drain, once
                    // rather than on every peer.
                    if (int.Parse(Network.player.ToString()) == (dataScript.PlayerList[i].networkPlayer))
                    {
                        if (hitByRailGun && !destroyed)
                        {
                            myMaxHealth -= railgunLightDrain;
                            networkView.RPC("UpdateMyCurrentAttackerEverywhere", RPCMode.Others, myAttacker);
                            // Buffered so that peers who join later receive the latest values; the
                            // last two arguments are ignored by the handler.
                            networkView.RPC("UpdateMyCurrentHealthEverywhere", RPCMode.OthersBuffered, myHealth, myMaxHealth, string.Empty, 0f);
                            hitByRailGun = false;
                        }

                        if (myMaxHealth <= 0 && !destroyed)
                        {
                            // destroyed ensures the kill is credited to the attacker only once,
                            // even if further hits arrive.
                            destroyed = true;
                            GameObject enemyObject = GameObject.Find(myAttacker);
                            PlayerScore enemyScore = enemyObject.GetComponent<PlayerScore>();
                            enemyScore.iDestroyedAnEnemy = true;
                            enemyScore.enemiesDestroyedInOneHit += 1;
                        }
                    }
                }
            }
            // Cleared after the scan whether or not a matching attacker was found.
            iWasJustAttacked = false;
        }

        CheckIfIDied();
    }

    void CheckIfIDied()
    {
        if (myMaxHealth <= 0 && networkView.isMine)
        {
            // An empty or null attacker is reported as "No One".
            if (myAttacker == string.Empty || myAttacker == null)
                myAttacker = "No One";

            networkView.RPC("TellEveyoneWhoDestroyedWho", RPCMode.All, myAttacker, parentObject.name);
            KillMyself(true);
        }
    }

    public void KillMyself(bool spawnDeathCamera)
    {
        RenderSettings.fogDensity = 0f;

        networkView.RPC("SpawnDyingCharacter", RPCMode.All, transform.position, transform.rotation);

        charHudScript.DestroyEnergyBar();

        Vector3 deathPosition = transform.position;
        deathPosition.y += 1.0f;

        spawnScript = GameObject.Find("SpawnManager").GetComponent<SpawnScript>();

        if (spawnDeathCamera == true)
        {
            GameObject thisDeathCamera = Instantiate(deathCamera, deathPosition, transform.rotation) as GameObject;
            // The attacker may have left or be "No One"; in that case the death camera is spawned
            // without an initial target.
            GameObject attackerObject = GameObject.Find(myAttacker);
            if (attackerObject != null)
                thisDeathCamera.GetComponent<DeathCameraBehaviour>().InitializeMovement(attackerObject.transform.position);
            spawnScript.playingDeathAnimation = true;
        }

        dataScript.playerDiedOrSpawned = true;
        dataScript.playerIsDead = true;
        dataScript.SaveStat_TimeAlive();

        spawnScript.iAmDestroyed = true;
        Screen.lockCursor = false;

        gameManager.clientDiscWindowVisible = false;
        // Removes this player's buffered RPCs, such as the buffered health update, before the
        // object is destroyed everywhere.
        Network.RemoveRPCs(Network.player);

        networkView.RPC("DestroySelf", RPCMode.All);
    }

    [RPC]
    void SpawnDyingCharacter(Vector3 position, Quaternion rotation)
    {
        // Lifted 0.1 units above the death position.
        position.y += 0.1f;
        Instantiate(dyingCharacter, position, rotation);
    }

    [RPC]
    void UpdateMyCurrentAttackerEverywhere(string attacker)
    {
        myAttacker = attacker;
    }

    [RPC]
    void UpdateMyCurrentHealthEverywhere(float health, float maxHealth, string attacker, float attackerHeatlh)
    {
        myHealth = health;
        myMaxHealth = maxHealth;
    }

    [RPC]
    void DestroySelf()
    {
        Destroy(parentObject);
    }

	[RPC]
	void TellEveyoneWhoDestroyedWho(string attacker, string destroyed)
	{
        CombatWindow combat = GameObject.Find("MultiplayerManager").GetComponent<CombatWindow>();
        combat.attackerName = attacker;
        combat.destroyedName = destroyed;
        combat.addNewEntry = true;
	}
}
