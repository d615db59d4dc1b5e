/*
 * Same shape as the id-based input, but it finds the entry by string Key, and Type stays null when
 * it is not sent.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.SerializationTypes
{
    public class SetDataValueByKeyExtApiInput
    {
        public SetDataValueByKeyExtApiInput() { }
        public string  Key { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public DataType? Type { get; set; }
    }
}
