using Emgu.CV;
using Emgu.CV.Structure;

namespace GalmeRo.Common.Models.Idp.Entities;

/// <summary>
/// The result of aligning a tested image to a template sample.
/// </summary>
public class IdpAlignmentResult
{
    public long SampleId { get; set; }

    public double Score { get; set; }

    public Image<Bgr, byte> ResultImage { get; set; }
}
