// Stand-in for the Unity engine's AssetBundle: a blank bundle whose assets are blank textures.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
		Object m_MainAsset;
		bool m_Unloaded;

		internal AssetBundle() { }

		public Object mainAsset
		{
			get
			{
				if (m_Unloaded) return null;
				if (Object.IsNull(m_MainAsset)) m_MainAsset = new Texture2D { name = name };
				return m_MainAsset;
			}
		}

		public Object LoadAsset(string name)
		{
			if (m_Unloaded || string.IsNullOrEmpty(name)) return null;
			Object asset;
			if (!m_Loaded.TryGetValue(name, out asset) || Object.IsNull(asset))
				m_Loaded[name] = asset = new Texture2D { name = name };
			return asset;
		}

		// The loaded assets survive Unload(false); Unload(true) destroys them too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Unloaded = true;
			if (!unloadAllLoadedObjects) return;
			if (!Object.IsNull(m_MainAsset)) DestroyImmediate(m_MainAsset);
			foreach (Object asset in m_Loaded.Values)
				if (!Object.IsNull(asset)) DestroyImmediate(asset);
			m_Loaded.Clear();
		}
	}
}
