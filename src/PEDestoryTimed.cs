using UnityEngine;

/// <summary>
/// Start and Update are empty, so attaching this component does nothing.
/// </summary>
public class PEDestoryTimed : MonoBehaviour {
    // Use this for initialization
    void Start () {
        	
    }
	
	// Update is called once per frame
	void Update () {
	}
}
