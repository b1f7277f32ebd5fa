/*
 * Shows one news entry: a title, text, an optional link button that opens its URL, and an optional
 * image downloaded after setup.
 */
using UnityEngine;
using System.Collections;

public class SettingsWindowNewsElement : MonoBehaviour
{
	private int id;
	private int groupId;
	[SerializeField]
	private UnityEngine.UI.Text title;
	[SerializeField]
	private UnityEngine.UI.Text text;

	private string linkUrl;
	private string imageUrl;
	[SerializeField]
	private UnityEngine.UI.Text linkText;
	[SerializeField]
	private GameObject linkBtn;
	[SerializeField]
	private UnityEngine.UI.Image image;

	public Renderer render;

	public NewsStaticData data;

	public void InitElement(NewsStaticData element) {
		data = element;
		title.text = element.name;
		text.text = element.text;
		// Without a link node, the button keeps its prefab state and linkUrl stays null.
		if (element.link != null) {
			linkUrl = element.link["url"].Value;
			linkText.text = element.link["name"].Value;
			linkBtn.SetActive(true);
		}
		imageUrl = element.imgUrl;
		if (!string.IsNullOrEmpty(imageUrl)) {
			image.gameObject.SetActive(true);
			// With an image, the title and text are moved to x 200 with width -370 to make room
			// for it.
			title.rectTransform.SetX(200f);
			title.rectTransform.SetWidth(-370f);
			text.rectTransform.SetX(200f);
			text.rectTransform.SetWidth (-370f);
			StartCoroutine(DownloadImage());
		}
	}
	
	public IEnumerator DownloadImage() {
		WWW www = new WWW( imageUrl );
		yield return www;

		if( www.error == null ) {
			// The whole downloaded texture becomes the sprite, pivoted at its center. On error,
			// the image keeps its previous sprite.
			image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
		} else {
			Debug.Log( "WWW error : " + www.error );
		}
	}
	
	public void GoToUrl() {
		Application.OpenURL(linkUrl);
		
	}
}
