using System.Collections;
using UnityEngine;

public class LightBall : RangeWeapon
{
    #region Public Fields

    public GameObject explosionObj;
    public float speed = 15;

    #endregion

    #region Private Fields

    private Vector3 startPosition;
    private Transform endPosition;
    private int mask;
    private Transform myTransform;

    private System.Action<object> callback;
    private object obj;

    private Vector3 direction;

    #endregion

    #region Public Methods

    public override void StartBang(UnitsStaticData data, Vector3 startPosition, Transform endPosition, System.Action<object> callback, object obj)
    {
        if (!myTransform)
            myTransform = transform;

        this.startPosition = startPosition;
        this.endPosition = endPosition;
        this.callback = callback;
        this.obj = obj;

        gameObject.SetActive(true);
        myTransform.position = startPosition;

        // The flight animation trigger is set after activation, since an inactive object's
        // Animator does not receive triggers.
        gameObject.GetComponent<Animator>().SetTrigger("play_projectile");

        // Сразу пересчитываемое направление
        direction = (endPosition.position - startPosition).normalized;
        // Сразу поворот в сторону направления
        myTransform.rotation = Quaternion.LookRotation(direction);
        myTransform.eulerAngles = new Vector3(90, myTransform.eulerAngles.y - 90, 0);

        StartMivingProjectile();
    }

    public void StartMivingProjectile()
    {
        // The target position is captured now and later passed to the callback, rather than the
        // obj given to StartBang.
        StartCoroutine(EFlying(callback, endPosition.position));
    }

    #endregion

    #region Private Methods

    private IEnumerator EFlying(System.Action<object> callback, Vector3 groundPos)
    {
        // Вычисляем квадрат расстояния, чтобы понять, когда сместиться дальше конечной точки
        float startDistSqr = (endPosition.position - startPosition).sqrMagnitude;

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

        if (callback != null)
        {
            PlayExplosionAnimation();
            // Reports the ground position captured at launch, even if the target has moved since.
            callback(groundPos);
        }

        gameObject.SetActive(false);
    }

    public override bool IsActive()
    {
        return gameObject.activeSelf;
    }

    private void PlayExplosionAnimation()
    {
        // The explosion is kept unparented so that it is not destroyed along with the target.
        explosionObj.transform.parent = null;
        Vector3 targetPos = endPosition ? endPosition.position : myTransform.position;
        explosionObj.transform.position = new Vector3(targetPos.x, targetPos.y, targetPos.z - 0.4f);
        Vector3 explosionOffset = explosionObj.GetComponent<ExplosionAnimation>().explosionOffset;
        explosionObj.transform.position += explosionOffset;

        explosionObj.SetActive(true);
        explosionObj.GetComponent<Animator>().SetTrigger("play");
    }

    #endregion
}
