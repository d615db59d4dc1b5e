using System.Collections.Generic;

namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// A recognized text (a word or a template field) with its place on the page.
/// </summary>
public class IdpTextElement
{
    public IdpTextElement(int x, int y, int width, int height, string text, float confidence, List<IdpAiResult> idpAiResult)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
        Text = text;
        Confidence = confidence;
        IdpAiResult = idpAiResult;
    }

    public string Name { get; init; }

    public int X { get; set; }

    public int Y { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public string Text { get; set; }

    public float Confidence { get; set; }

    public List<IdpAiResult> IdpAiResult { get; set; }
}
