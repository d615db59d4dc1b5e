using GalmeRo.Common.Extensions;
using CoreStatus = GalmeRo.Common.Models.Enums.QueueItemStatus;
using ContractStatus = GalmeRo.Workflows.Contracts.Models.Enums.QueueItemStatus;
using CoreMethod = GalmeRo.Common.Enums.HttpRequestMethod;

namespace GalmeRo.Tests;

public class CommonRulesTests
{
    [Fact]
    public void Server_and_contract_enums_map_each_member_to_its_namesake_and_back()
    {
        // Every server member needs a contract member of the same name, and mapping that contract
        // member back must return the original value.
        foreach (var status in Enum.GetValues<CoreStatus>())
        {
            var contract = status.ToContractQueueItemStatus();
            Assert.Equal(status.ToString(), contract.ToString());
            Assert.Equal(status, contract.ToContractQueueItemStatus());
        }
        foreach (var method in Enum.GetValues<CoreMethod>())
            Assert.Equal(method.ToString(), method.ToContractHttpRequestMethod().ToString());
        // A value outside the enum throws instead of falling back to a default.
        Assert.Throws<ArgumentOutOfRangeException>(() => ((CoreStatus)999).ToContractQueueItemStatus());
    }
}
