/*
 * Plays the intro music on Start and exposes public steps that swap both faces to their scared
 * sprites, hide both ships and move on to GameScene.
 */
using UnityEngine;


public class TutorialDebugIntro : MonoBehaviour {

    [SerializeField]
    private SpriteRenderer faceNinja;
    [SerializeField]
    private SpriteRenderer facePirate;

    [SerializeField]
    private Sprite scaredNinjaSprite;
    [SerializeField]
    private Sprite scaredPirateSprite;

    [SerializeField]
    private GameObject shipNinja;
    [SerializeField]
    private GameObject shipPirate;

    void Start()
    {
        SFXManager.PlaySFX(new string[] { "Sound/Music/mus_quaravel_Battle_bgm" });
    }

    public void Loadnext()
    {
        // Assets that are no longer referenced are released before GameScene is loaded.
        Resources.UnloadUnusedAssets();
        Application.LoadLevel("GameScene");
    }

    public void ChangeFaces()
    {
        faceNinja.sprite = scaredNinjaSprite;
        facePirate.sprite = scaredPirateSprite;
    }

    public void RemoveShips()
    {
        shipNinja.SetActive(false);
        shipPirate.SetActive(false);
    }
}
