/*
 * Input holding only an access group name, with an explicit parameterless constructor.
 */
namespace GalmeRo.Common.SerializationTypes
{
    public class GetDataListByGroupApiInput
    {
        public GetDataListByGroupApiInput() { }
        public string AccessGroupName { get; set; }
    }
}
