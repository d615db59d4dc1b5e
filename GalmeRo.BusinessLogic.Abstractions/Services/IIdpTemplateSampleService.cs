/*
 * Declares Idp template sample operations: fetch by id or as the current sample of a template,
 * create, update and delete, plus per-template semantic element names, descriptions and language
 * options.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Idp.BusinessLogic;
using GalmeRo.Common.Models.Idp.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IIdpTemplateSampleService
    {
        Task<IdpTemplateSample> GetByIdAsync(long id);
        Task<IdpTemplateSample> GetCurrentSampleByTemplateIdAsync(long templateId);
        /// <summary>
        /// The sample id to exclude is optional and defaults to null.
        /// </summary>
        Task<List<string>> GetSemanticElementNamesAsync(long templateId, long? excludeTempleSampleId = null);
        /// <summary>
        /// Returns descriptions as strings keyed by long ids for one template.
        /// </summary>
        Task<Dictionary<long, string>> GetDescriptionsAsync(long templateId);
        Task<LanguageOptions> GetLanguageOptionFromJsonAsync(long templateId);
        Task<IdpTemplateSample> CreateAsync(IdpTemplateSampleModelCreate template);
        /// <summary>
        /// Update returns a long.
        /// </summary>
        Task<long> UpdateAsync(IdpTemplateSampleModelEdit template);
        Task DeleteAsync(long sampleId);
    }
}
