/*
 * A fixed position wrapped as an IWarObject: it reports a constant point, has no visual parts, is
 * always alive, never at full health, and ignores any damage.
 */
using UnityEngine;

public class WarDestination : IWarObject
{
    private Vector3 _position;

    public WarDestination(Vector3 position)
    {
        _position = position;
    }

    #region IWarObject Members

    public Vector3 warPosition
    {
        get
        {
            return _position;
        }
    }

    public IVisualComponent VisualParts
    {
        get
        {
            return null;
        }
    }

    public bool isAlive
    {
        get
        {
            return true;
        }
    }

    public bool isFullHealth
    {
        get
        {
            return false;
        }
    }

    #region IDamagable Members

    /// <summary>
    /// The empty body discards any damage aimed here, so isAlive stays true.
    /// </summary>
    public void GotHit(DamageData damageData)
    {

    }

    #endregion

    #endregion
}
