/*
 * Pooled effect that steps through a list of nodes and applies the current node's scale, position
 * and mesh to a target transform each frame. The index animator is rebuilt on every enable, and
 * its end of cycle frees the effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CAnimationNode
{
	 public Vector3 Scale;
	 public Vector3 Position;
	 public Mesh NodeMesh;
}

public class BaseAnimationTimeLine : EffectBase
{
	 public List<CAnimationNode> Nodes;
	 public Transform ControledGameObject;
	 public CMeshData Meshes = new CMeshData ();
	 public IndexAnimator IndexAnim = new IndexAnimator ();
	 public float _speed = 0.25f;

    private void Awake()
    {
        IndexAnim.OnEndCycle += () =>
        {
            Free();
        };
    }

	 private void OnEnable ()
	 {
		  IndexAnim.InitAnimator (Nodes.Count);
		  IndexAnim.SetCountOfCyclePerSecond (_speed);
	 }

	 public override void Reset ()
	 {
		  IndexAnim.ResetAnimator ();
	 }

	 public void UpdateNode (int index)
	 {
		  ControledGameObject.localScale = Nodes[index].Scale;
		  ControledGameObject.localPosition = Nodes[index].Position;
		  Meshes.SetMeshOnFilter (Nodes[index].NodeMesh);
	 }

	 private void Update ()
	 {
		  // UpdateTime wraps or clamps the index before UpdateNode reads it, so the node lookup
		  // stays inside Nodes.
		  IndexAnim.UpdateTime (Time.deltaTime);
		  UpdateNode (IndexAnim.Index);
	 }
}
