// Stand-in for the Unity engine: layer names. Unity's built-in layers keep their numbers; each
// other name the project asks for gets the next free user layer (8 to 31), as the project's layer
// settings would list it.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };
        private static int s_NextUserLayer = 8;

        public int value;

        public static int NameToLayer(string layerName)
        {
            lock (s_Layers)
            {
                int layer;
                if (s_Layers.TryGetValue(layerName, out layer)) return layer;
                if (s_NextUserLayer > 31) return -1;
                layer = s_NextUserLayer++;
                s_Layers[layerName] = layer;
                return layer;
            }
        }
    }
}
