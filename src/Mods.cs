/*
 * Serializable pairs mapping a named style to a numeric adjustment, and one colour or texture to
 * another.
 */
using UnityEngine;

[System.Serializable]
public class NamedStyleModification {
    public string style;
    public float adjustment;
}

[System.Serializable]
public class ColorModification {
    public UnityEngine.Color from;
    public UnityEngine.Color to;
}

[System.Serializable]
public class TextureModification {
    public UnityEngine.Texture2D from;
    public UnityEngine.Texture2D to;
}
