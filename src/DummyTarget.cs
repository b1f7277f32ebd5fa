/*
 * Each frame this snaps the object onto the unit and puts the target body _targetDistance along
 * its local X axis. When _needToRotate is set, it also adds _rotationSpeed degrees per frame
 * around Z, so the target circles the unit.
 */
using UnityEngine;

public class DummyTarget : MonoBehaviour
{
    [SerializeField] private Transform _targetBody;
    [SerializeField] private float _targetDistance = 3f;
    [SerializeField] private float _rotationSpeed = 3f;
    [SerializeField] private bool _needToRotate;
    [SerializeField] private float _currentAngle;

    [SerializeField] private Transform _unitTransform;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update ()
    {
	    _targetBody.localPosition = new Vector3(_targetDistance , 0, 0);
	    transform.position = _unitTransform.position;
        if(_needToRotate)
            _currentAngle += _rotationSpeed;
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, _currentAngle);
    }
}
