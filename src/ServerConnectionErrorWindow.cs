/*
 * Localizes its three texts in Awake and closes the tutorial popup in Start. Its reconnect button
 * resets the Preloader singleton and reloads the Preloader scene, so the startup sequence runs
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerConnectionErrorWindow : SingletonMonoBehaviour<ServerConnectionErrorWindow>
{
    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private Text _descriptionText;
    [SerializeField]
    private Text _buttonText;

    public void LocalizeTexts()
    {
        _titleText.text = LanguageController.Instance.GetString("ServerConnectionErrorWindow.Title");
        _descriptionText.text = LanguageController.Instance.GetString("ServerConnectionErrorWindow.Description");
        _buttonText.text = LanguageController.Instance.GetString("ServerConnectionErrorWindow.ReconnectButtonText");
    }

    public void Awake()
    {
        LocalizeTexts();
    }

    // Use this for initialization
    public void Start()
    {
        // Copies Y into X, e.g. (-1, 1, 1) becomes (1, 1, 1), which removes any horizontal flip.
        transform.localScale = new Vector3(transform.localScale.y, transform.localScale.y, transform.localScale.z);

        WindowsManager.findInstance.CloseTutorialPopupWindow();
    }

    public void ReconnectButton()
    {
        // Resets the Preloader singleton before loading the Preloader scene again.
        SingletonMonoBehaviour<Preloader>.ResetInstance();

        Application.LoadLevel("Preloader");
    }
}
