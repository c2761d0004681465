using UnityEngine;

/// <summary>
/// Has no behaviour. The lifecycle methods are empty.
/// </summary>
public class PlayerShip : MonoBehaviour
{	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
