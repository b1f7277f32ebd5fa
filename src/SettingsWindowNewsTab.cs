/*
 * Builds the news list once on Awake from StaticData, with one element per distinct id, grouped
 * under titled containers by group id. The whole tab is mirrored horizontally for right-to-left
 * languages.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsWindowNewsTab : MonoBehaviour
{
	[SerializeField]
	private GameObject _prefab;
	[SerializeField]
	private GameObject _group;
	[SerializeField]
	private Transform _container;
	[SerializeField]
	private GameObject _mainTitle;

	private Dictionary<int, Transform> _containersData;
	private Dictionary<int, SettingsWindowNewsElement> _elements;

	private void Awake()
	{
		_containersData = new Dictionary<int, Transform>();
		_elements = new Dictionary<int, SettingsWindowNewsElement>();

		List<NewsStaticData> temp = StaticData.Instance.newsStaticData;

		Debug.Log("SettingsWindowNewsTab data = " + temp + " count = " + temp.Count);
		for(int i = 0; i < temp.Count; i ++) {
			// Later items that repeat an id are skipped, which also keeps _elements.Add from
			// throwing.
			if(!_elements.ContainsKey(temp[i].id)) {
					AddElement(temp[i]);
			}
		}

		gameObject.transform.localScale = new Vector3(LanguageController.IsRTL ? -1f : 1f, 1f);

	}

	private void AddElement(NewsStaticData _element)
	{
		Transform c = null;
		if (_containersData.ContainsKey(_element.groupId))
		{
			c = _containersData[_element.groupId];
		}
		else
		{
			c = Instantiate(_group).transform;
			// Group -1 gets no title and is never cached, so each ungrouped item sits in its own
			// container. For group ids 5, 5, -1, -1, that gives one titled container holding two
			// items and two untitled containers.
			if (_element.groupId != -1) {
				Transform mainTitle = Instantiate(_mainTitle).transform;
				mainTitle.GetComponent<UnityEngine.UI.Text>().text = _element.groupName;
				mainTitle.parent = c;
				mainTitle.localScale = Vector3.one;

				_containersData.Add(_element.groupId, c);
			}
				
			c.parent = _container;
			c.localScale = Vector3.one;
		}



		GameObject prefab = Instantiate(_prefab);
		SettingsWindowNewsElement element = prefab.GetComponent<SettingsWindowNewsElement>();
		element.transform.SetParent(c);
		element.transform.localScale = Vector3.one;
		element.InitElement(_element);
		_elements.Add(_element.id, element);
	}
}
