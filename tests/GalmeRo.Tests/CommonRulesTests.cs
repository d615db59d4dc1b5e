/*
 * Checks two shared rules: the server and contract enums convert to each other member by member,
 * and a filter set item keeps its key fields through a JSON write and read with its own converter.
 */
using System.Text.Json;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.JsonConverters;
using GalmeRo.Common.Models.Entities;
using CoreStatus = GalmeRo.Common.Models.Enums.QueueItemStatus;
using ContractStatus = GalmeRo.Workflows.Contracts.Models.Enums.QueueItemStatus;
using CoreMethod = GalmeRo.Common.Enums.HttpRequestMethod;

namespace GalmeRo.Tests;

public class CommonRulesTests
{
    [Fact]
    public void Server_and_contract_enums_map_each_member_to_its_namesake_and_back()
    {
        // Each server status must have a contract member of the same name, and converting that
        // member back must give the starting value.
        foreach (var status in Enum.GetValues<CoreStatus>())
        {
            var contract = status.ToContractQueueItemStatus();
            Assert.Equal(status.ToString(), contract.ToString());
            Assert.Equal(status, contract.ToContractQueueItemStatus());
        }
        // HTTP methods are only checked one way, by name.
        foreach (var method in Enum.GetValues<CoreMethod>())
            Assert.Equal(method.ToString(), method.ToContractHttpRequestMethod().ToString());
        // A number that names no member has no namesake, so the conversion throws rather than
        // passing the value on.
        Assert.Throws<ArgumentOutOfRangeException>(() => ((CoreStatus)999).ToContractQueueItemStatus());
    }

    [Fact]
    public void A_filter_set_item_reads_back_what_its_converter_writes()
    {
        // Only this converter is registered, so both the write and the read go through it.
        var options = new JsonSerializerOptions { Converters = { new FilterSetItemConverter() } };
        var item = new FilterSetItem { Id = 7, FilterSetId = 3, FullName = "Agent.Name", DisplayName = "Agent", TypeName = "String", EnumNames = "", ConditionOperator = "Contains", Value = "j" };
        var read = JsonSerializer.Deserialize<FilterSetItem>(JsonSerializer.Serialize(item, options), options)!;
        // Only these five fields are compared; the 7L and 3L literals make the expected tuple
        // match the long id fields.
        Assert.Equal((7L, 3L, "Agent.Name", "Contains", "j"), (read.Id, read.FilterSetId, read.FullName, read.ConditionOperator, read.Value));
    }
}
