/*
 * Keeps the chat lines of every peer and draws them in the lower left corner while connected.
 * SendChatMessage puts a line on every peer through the MultiplayerManager's NetworkView. Return
 * opens a text field that takes the typed text and frees the cursor; Return again sends the line
 * under the player's own name, if it holds any text, and closes the field.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This script handles the chat window in the game, which shows the server announcements and the messages of the players.
/// </summary>
public class ChatWindow : MonoBehaviour
{
	public bool unlockCursor; //Flag which tells the HUD to free the cursor while the player is typing
	private int maxLines = 8; //the number of lines kept on screen
	
	private List<string> chatLines = new List<string>(); //the lines received, oldest first
	private bool typing; //true while the text field is open
	private string lineToSend = string.Empty; //the text typed so far
	
	private GUIStyle myStyle = new GUIStyle ();
	private MultiplayerManagerScript gameManagerScript;
	
	void Start ()
	{
		myStyle.fontStyle = FontStyle.Bold;
		myStyle.normal.textColor = Color.white;
		gameManagerScript = gameObject.GetComponent<MultiplayerManagerScript>();
	}
	
	void Update ()
	{
		if (Network.peerType != NetworkPeerType.Disconnected && Input.GetKeyDown(KeyCode.Return)) {
			//Return sends what was typed, or opens the text field
			if (typing) {
				if (lineToSend.Trim() != string.Empty) {
					SendChatMessage(lineToSend, gameManagerScript.playerName);
				}
				lineToSend = string.Empty;
				typing = false;
			} else {
				typing = true;
			}
			unlockCursor = typing;
		}
	}
	
	public bool PlayerIsTyping ()
	{
		return typing;
	}
	
	//Puts the line on every peer
	public void SendChatMessage (string message, string sender)
	{
		networkView.RPC("AddChatLine", RPCMode.All, sender + ": " + message);
	}
	
	[RPC]
	void AddChatLine (string line)
	{
		chatLines.Add(line);
		if (chatLines.Count > maxLines) {
			chatLines.RemoveAt(0);
		}
	}
	
	void OnGUI ()
	{
		if (Network.peerType != NetworkPeerType.Disconnected) {
			//keeps it in the lower left corner, above the text field
			for (int i = 0; i < chatLines.Count; i++) {
				GUI.Label (new Rect (10, Screen.height - 60 - 20 * (chatLines.Count - i), 400, 20), chatLines[i], myStyle);
			}
			
			if (typing) {
				GUI.SetNextControlName("ChatField");
				GUI.FocusControl("ChatField");
				lineToSend = GUI.TextField (new Rect (10, Screen.height - 50, 400, 20), lineToSend, 100);
			}
		}
	}
}
