// Stand-in for UnityEngine.LayerMask (Unity 4): a 32-bit layer mask and the project's layer names.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;

        // Unity's built-in layers plus the game's own (layer 10 is the one the aim ray and fired
        // missiles use, GSModuleScore.cs:253 / MissilePlain.cs:107, i.e. the "Rayhit" layer; the player and the
        // vehicles' boarding boxes have their own, which Physics' layer collision matrix pairs).
        static readonly string[] s_Names = new string[32];
        static LayerMask()
        {
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water"; s_Names[5] = "UI";
            s_Names[8] = "ModelUI"; s_Names[9] = "Wall"; s_Names[10] = "Rayhit"; s_Names[11] = "Ground";
            s_Names[12] = "Player"; s_Names[13] = "Vehicle";
        }

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>The layer index of a name, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] != null && s_Names[i] == layerName) return i;
            return -1;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? (s_Names[layer] ?? "") : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null) return 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l != -1) mask |= 1 << l; }
            return mask;
        }

        public override string ToString() => m_Mask.ToString();
    }
}
