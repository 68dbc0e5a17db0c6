/*
 * Keeps a kill log as newline-separated text drawn in the top right corner while connected. Other
 * code fills attackerName and destroyedName and sets addNewEntry; OnGUI consumes the flag once,
 * appends the line and restarts the scroll timer. Each time scrollRate seconds pass without a new
 * entry, the oldest line is dropped.
 */
using UnityEngine;

/// <summary>
/// This script handles the upper right combat window in the game, which shows the combat info, like who destroyed whom and
/// gets rid of that kind of entries automatically to keep it tidy.
/// </summary>
public class CombatWindow : MonoBehaviour
{
	public string attackerName;
	public string destroyedName;
	/// <summary>
	/// Read and cleared by OnGUI, which can run several times per frame, so each set adds exactly
	/// one entry.
	/// </summary>
	public bool addNewEntry;
	public bool guiOn = true; //Flag which determines if the combat window will be displayed
	
	private string newestEntry; //internal function variable which stores the newest entry
	private string combatLog = string.Empty; //the complete combat log
	
	private GUIStyle myStyle = new GUIStyle ();

	/// <summary>
	/// Every new entry pushes this forward, so a steady stream of kills keeps the log from
	/// scrolling.
	/// </summary>
	private float nextScrollTime; //(private) counter, which determines when to scroll the combat log. Value's being initialized in the OnGUI method.	
	private float scrollRate = 10.0f; //(default: 10.0f) scrollrate in seconds of one complete scroll.
	//After this amount of time entries will get scrolled up by one. 
	
	//the first round of initializations.
	void Start ()
	{
		myStyle.fontStyle = FontStyle.Bold;
		myStyle.fontSize = 14;
		myStyle.normal.textColor = Color.white;
		myStyle.wordWrap = true;
		myStyle.alignment = TextAnchor.UpperRight;
	}
	
	///displays the window.
	void combatWindow (int windowID)
	{
		GUILayout.Label(combatLog, myStyle);
	}
	
	//The actual display loop.
	void OnGUI ()
	{
		if (Network.peerType != NetworkPeerType.Disconnected && guiOn) {
			//check if there needs to be a new combat entry
			if(addNewEntry){
				//build a new combat entry
				newestEntry = attackerName + " >>> " + destroyedName;
				//add the new combat entry to the complete combat log. Take care if the new entry is the first one in the log. If it is it gets
				//no new line character in front of it.
				if(combatLog != string.Empty){
					combatLog += "\n" + newestEntry;
				}else{
					combatLog = newestEntry;
				}
				//note that this newest entry was already there
				nextScrollTime = Time.time + scrollRate; // initialization of next scrolling time
				addNewEntry = false; //set it to false, so that it not gets added over and over again.
			}
				
			//keeps it in the upper right corner
			GUI.Label (new Rect (Screen.width - 210, 10, 200, 30), combatLog, myStyle);


			//now we need to check if it is time to scroll combat log...
			if (Time.time > nextScrollTime && !addNewEntry) {
					
				//method which gets rid of the first line of the combat log
				string lastCombatLog = combatLog.Substring (combatLog.IndexOf ("\n") + 1);
				// With no newline, IndexOf gives -1 and Substring(0) returns the whole log, so the
				// last line is cleared: "A >>> B\nC >>> D" becomes "C >>> D", then empty.
				if (combatLog != lastCombatLog) {
					combatLog = lastCombatLog;
				} else {
					combatLog = string.Empty;
				}

				//reset the time counter to the new scroll time...
				nextScrollTime = Time.time + scrollRate;
			}
		}
	}
}
