/*
 * Runs the HUD for the owning player only; on other peers the component disables itself in Start.
 * On the owner, Start finds the MultiplayerManager components, hands them the crosshair textures
 * and spawns an energy bar that ModifyEnergyBar and DestroyEnergyBar act on. FixedUpdate locks or
 * unlocks the cursor depending on the disconnect window and chat. OnGUI draws the selected
 * crosshair while the cursor is locked and mirrors GUIon to the combat window.
 */
using UnityEngine;

public class CharHudDisplay : MonoBehaviour
{
    public Texture[] crosshairTextures;
    float crosshairDimension;
    float halfCrosshairWidth;

    public GameObject energyBar;
    GameObject instantiatedEnergyBar;

    GameObject multiplayerManager;
    MultiplayerManagerScript multiScript;
    ChatWindow chatScript;
    CombatWindow combatScript;
    EnergyBar energyBarScript;

    public bool GUIon = true;
    
    void Start()
    {

        if (networkView.isMine)
        {
            multiplayerManager = GameObject.Find("MultiplayerManager");
            multiScript = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManagerScript>();
            chatScript = multiplayerManager.GetComponent<ChatWindow>();
            combatScript = multiplayerManager.GetComponent<CombatWindow>();

            crosshairDimension = 64f;
            // The crosshair is 64 pixels square, so it is drawn offset by 32 pixels from the
            // screen centre in each direction.
            halfCrosshairWidth = crosshairDimension * 0.5f;

            multiScript.crosshairs = crosshairTextures;

            instantiatedEnergyBar = Instantiate(energyBar, energyBar.transform.position, energyBar.transform.rotation) as GameObject;
            energyBarScript = instantiatedEnergyBar.GetComponent<EnergyBar>();
        }

        else
            enabled = false;
        
    }

    void FixedUpdate()
    {
        if (multiScript.clientDiscWindowVisible == false && chatScript.unlockCursor == false 
            && Network.peerType != NetworkPeerType.Server)
            Screen.lockCursor = true;

        // && binds tighter than ||, so an open disconnect window unlocks the cursor even on the
        // server, while the chat unlock applies only when not the server.
        if (multiScript.clientDiscWindowVisible == true || chatScript.unlockCursor == true 
            && Network.peerType != NetworkPeerType.Server)
            Screen.lockCursor = false;
    }

    void OnGUI()
    {
        if (GUIon)
        {
            combatScript.guiOn = true;
            if (Screen.lockCursor && GUIon)
                GUI.DrawTexture(new Rect((Screen.width / 2) - halfCrosshairWidth, (Screen.height / 2) - halfCrosshairWidth,
                    crosshairDimension, crosshairDimension), crosshairTextures[multiScript.crosshairIndex]);
        }

        else
        {
            combatScript.guiOn = false;
        }
    }

    public void ModifyEnergyBar(float energy)
    {
        // energyBarScript is set only on the owning peer in Start.
        energyBarScript.actualEnergy = energy;
    }

    public void DestroyEnergyBar()
    {
        Destroy(instantiatedEnergyBar);
    }
}
