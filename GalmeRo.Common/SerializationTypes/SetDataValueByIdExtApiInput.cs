/*
 * Input for setting the data entry with the integer DataId: a new Value, a Description and an
 * optional DataType.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.SerializationTypes
{
    public class SetDataValueByIdExtApiInput
    {
        public SetDataValueByIdExtApiInput() { }
        public int DataId { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public DataType? Type { get; set; }
    }
}
