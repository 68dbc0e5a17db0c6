using UnityEngine;

public class DigitManager : MonoBehaviour {
	
	// string to know the corresponding number
	string digits;

	// floatValue used for incrementing/ decrementing
	float _floatValue;
	public float floatValue{
		get{return _floatValue;}
		set{_floatValue = value;}
	}

	// minimum and maximum
	public float minValue;
	public float maxValue = 10.0f;

	public Transform[] digitMeshes;

	GameObject number;

	public GameObject[] previewLevels;
	bool isPreviewLevelManager;

	void Start () {

		if(previewLevels.Length > 0)
		{
			isPreviewLevelManager = true;
			maxValue = Mathf.Min(maxValue, previewLevels.Length - 1);
			previewLevels[(int)_floatValue].SetActive(true);
		}
		else
		{
			// first thing generate the default text
			_floatValue = 0;
			isPreviewLevelManager = false;
		
			// generate text
			digits = "0123456789.";
			GenerateText(_floatValue.ToString());
		}
	
	}
	

	// called from parent to know if we increment or not
	public void IncreaseValue(bool isIncreasing){
		// if we're really trying to increase it
		if(isIncreasing && _floatValue < maxValue)
		{
			_floatValue++;
		}
		else if(!isIncreasing && _floatValue > minValue)
		{
			_floatValue--;
		}

		if(isPreviewLevelManager)
		{
			previewLevels[(int)_floatValue].SetActive(true);
			
			// Unload the previous if there is one
			if(_floatValue > 0){
				previewLevels[(int)_floatValue-1].SetActive(false);
			}
			// Unload the next if there is one
			if(_floatValue < previewLevels.Length-1){
				previewLevels[(int)_floatValue+1].SetActive(false);
			}
		}
		else
		{
			// if it's not the preview manager, then regenerate the 3D text
			Destroy(number);
			GenerateText(_floatValue.ToString());
			Debug.Log(_floatValue);
		}
		
	}
	
	// generate the text
public void GenerateText(string textToGenerate){
		// there needs to be a text
		if(textToGenerate != string.Empty){

			number = new GameObject(textToGenerate);
			number.transform.position = transform.position;
			number.transform.rotation = transform.rotation;


			int addToZ = 0;
	
			foreach(char character in textToGenerate){
				
				// generate the character
				GenerateCharacter(character,
				                  transform.position + transform.TransformDirection(new Vector3(-(addToZ*1.5f),0,0.2f)),
				                  transform.rotation,
				                  number.transform);     

				addToZ++;
			}

			number.transform.parent = transform.parent;
		
	}
}
	
	// generate individual character with all necessary details
	public void GenerateCharacter(char charToCheck, Vector3 position, Quaternion rotation, Transform parentnumber = null){
		
		int digitCheck = 0;

		foreach(char testChar in digits){
			
			if(charToCheck == testChar){
				
				Transform characterGenerated = Instantiate(digitMeshes[digitCheck],position,rotation) as Transform;

				if(digitCheck > 0){
					characterGenerated.renderer.enabled = true;
				}

				if(parentnumber != null){
					characterGenerated.parent = parentnumber;
				}
				
				break;
			}
			
			digitCheck ++;
			
		}
	}

	
}
