/*
 * Reads and writes IdpTemplateSample rows through the master database factory. Reads run through
 * QueryAsync or QuerySingleAsync, and writes run inside RunInTransactionAsync, each ending with
 * CommitAsync. Several readers deserialize a sample's TemplateString JSON into
 * IdpTemplateStructure to get semantic element names or the language option. CreateAsync maps the
 * incoming model to a new entity with AutoMapper, while UpdateAsync copies selected fields onto
 * the loaded row.
 */
using System.Text.Json;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Idp.BusinessLogic;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.BusinessLogic.Services
{
    public class IdpTemplateSampleService(
        IMasterDatabaseFactory databaseFactory,
        IMapper mapper
    ) : IIdpTemplateSampleService
    {
        public async Task<IdpTemplateSample?> GetByIdAsync(long id)
        {
            return await databaseFactory.QuerySingleAsync<IdpTemplateSample>(query =>
                    query.SingleOrDefaultAsync(p => p.Id == id,
                        CancellationToken.None)
            );
        }

        public async Task<IdpTemplateSample?> GetCurrentSampleByTemplateIdAsync(long templateId)
        {
            // Ordering by Id makes the current sample the one with the lowest Id for the template.
            return await databaseFactory.QuerySingleAsync<IdpTemplateSample>(query =>
                query
                    .OrderBy(p => p.Id)
                    .FirstOrDefaultAsync(p => p.TemplateId == templateId)
            );
        }

        public async Task<List<string>> GetSemanticElementNamesAsync(
            long templateId,
            long? excludeTempleSampleId = null)
        {
            // A null excludeTempleSampleId keeps every sample of the template; otherwise that one
            // sample is skipped. Samples with a null or empty TemplateString are dropped before
            // any JSON is parsed.
            var schemaJsons = await databaseFactory.QueryAsync<IdpTemplateSample, string>(async query =>
                await query
                    .Where(p => p.TemplateId == templateId && (excludeTempleSampleId == null || p.Id != excludeTempleSampleId))
                    .Where(p => !string.IsNullOrEmpty(p.TemplateString))
                    .Select(p => p.TemplateString)
                    .ToListAsync()
            );

            // Names are de-duplicated across samples, so samples listing [A,B] and [B,C] return
            // [A,B,C].
            return [.. schemaJsons.SelectMany(s =>
            {
                // JsonSerializer throws on malformed JSON, so a single bad TemplateString fails
                // the whole call, while a JSON null contributes no names.
                var temp = JsonSerializer.Deserialize<IdpTemplateStructure>(s);
                if (temp is not null)
                {
                    return temp.SemanticElements.Select(p => p.Name);
                }
                return [];
            }).Distinct()];
        }

        public async Task<Dictionary<long, string>> GetDescriptionsAsync(long templateId)
        {
            // Keyed by sample Id; a null Description becomes an empty string, so no value in the
            // dictionary is null.
            return await databaseFactory.QueryAsync<IdpTemplateSample, Dictionary<long, string>>(async query =>
                await query
                    .Where(p => p.TemplateId == templateId)
                    .ToDictionaryAsync(p => p.Id, p => p.Description ?? string.Empty)
            );
        }

        public async Task<LanguageOptions> GetLanguageOptionFromJsonAsync(long templateId)
        {
            return await databaseFactory.QueryAsync<IdpTemplateSample, LanguageOptions>(async query =>
            {
                var sample = await query.FirstOrDefaultAsync(p => p.TemplateId == templateId);
                // With no sample, an empty TemplateString, or JSON that deserializes to null, the
                // result falls back to Latin.
                if (sample == null || string.IsNullOrEmpty(sample.TemplateString))
                {
                    return LanguageOptions.Latin;
                }

                var temp = JsonSerializer.Deserialize<IdpTemplateStructure>(sample.TemplateString);
                return temp?.LanguageOptions ?? LanguageOptions.Latin;
            });
        }

        public async Task<IdpTemplateSample> CreateAsync(IdpTemplateSampleModelCreate template)
        {
            return await databaseFactory.RunInTransactionAsync(async db =>
            {
                var newTemplate = mapper.Map<IdpTemplateSample>(template);

                db.Insert(newTemplate);

                await db.CommitAsync();
                return newTemplate;
            });
        }

        public async Task<long> UpdateAsync(IdpTemplateSampleModelEdit template)
        {
            return await databaseFactory.RunInTransactionAsync(async db =>
            {
                // A missing sample raises KeyNotFoundException inside the transaction callback,
                // before CommitAsync is reached.
                var sourceSample = await db.GetByIdAsync<IdpTemplateSample>(template.Id)
                                   ?? throw new KeyNotFoundException("Template wasn't found in templates");

                // Only Description, TemplateString and ImageProcessingString are overwritten;
                // TemplateId and every other field keep their stored values.
                sourceSample.Description = template.Description;
                sourceSample.TemplateString = template.TemplateString;
                sourceSample.ImageProcessingString = template.ImageProcessingString;

                db.Update(sourceSample);

                await db.CommitAsync();

                return sourceSample.Id;
            });
        }
        public async Task DeleteAsync(long sampleId)
        {
            await databaseFactory.RunInTransactionAsync(async db =>
            {
                // Removes by way of a new instance that carries only the Id, instead of loading
                // the row first.
                db.Remove(new IdpTemplateSample { Id = sampleId });
                await db.CommitAsync();
            });
        }
    }
}
