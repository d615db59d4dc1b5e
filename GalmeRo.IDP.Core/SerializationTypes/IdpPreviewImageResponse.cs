namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// The processed image of a preview, Base64-encoded.
/// </summary>
public class IdpPreviewImageResponse
{
    public IdpPreviewImageResponse(string imageBase64Data)
    {
        ImageBase64Data = imageBase64Data;
    }

    public string ImageBase64Data { get; set; }
}
