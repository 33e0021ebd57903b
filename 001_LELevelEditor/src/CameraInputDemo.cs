/*
 * Starts the spline movement and pauses it at once. Up Arrow resumes it, but only while the tween
 * exists and is not playing. While the movement is stopped, OnGUI draws infoText in a box at the
 * right edge, and ShowInformation replaces that text.
 */
using UnityEngine;
using SWS;
using DG.Tweening;

public class CameraInputDemo : MonoBehaviour
{
	splineMove myMove;
    public string infoText = "Welcome to this customized input example";

    // Use this for initialization
    void Start ()
	{
		myMove = gameObject.GetComponent<splineMove>();
		myMove.StartMove();
        myMove.Pause();
    }
	
	// Update is called once per frame
	void Update ()
	{
	    // Key input is ignored while the object is moving or before a tween exists.
	    if (myMove.tween == null || myMove.tween.IsPlaying())
	    {
	        return;
	    }

	    if (Input.GetKeyDown(KeyCode.UpArrow))
	    {
	        myMove.Resume();
	    }
    }


	void OnGUI()
	{
	    if (myMove.tween != null && myMove.tween.IsPlaying())
	    {
	        return;
	    }

        GUI.Box(new Rect(Screen.width - 150, Screen.height/2, 150, 100), "");
        GUI.Label(new Rect(Screen.width - 150 + 20, Screen.height/2 + 10, 110, 90), infoText);
    }

    public void ShowInformation(string text)
    {
        infoText = text;

    }


}
