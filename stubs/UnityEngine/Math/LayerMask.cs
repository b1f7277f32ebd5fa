// Stand-in for the Unity engine's LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The engine's built-in layers, and the game's: the callers fix the ground at 9 (raycasts
        // with 1 << 9), warriors at 10 (BuildingAI searches 1 << 10 for warriors, as "Unit" is
        // searched elsewhere), and buildings among 10-12 but not 11 (touch raycasts skip 11).
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "Ground", 9 },
            { "Unit", 10 },
            { "Building", 12 },
        };

        // -1 for a name that is not a layer.
        public static int NameToLayer(string layerName)
        {
            int layer;
            if (layerName != null && s_Layers.TryGetValue(layerName, out layer))
                return layer;
            return -1;
        }
    }
}
