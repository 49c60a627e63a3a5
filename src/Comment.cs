/*
 * Holds an array of strings on a GameObject, with no behavior.
 */
using UnityEngine;

public class Comment : MonoBehaviour 
{
	
	public string[] m_comments;

}
