// Stand-in for UnityEngine.LayerMask: a bit mask of layers, and the project's layer table
// (the engine's built-in layers, and fixed numbers from 8 for the layer names the scripts use).
namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;

        // Index = layer number; empty = unnamed layer.
        static readonly string[] layerNames = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Players", "Ground", "Obstacles", "Pickups", "Roof", "RoofTrigger", "VisVolume", "UI_World",
            "HighScoreSnapshot", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", ""
        };

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // The layer's number, or -1 for a name no layer has.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < layerNames.Length; i++)
            {
                if (layerNames[i] == layerName) return i;
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= layerNames.Length) return "";
            return layerNames[layer];
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null) return mask;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
