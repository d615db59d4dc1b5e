/*
 * Error page data. ShowRequestId is true only when RequestId is neither null nor empty.
 */
namespace GalmeRo.Common.ViewModels
{
    public class ErrorViewModel
    {
        public string RequestId { get; set; }

        public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
    }
}
