/*
 * Pairs a UI Button with its Text label so SetText can relabel it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MNP_UIButton: MonoBehaviour {
	
	public Button Button;
	public Text 		Title;
	
	// Use this for initialization
	void Start () {
		
	}
	
	public void SetText(string text) {
		Title.text = text;
	}
	
}
