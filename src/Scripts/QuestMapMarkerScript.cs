using UnityEngine;
using UnityEngine.UI;

using Shade;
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
