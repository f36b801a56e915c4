/*
 * A component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class UICarTitle : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
	
	}
}
