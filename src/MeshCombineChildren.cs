/*
 * Empty component: Start and Update have empty bodies, so attaching it changes nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class MeshCombineChildren : MonoBehaviour
{
	void Start ()
	{

	}

	void Update ()
	{
	
	}



}
