/*
 * Moves a TextMesh upward and fades its alpha on each physics step, and removes the script when
 * its object is disabled.
 */
using UnityEngine;



/// <summary>
/// FadingText - script for aminate text
/// </summary>
public class FadingText : MonoBehaviour {
    private const float DURATION = 2f;
    private const float Y_OFFSET = 150;

    private Vector3 _startPos;
    private double _startTime;
    private TextMesh _mesh;

    void Start()
    {
        _startTime = SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
        _startPos = gameObject.transform.position;
        _mesh = gameObject.GetComponent<TextMesh>();
    }

    void FixedUpdate()
    {
        double _dt = (SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - _startTime);
        // Rises 75 units per second times the object's Y scale (half of Y_OFFSET per second).
        gameObject.transform.position += new Vector3(0, Time.fixedDeltaTime / 2 * Y_OFFSET * gameObject.transform.localScale.y, 0);
        if (_mesh != null)
            _mesh.color = new Color(_mesh.color.r, _mesh.color.g, _mesh.color.b, _mesh.color.a - Time.fixedDeltaTime / 2);
    }

    void OnDisable()
    {
        // Only this script is destroyed; the object and TextMesh remain.
        Destroy(this);
    }
}
