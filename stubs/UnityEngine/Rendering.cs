// Stand-in for the Unity engine (UnityEngine), which can't be had here: renderers, materials,
// text, cameras and text assets hold their settings; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Material
{
    readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
    readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

    public Vector2 mainTextureScale;

    public Material()
    {
    }

    public Material(Material source)
    {
        _colors = new Dictionary<string, Color>(source._colors);
        _floats = new Dictionary<string, float>(source._floats);
        mainTextureScale = source.mainTextureScale;
    }

    public Color GetColor(string name) => _colors.GetValueOrDefault(name);

    public void SetColor(string name, Color value) => _colors[name] = value;

    public void SetFloat(string name, float value) => _floats[name] = value;
}

/// <summary>
/// material and materials are this renderer's own copies, made on first use.
/// </summary>
public class Renderer : Component
{
    [SerializeField]
    Material[] _materials = { new Material() };
    bool _ownMaterials;

    public Material material
    {
        get { return materials[0]; }
        set
        {
            _materials = new[] { value };
            _ownMaterials = true;
        }
    }

    public Material[] materials
    {
        get
        {
            if (!_ownMaterials)
            {
                _materials = _materials.Select(m => new Material(m)).ToArray();
                _ownMaterials = true;
            }
            return _materials;
        }
    }
}

public class LineRenderer : Renderer
{
    Vector3[] _positions = new Vector3[0];

    [field: SerializeField]
    public float widthMultiplier { get; set; } = 1;

    public int positionCount { get; set; }

    public void SetPositions(Vector3[] positions) => _positions = (Vector3[])positions.Clone();
}

public class TextMesh : Component
{
    public Color color;
}

public class Camera : Behaviour
{
    /// <summary>
    /// The first active camera tagged MainCamera.
    /// </summary>
    public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
}

public class TextAsset : Object
{
    public TextAsset(string text) => this.text = text;

    public string text { get; }
}
