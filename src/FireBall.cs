using System.Collections;
using UnityEngine;

public class FireBall : RangeWeapon
{
    #region Public Fields

    public GameObject explosionObj;
    public float speed = 15;

    #endregion

    #region Private Fields

    private Vector3 startPosition;
    private Transform endPosition;
    private Transform myTransform;

    private UnitsStaticData data;

    private Vector3 direction;

    #endregion

    #region Private Methods

    private void Awake()
    {
    }

    public override void StartBang(UnitsStaticData data, Vector3 startPosition, Transform endPosition, System.Action<object> callback, object obj)
    {
        if (!myTransform)
            myTransform = transform;

        // Запоминаем информацию, необходимую для полёта в конечную точку
        this.data = data;
        this.startPosition = startPosition;
        this.endPosition = endPosition;

        gameObject.SetActive(true);
        myTransform.position = startPosition;

        // Сразу пересчитываемое направление
        direction = (endPosition.position - startPosition).normalized;
        // Сразу поворот в сторону направления
        myTransform.rotation = Quaternion.LookRotation(direction);
        // The projectile model is oriented so that it must be tipped 90° about x and turned -90°
        // about y to face the flight direction.
        myTransform.eulerAngles = new Vector3(90, myTransform.eulerAngles.y - 90, 0);

        // Запускаем полёт в цель
        StartCoroutine(EFlyToBuilding(callback, obj));
    }

    private IEnumerator EFlyToBuilding(System.Action<object> callback, object obj)
    {
        // Вычисляем квадрат расстояния, чтобы понять, когда сместиться дальше конечной точки
        float startDistSqr = (endPosition.position - startPosition).sqrMagnitude;

        // A one-unit head start along the direction is given before the loop.
        myTransform.position += direction;

        // Движемся до тех пор, пока не переместимся дальше чем на конечную точку
        while ((myTransform.position - startPosition).sqrMagnitude < startDistSqr)
        {
            myTransform.position += direction * Time.deltaTime * speed;

            yield return null;
        }

        // Чтобы погрешность некорректного направления не уводила снаряд в сторону, сразу устанавливаем его в конечную точку
        if (endPosition)
            myTransform.position = endPosition.position;

        // Without a callback nothing explodes; the ball just deactivates.
        if (callback != null)
        {
            PlayExplosionAnimation();
            callback.Invoke(obj);
        }

        gameObject.SetActive(false);
    }

    public override bool IsActive()
    {
        return gameObject.activeSelf;
    }

    private void PlayExplosionAnimation()
    {
        if (!endPosition)
            return;

        explosionObj.SetActive(true);
        // Moved 0.4 toward the camera on z so the explosion draws in front of the target.
        explosionObj.transform.position = new Vector3(endPosition.position.x, endPosition.position.y, endPosition.position.z - 0.4f);
        
        explosionObj.GetComponent<Animator>().SetTrigger("play");
    }

    #endregion
}
