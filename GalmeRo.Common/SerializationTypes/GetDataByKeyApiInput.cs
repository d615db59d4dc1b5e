/*
 * Input holding a string Key and a nullable AgentId, which stays null when not sent.
 */
namespace GalmeRo.Common.SerializationTypes
{
    public class GetDataByKeyApiInput
    {
        public GetDataByKeyApiInput() { }
        public string Key { get; set; }
        public int? AgentId { get; set; }
    }
}
