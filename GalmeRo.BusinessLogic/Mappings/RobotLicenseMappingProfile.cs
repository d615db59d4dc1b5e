/*
 * Registers a single AutoMapper map from RobotLicenseModel to the RobotLicense entity, matching
 * members by name.
 */
using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Models.RobotLicenses;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Mappings;

public sealed class RobotLicenseMappingProfile : Profile
{
    public RobotLicenseMappingProfile()
    {
        CreateMap<RobotLicenseModel, RobotLicense>();
    }
}
