/*
 * Holds a profile picture sprite and user name label; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class OddballTankGenerator : MonoBehaviour {

    public Sprite profilePic;
    public Text userNameLabel;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
