/*
 * Models a typed, keyed parameter with its value, login, password, access group and per-agent
 * entries; ToParameterValue maps Login and Password onto AuthLogin and AuthPassword.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;

public record RpaParameterModel
{
    public long Id { get; set; }
    public string? Key { get; set; }
    public string? Description { get; set; }
    public DataType Type { get; set; }
    public string? Value { get; set; }
    public string? Login { get; set; }
    public string? Password { get; set; }
    public long? AccessGroupId { get; set; }
    /// <summary>
    /// Starts as an empty list, so it is not null unless a caller assigns null.
    /// </summary>
    public List<AgentRpaParameterModel> AgentParameterList { get; set; } = [];

    public ParameterValue ToParameterValue() => new()
    {
        Value = Value,
        AuthLogin = Login,
        AuthPassword = Password
    };
}

public record RpaParameterModelEdit : RpaParameterModel;

public record RpaParameterModelCreate : RpaParameterModel;
