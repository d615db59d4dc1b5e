/*
 * Manages IdpTemplate rows through the master database factory. It lists templates, finds one by
 * name or Id, and creates, updates and deletes them. It also checks whether any IdpProcess uses a
 * template and counts the template's samples. CreateAsync and UpdateAsync both build the
 * template's language list from SelectedLanguages, and each entry's Order follows its position in
 * that list.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.IDP.Core.Models.Entities;

namespace GalmeRo.BusinessLogic.Services
{
    public class IdpTemplatesEntityService(
        IMasterDatabaseFactory databaseFactory,
        IMapper mapper
    ) : IIdpTemplatesEntityService
    {
        public async Task<List<IdpTemplate>> ListAsync()
        {
            return (await databaseFactory.QueryAsync<IdpTemplate>(async query => await query.ToListAsync())).ToList();
        }

        public async Task<IdpTemplate?> GetByNameAsync(string name)
        {
            // SingleOrDefaultAsync throws if more than one template has the same name.
            return await databaseFactory.QuerySingleOrThrowAsync<IdpTemplate>(async query =>
                await query.SingleOrDefaultAsync(p => p.Name == name)
                , null);
        }

        public async Task<IdpTemplate> CreateAsync(BusinessLogic.Abstractions.Models.IdpTemplateModel model)
        {
            return await databaseFactory.RunInTransactionAsync(async db =>
            {
                // Samples are mapped from the model with AutoMapper and attached to the new
                // template along with its access group.
                var template = new IdpTemplate
                {
                    Name = model.Name,
                    Description = model.Description,
                    Samples = mapper.Map<List<IdpTemplateSample>>(model.Samples),
                    AccessGroupId = model.AccessGroupId,
                    TemplateLanguages = new List<IdpTemplatesLanguage>()
                };
                db.Insert(template);
                // The counter goes up inside the lambda, so the first selected language gets Order
                // 0 and the second 1; SelectedLanguages [5, 2] gives (5, 0) and (2, 1).
                var order = 0;
                model.SelectedLanguages.ForEach(languageId =>
                {
                    template.TemplateLanguages.Add(new IdpTemplatesLanguage
                        { LanguageOptionId = languageId, Template = template, Order = order++ });
                });

                await db.CommitAsync();
                
                return template;
            });
        }

        public async Task<IdpTemplate?> GetByIdAsync(long id)
        {
            return await databaseFactory.QuerySingleAsync<IdpTemplate>(query =>
                query.SingleOrDefaultAsync(p => p.Id == id));
        }

        public async Task<bool> UsingInProcessAsync(long id)
        {
            // True when at least one IdpProcess references this template Id.
            return await databaseFactory.HasAnyAsync<IdpProcess>(p => p.TemplateId == id);
        }

        public async Task<int> CountSamplesAsync(long id)
        {
            // Counts the sample rows for the template Id directly, without loading the template.
            return await databaseFactory.QueryAsync<IdpTemplateSample, int>(async query =>
                await query.CountAsync(p => p.TemplateId == id));
        }

        public async Task<IdpTemplate> UpdateAsync(BusinessLogic.Abstractions.Models.IdpTemplateModel model)
        {
            return await databaseFactory.RunInTransactionAsync(async db =>
            {
                var sourceTemplate = await db.GetByIdAsync<IdpTemplate>(model.Id);
                if (sourceTemplate is null)
                {
                    // A missing template raises EntityNotFoundException before any field is
                    // changed or CommitAsync is reached.
                    throw new EntityNotFoundException();
                }

                // The language list is replaced with a new empty one and rebuilt from
                // SelectedLanguages, numbered from 0 as in CreateAsync; samples are not touched
                // here.
                sourceTemplate.TemplateLanguages = [];
                var order = 0;
                model.SelectedLanguages.ForEach(languageId =>
                {
                    sourceTemplate.TemplateLanguages.Add(new IdpTemplatesLanguage
                        { LanguageOptionId = languageId, Template = sourceTemplate, Order = order++ });
                });

                // Name, Description and AccessGroupId are the only scalar fields copied from the
                // model.
                sourceTemplate.Name = model.Name;
                sourceTemplate.Description = model.Description;
                sourceTemplate.AccessGroupId = model.AccessGroupId;

                await db.CommitAsync();
                
                return sourceTemplate;
            });
        }
        
        public async Task DeleteAsync(long id)
        {
            await databaseFactory.RunInTransactionAsync(async db =>
            {
                var entity = await db.GetByIdAsync<IdpTemplate>(id);
                db.Remove(entity);
                await db.CommitAsync();
            });
        }
    }
}
