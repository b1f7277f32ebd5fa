/*
 * Replaces the renderer's material with a new copy of it that uses the serialized shader instead.
 */
using UnityEngine;

public class WavingFlagAnimation : MonoBehaviour {
    [SerializeField]
    private MeshRenderer _renderer;
    [SerializeField]
    private Shader _shader;

    private void Start() {
        var tmp = new Material(_renderer.material);
        tmp.shader = _shader;
        _renderer.material = tmp;
    }
}
