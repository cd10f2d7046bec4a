/*
 * A MonoBehaviour whose Start and Update are empty, adding no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class QuestMapMarkerScript : MonoBehaviour 
{
	void Start()
	{
	
	}
	
	void Update()
	{
	}
}
