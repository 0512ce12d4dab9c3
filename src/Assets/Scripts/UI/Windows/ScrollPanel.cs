/*
 * Receives scroll directions through OnScroll without acting on them.
 */
using UnityEngine;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Models;
using UnityEngine.UI;


public class ScrollPanel : MonoBehaviour {

	BoxCollider2D collider;

	// Use this for initialization
	void Start () {
	
	}
	public void OnScroll(Vector2 dir){

	}
}
