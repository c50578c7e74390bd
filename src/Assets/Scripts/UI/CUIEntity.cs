/*
 * An empty MonoBehaviour whose constructor and Unity callbacks do nothing.
 */
using UnityEngine;

public class CUIEntity : MonoBehaviour 
{
	public CUIEntity() 
	{

	}

	void Start()
	{

	}

	void Update()
	{

	}
}
