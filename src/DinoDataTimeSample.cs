/*
 * Shows the game's PST time on screen. OnGUI recomputes the time on every GUI pass before drawing
 * the label, so the button only adds an extra refresh.
 */
using UnityEngine;
using System;
using CielaSpike;
using DinosaurLib;

public class DinoDataTimeSample : MonoBehaviour
{
	string pstTime = string.Empty;
	string sDeltaTime = string.Empty;
	// Use this for initialization
	void Start ()
	{

	}
	
	void Update ()
	{
	
	}
		
    void OnGUI()
    {
		int buffY = 50;
		int posY = 50;
		int buttonH = 40;
		
		if (GUI.Button(new Rect(10, posY, 200, buttonH), "GetDinosaurUtcTime"))
		{
			GetDinosaurUtcTimeSmp();
		}
		posY += buffY;

		if (GUI.Button(new Rect(10, posY, 200, buttonH), "GetdeltaGameEndRestartTime"))
		{
			GetdeltaGameEndRestartTime();
		}
		posY += buffY;
		
		GUI.Label(new Rect(10,posY, 300, 40), "deltaTime time:" + this.sDeltaTime);
		posY += buffY;
		
		// Calling this on each pass keeps the label current without pressing the button.
		this.GetDinosaurUtcTimeSmp();
		GUI.Label(new Rect(10,posY, 300, 40), "pst time:" + this.pstTime);
    }
	
	private void GetDinosaurUtcTimeSmp()
	{
		// The false argument is passed through unchanged to DinoDateTime.GetDinosaurPstTime.
		DateTime pstTime = DinoDateTime.GetDinosaurPstTime(false);
		this.pstTime = pstTime.ToString();
	}

	private void GetdeltaGameEndRestartTime()
	{
		


		
	}

}
