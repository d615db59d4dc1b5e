/*
 * Project version outcome; success is set by the constructor and is init-only, while the rest
 * stays settable.
 */
using GalmeRo.Common.Infrastructure;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects
{
    public sealed class ProjectVersionUpdateResult(bool isSuccess)
    {
        public long Id { get; set; }
        public string Version { get; set; }
        public long ProjectId { get; set; }
        public string ProjectName { get; set; }
        public bool IsSucces { get; init; } = isSuccess;
    }
}
