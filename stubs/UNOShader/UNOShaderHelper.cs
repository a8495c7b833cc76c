// Stand-in for UNOShader's UNOShaderHelper: holds the material animation settings the game sets
// (the fill level's UV offset); nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reference types throughout, so materialsList[i].animate[j].UVOffset.y set through a local
/// sticks. The scene fills the lists.
/// </summary>
public class UNOShaderHelper : MonoBehaviour
{
    public List<MaterialSettings> materialsList = new List<MaterialSettings>();

    public class MaterialSettings
    {
        public List<AnimateSettings> animate = new List<AnimateSettings>();
    }

    public class AnimateSettings
    {
        public Offset UVOffset = new Offset();
    }

    public class Offset
    {
        public float y;
    }
}
