/*
 * Flipbook animator that sets a MeshFilter's mesh every frame to the index animator's current
 * frame, with the meshes optionally sorted by name first.
 */
using System;
using System.Linq;
using UnityEngine;


public class BaseMeshAnimator : MonoBehaviour 
{
	public IndexAnimator IndexAnim;

	[SerializeField] private Mesh[] _meshesOfUnit;
	[SerializeField] private float _speed = 0.25f;
	[SerializeField] private MeshFilter _meshFilter;
	[SerializeField] private MeshRenderer _meshRender;
	[SerializeField] private bool _doSort = true;

    public bool res;
    public MeshRenderer MeshRendererOfAnimator {
        get { return _meshRender; }
        set { _meshRender = value; }
    }

	private void Awake ()
	{
		if(_doSort)
			Sort();

		IndexAnim.InitAnimator(_meshesOfUnit.Length);
		IndexAnim.SetCountOfCyclePerSecond(_speed);
	}
    public void Sort(){
        // This uses default string ordering, so unpadded numbers sort as text: "f10" comes before
        // "f2".
        _meshesOfUnit = _meshesOfUnit.OrderBy(m => m.name).ToArray();
    }
    
	private void Update ()
	{
		IndexAnim.UpdateTime(Time.deltaTime);
		_meshFilter.mesh = _meshesOfUnit[IndexAnim.Index];

        // Setting res, for example in the inspector, restarts the animation once on the next
        // Update.
        if (res) {
            res = false;
            Reset();
        }
	}
	
	public void Reset ()
	{
		IndexAnim.ResetAnimator();
	}

}
