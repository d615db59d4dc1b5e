/*
 * Task parameter record with a name, a description, text Type and a DataType, plus an optional raw
 * ParameterValue, an optional DataId and an optional RpaParameterModel.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Tasks
{
    public record TaskParamModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        public DataType DataType { get; set; }

        public int? DataId { get; set; }

        public string? ParameterValue { get; set; }

        public RpaParameterModel? Data { get; set; }
    }
}
