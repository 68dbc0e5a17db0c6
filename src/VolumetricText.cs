/*
 * Builds 3D text by cloning one template object per character, found in the scene as ascii_00 to
 * ascii_94, and lets the player edit it. Start collects the templates and draws the first word.
 * Each frame, Update decides whether this object is being edited by comparing its parent's name
 * with MenuCameraBehaviour.editedString. While editing, OnGUI keeps a hidden text field focused,
 * rebuilds the whole word on every key event and moves the cursor mesh, which a coroutine blinks.
 * Other scripts can read or replace the text through activeString and OverrideActiveString.
 */
using UnityEngine;
using System.Collections;

public class VolumetricText : MonoBehaviour
{
	public string inputString;
	private string ascii;
	private Transform[] characterMeshes;
	private string stringToEdit;
	private bool editingText;
	private GameObject word;
	private Event e;
	private MeshRenderer cursor;
	private int cursorPosition;
	private Vector3 initialCursorPosition;
	public float spaceBetweenCharacters = 1.5f;
	public int maxStringLength = 25;

	//Returns the active string you are editing in the component. Useful if you want to access the string from another script, such as to apply it to a high score feature in your game project, which is what this component was designed to do.
	public string activeString
	{
		get
		{
			return stringToEdit;
		}
		set
		{
			stringToEdit = value;
		}
	}

	//Initializes the meshes you need in order to draw the letters of the alphabet for this component to function. 
	private void Start ()
	{
		// Holds the 95 printable ASCII characters in code order, so a character's index is its
		// code minus 32: 'A' sits at 33 and uses template ascii_33.
		ascii = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKL" +
				"MNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
		
		//Grabs the meshes from the scene, so you must have all 95 ASCII character meshes in your scene for this to work.
		characterMeshes = new Transform[95];
		for (int i = 0; i < 95; i++)
		{
			GameObject character;
			// Template names are padded to two digits, so index 5 looks up ascii_05; a missing
			// template leaves character null and the next line throws.
			if (i < 10)
			{
				character = GameObject.Find("ascii_0"+ i.ToString());
			}
			else
			{
				character = GameObject.Find("ascii_" + i.ToString());
			}
			characterMeshes[i] = character.transform;
		}

		editingText = false;
		// The inspector's word is the first one, unless another script has set one already.
		if (stringToEdit == null)
		{
			stringToEdit = inputString;
		}
		GenerateText(stringToEdit);
		// The cursor is the first MeshRenderer on this object or its children; generated words are
		// parented to the parent instead, so they are not picked here.
		cursor = gameObject.GetComponentInChildren<MeshRenderer>();
		initialCursorPosition = cursor.transform.position;
		StartCoroutine(ActivateCursorFlash());
	}

	//Checks if this text object is the one your trying to edit via its parent's name. It sets the variable editingText accordingly.
	private void Update ()
	{
		if (MenuCameraBehaviour.editedString == transform.parent.name)
		{
			editingText = true;
		}
		else
		{
			editingText = false;
		}
	}

	//If editingText is true, it will show a textfield and allow you to edit the string in this component. It generates a mesh text version of anything you type in the textfield.
	private void OnGUI ()
	{
		e = Event.current;
		if (editingText)
		{
			GUI.SetNextControlName("TF");
			GUI.FocusControl("TF");
			stringToEdit = GUI.TextField(new Rect(10, -30, 200, 20), stringToEdit, maxStringLength);
			if (e.isKey)
			{
				Destroy(word);
				GenerateText(stringToEdit);
				if (e.keyCode == KeyCode.LeftArrow || e.keyCode == KeyCode.Backspace)
				{
					if (cursorPosition > 0)
					{
						cursorPosition--;
					}
				}
				else if (e.keyCode == KeyCode.RightArrow)
				{
					if (cursorPosition < stringToEdit.Length)
					{
						cursorPosition++;
					}
				}
				else
				{
					// Moves the cursor to the end only right after a character is appended there:
					// cursor 3 with "abcd" becomes 4.
					if (cursorPosition == stringToEdit.Length - 1)
					{
						cursorPosition = stringToEdit.Length;
					}
				}
				cursor.transform.position = initialCursorPosition + cursor.transform.TransformDirection(new Vector3(-cursorPosition * spaceBetweenCharacters, 0, 0));
			}
		}
	}

	//The main function here, it generates the ascii character mesh text you edit.
	public void GenerateText(string textToGenerate)
	{
		if (textToGenerate != string.Empty)
		{
			word = new GameObject(textToGenerate);
			word.transform.position = transform.position;
			word.transform.rotation = transform.rotation;
			int j = 0;
			foreach (char i in textToGenerate) 
			{
				// Each character steps along local negative X by spaceBetweenCharacters, with 0.2
				// forward, so at 1.5 the third character sits 3.0 units from the first.
				GenerateCharacter(i, transform.position + transform.TransformDirection(new Vector3(-(j*spaceBetweenCharacters), 0, 0.2f)), transform.rotation, word.transform);
				j++;
			}
			word.transform.parent = transform.parent;
		}
	}

	//Generates an individual ascii character based on the string you type and its position in the ASCII table.
	public void GenerateCharacter(char charToCheck, Vector3 position, Quaternion rotation, Transform parentWord = null)
	{
		int j = 0;
		foreach (char i in ascii)
		{
			// A character absent from the table gets no mesh, but GenerateText still advances its
			// index, so it leaves a gap.
			if (charToCheck == i)
			{
				Transform newCharacter = Instantiate(characterMeshes[j], position, rotation) as Transform;
				if (j > 0)	//Skips the whitespace ascii character...
				{
					newCharacter.renderer.enabled = true;
				}
				if (parentWord != null)
				{
					newCharacter.parent = parentWord;
				}
				break;
			}
			j++;
		}
	}

	//You can call this function to override the active string in this component from outside of this script.
	public void OverrideActiveString(string inputString)
	{
		stringToEdit = inputString;
		Destroy(word);
		GenerateText(stringToEdit);
	}

	//Small function to allow for the blinking to occur whenever you are editing the object.
	IEnumerator ActivateCursorFlash()
	{
		while(true)
		{
			// Blinks with a one second period; when editing stops, the current cycle finishes with
			// the cursor hidden.
			if(editingText == true)
			{
				cursor.enabled = true;
				yield return new WaitForSeconds(0.5f);
				cursor.enabled = false;
				yield return new WaitForSeconds(0.5f);
			}
			yield return null;
		}
	}
}
