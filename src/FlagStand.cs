/*
 * Sets up a clan flag stand's sprites and positions it in the isometric scene. Start picks
 * faction-specific sprite sets from UserData.isNinjaFaction and indexes them with the clan emblem
 * values. SetPosition places the stand, turns it to a fixed facing, and moves it back against the
 * camera's forward vector so that its draw order follows its grid position.
 */
using UnityEngine;

public class FlagStand : MonoBehaviour
{
    const int MAX_SORTING_ORDER = 90;

    [SerializeField]
    Sprite[] baseImages, shaftImagesNinja, shaftImagesPirate, backImagesNinja, backImagesPirate, paternsNinja, paternsPirate, colorsNinja, colorsPirate;

    public SpriteRenderer   stand, background, color, pattern;
    public GameObject       visualParts;

    // Use this for initialization
    void Start()
    {
        // emblem_shape picks from patterns, emblem_back from colors and emblem_image from back
        // images.
        Sprite[] patternSprites   =   UserData.isNinjaFaction ? paternsNinja : paternsPirate;
        Sprite[] colorSprites =   UserData.isNinjaFaction ? colorsNinja : colorsPirate;
        Sprite[] backgroundSprites    =   UserData.isNinjaFaction ? backImagesNinja : backImagesPirate;

        stand.sprite        =   UserData.isNinjaFaction ? baseImages[0] : baseImages[1];
        // Clamping keeps each emblem index inside its sprite array: with five pattern sprites, an
        // emblem_shape of 7 becomes index 4 and a negative value becomes 0.
        pattern.sprite      =   patternSprites[  Mathf.Clamp( SingletonMonoBehaviour<UserData>.Instance.myClanInfo.symbol.emblem_shape , 0 , patternSprites.Length - 1) ];
        color.sprite        =   colorSprites[Mathf.Clamp( SingletonMonoBehaviour<UserData>.Instance.myClanInfo.symbol.emblem_back  , 0 , colorSprites.Length - 1) ];
        background.sprite   =   backgroundSprites[   Mathf.Clamp( SingletonMonoBehaviour<UserData>.Instance.myClanInfo.symbol.emblem_image , 0 , backgroundSprites.Length - 1) ];
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetPosition(Vector3 pos)
    {
        transform.position = pos;
        // The fixed forward vector gives every stand the same facing, whatever position is passed
        // in.
        transform.forward = new Vector3(0.5f, -0.7f, 0.5f);

        // Stands with a smaller x + z get a larger offset. For example, x = 10 and z = 20 give 90
        // - 30 = 60.
        int sortOrder = MAX_SORTING_ORDER - (int)(transform.position.x + transform.position.z);

        // The stand is moved 60 units (in that example) against CameraManager.Instance.forward, so
        // nearer grid cells sit further along the camera axis.
        transform.position = transform.position - CameraManager.Instance.forward * sortOrder;
    }
}
