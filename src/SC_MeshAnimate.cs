using UnityEngine;


public class SC_MeshAnimate : MonoBehaviour {

	public MeshFilter _MFilter;
	public bool _b_isActive = true;

	private Vector3[] _aV3MFO; // mesh filter original
	private Vector3[] _aV3MFT; // mesh filter transformed

	private Vector3[] _aV3_Offset;
	public Vector3 _V3_powerEffect = Vector3.one;
	public Vector3 _V3_speedEffect = Vector3.one;

	private float _x,_y,_z;


	// Use this for initialization
	void Start () {

		// check wether mesh filter is assigned
		if(_MFilter!=null){			
			_aV3MFO = new Vector3[_MFilter.mesh.vertices.Length];
			_aV3MFO = _MFilter.mesh.vertices;
			_aV3MFT = new Vector3[_aV3MFO.Length];
			
			
			SetRandomOffset();

		}else{
			enabled = false;
		}
	}
	
	// set a random offset for every vertex
	void SetRandomOffset(){

		_aV3_Offset = new Vector3[_aV3MFO.Length];
		
		for(int k=0;k<_aV3_Offset.Length;k++){
			_aV3_Offset[k].x = -1+Random.value*2f;
			_aV3_Offset[k].y = -1+Random.value*2f;
			_aV3_Offset[k].z = -1+Random.value*2f;
		}

	}
	
	// assign new random values
	void AddOffset(){
		for(int k=0;k<_aV3_Offset.Length;k++){
			_aV3_Offset[k].x += Time.deltaTime * Random.value * _V3_speedEffect.x;
			_aV3_Offset[k].y += Time.deltaTime * Random.value * _V3_speedEffect.y;
			_aV3_Offset[k].z += Time.deltaTime * Random.value * _V3_speedEffect.z;
		}
		
	}


	void Update () {
		if(_b_isActive){
		
		    
			AnimateMesh();
		    
		}
	}


	void AnimateMesh(){
		for(int k=0;k<_aV3MFO.Length;k++){
			 // reset the variables
			_x = _aV3MFO[k].x;
			_y = _aV3MFO[k].y;
			_z = _aV3MFO[k].z;
			
		
			// affect the variables
			_y += Mathf.Cos(_aV3_Offset[k].y) * _V3_powerEffect.y;
			_x += Mathf.Cos(_aV3_Offset[k].x) * _V3_powerEffect.x;
			_z += Mathf.Cos(_aV3_Offset[k].z) * _V3_powerEffect.z;

			// give it back to tranform value
			_aV3MFT[k] = new Vector3(_x,_y,_z);
		}
			
		// assign new vertices and recompute bounds
		_MFilter.mesh.vertices = _aV3MFT;
		
		_MFilter.mesh.RecalculateBounds();

		AddOffset();
		
	}
	
}
