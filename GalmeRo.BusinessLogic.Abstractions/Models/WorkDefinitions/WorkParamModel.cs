/*
 * Describes one parameter of a work definition: its name, type and data type, a literal value, and
 * an optional link to an RpaParameter.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;
using GalmeRo.Common.Models.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkDefinitions;

public record WorkParamModel
{
    public long Id { get; set; }

    public string Name { get; set; }
    public string Description { get; set; }

    public string Type { get; set; }

    /// <summary>
    /// Fully qualified because System.ComponentModel.DataAnnotations, also imported here, declares
    /// its own DataType enum.
    /// </summary>
    public GalmeRo.Common.Models.Enums.DataType DataType { get; set; }

    public long? RpaParameterId { get; set; }

    public string ParameterValue { get; set; }

    public RpaParameterModel RpaParameter { get; set; }
}
