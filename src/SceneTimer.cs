using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// Empty MonoBehaviour; both of its callbacks do nothing.
/// </summary>
public class SceneTimer : MonoBehaviour
{
	void Start()
	{
	}
	
	void Update()
	{
	}
}
