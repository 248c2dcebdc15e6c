// Stand-in for Futile, the sprite library the game draws with: sprites and containers keep what
// they are given. Nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

public class FShader(string name)
{
    public string name = name;
    public static readonly FShader Basic = new("Basic");
}

public class FSprite(string elementName, bool quadType = true)
{
    public string elementName = elementName;
    public FShader shader = FShader.Basic;
    public Color color = new(1f, 1f, 1f);
    public float x, y, scale = 1f, alpha = 1f;
}

public class TriangleMesh(string elementName, TriangleMesh.Triangle[] triangles, bool customColor, bool atlasedImage) : FSprite(elementName)
{
    public Triangle[] triangles = triangles;

    public record struct Triangle(int a, int b, int c);
}

public class FContainer
{
    public List<FSprite> children = new();

    public void AddChild(FSprite node) => children.Add(node);
}
