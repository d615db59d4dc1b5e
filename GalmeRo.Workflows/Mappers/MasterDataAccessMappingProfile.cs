/*
 * Defines AutoMapper maps from master-data entities to their models. Members with matching names
 * copy by convention. Numeric type, mode and error-type fields are cast to the models' nested
 * enums, and schedule calendar dates are never filled.
 */
using System;
using AutoMapper;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Workflows.Contracts.Models.DataAccess;

namespace GalmeRo.Workflows.Mappers
{
    internal class MasterDataAccessMappingProfile : Profile
    {
        public MasterDataAccessMappingProfile()
        {
            CreateMap<RpaParameter, RpaParameterModel>()
            .ForMember(m => m.Type, m => m.MapFrom(p => (RpaParameterModel.DataTypes)p.Type));

            CreateMap<WorkDefinition, WorkDefinitionModel>();

            // CalendarDates is ignored, so it keeps whatever value the model starts with after
            // mapping.
            CreateMap<ScheduleDefinition, ScheduleDefinitionModel>()
                .ForMember(m => m.CalendarDates, m => { m.Ignore(); })
                .ForMember(m => m.ScheduleMode, m => m.MapFrom(p => (ScheduleDefinitionModel.ScheduleModes)p.ScheduleMode));

            CreateMap<Scheduler, SchedulerModel>();

            CreateMap<WorkQueue, WorkQueueModel>()
                .ForMember(m => m.Type, m => m.MapFrom(p => (WorkQueueModel.WorkQueueTypes)p.Type));
            CreateMap<DataQueue, DataQueueModel>()
                .ForMember(m => m.FailedQueueItemErrorType, m => m.MapFrom(p => (DataQueueModel.QueueItemErrorTypes?)p.FailedQueueItemErrorType));
            CreateMap<MailAccountSettings, MailAccountModel>();
        }
    }
}
