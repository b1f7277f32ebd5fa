/*
 * Places four ground arrows at the given points, centres the root between them at y zero, then
 * shifts the root back along the camera's cached forward direction.
 */
using UnityEngine;

public class GroundArrows : MonoBehaviour
{
    #region Inspector Fields

    [SerializeField]
    private Transform arrowRight;
    [SerializeField]
    private Transform arrowLeft;
    [SerializeField]
    private Transform arrowForward;
    [SerializeField]
    private Transform arrowBackward;

    #endregion

    #region Public Fields

    public Transform myTransform { get; private set; }

    #endregion

    #region Public Methods

    public void ShowArrows(Vector3 pointRight, Vector3 pointLeft, Vector3 pointForward, Vector3 pointBackward)
    {
        gameObject.SetActive(true);

        if (myTransform == null)
            myTransform = transform;

        // Centre x comes from the right and left points, and centre z from the forward and
        // backward points.
        myTransform.position = new Vector3((pointRight.x + pointLeft.x) / 2, 0, (pointForward.z + pointBackward.z) / 2);

        arrowLeft.position = pointLeft;
        arrowRight.position = pointRight;
        arrowForward.position = pointForward;
        arrowBackward.position = pointBackward;

        myTransform.position -= CameraManager.Instance.forward * 90;
    }

    #endregion
}
