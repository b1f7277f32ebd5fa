/*
 * Project asset that holds font entries and emoji resources for dynamic text, reached through a
 * singleton loaded lazily from Resources. GetEntry resolves a font index to an entry and falls
 * back to a cached built-in Arial entry when the index is past the end of the list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quaravel.Localisation
{
    //Don't remove this ScriptableObject class, Even though its unused it is vital for the creation of the DynamicFontSettings object.
    public class DynamicFontSettings : ScriptableObject
    {
        private static DynamicFontSettings _instance = null;

        public static DynamicFontSettings Instance
        {
            get
            {
                // Loaded from Resources on first access; if the asset is missing, _instance stays
                // null and the load is attempted again on every later access.
                if (_instance != null)
                {
                    return _instance;
                }
                else
                {
                    _instance = Resources.Load("Quaravel/DefaultDynamicFontSettings", typeof(DynamicFontSettings)) as DynamicFontSettings;
                    return _instance;
                }
            }
        }

        //Assets containing emoji images and meta data.
        public Texture2D AndroidEmojiTexture;
        public Texture2D IOSEmojiTexture;
        public TextAsset EmojiTextData;

        [SerializeField]
        private Shader _emojiShader = null;

        public Shader EmojiShader
        {
            get
            {
                // Loads "emoji_shader" from Resources only when no shader is assigned, and caches
                // the result in the serialized field.
                if (_emojiShader == null)
                {
                    _emojiShader = Resources.Load("emoji_shader", typeof(Shader)) as Shader;
                }
                return _emojiShader;
            }
            set { _emojiShader = value; }
        }

        [System.Serializable]
        public class Entry
        {
            public string Name;
            public Font Font;
            public FilterMode FilterMode;
        }

        private static Entry _builtInArialFont;

        public List<Entry> Entries = new List<Entry>();

        public Entry GetEntry(int pEntryIndex)
        {
            // An empty list, or an index at or past the end, returns one shared built-in Arial
            // entry, created once and kept in a static field. Only an index above the count logs
            // an error.
            if (Entries.Count == 0 || pEntryIndex >= Entries.Count)
            {
                //Hard coded font, this will always be present - probably not a good idea but it saves seeing blank text!
                if (pEntryIndex > Entries.Count)
                {
                    Debug.LogError("Could not find font with index:" + pEntryIndex + ". Using Built in arial instead");
                }
                if (_builtInArialFont == null)
                {
                    _builtInArialFont = new Entry();
                    _builtInArialFont.Font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
                    _builtInArialFont.Name = "Arial - Built In";
                }
                return _builtInArialFont;
            }
            return Entries[pEntryIndex];
        }
    }
}
