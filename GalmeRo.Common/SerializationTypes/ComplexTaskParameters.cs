namespace GalmeRo.Common.SerializationTypes
{
    /// <summary>
    /// A named task parameter. Value holds the value of the system type named by DataType.
    /// </summary>
    public class ComplexTaskParameters
    {
        public string Name { get; set; }
        //значение системного типа
        public string Value { get; set; }
        /// <summary>
        /// When the agent caches the data, it puts the data's Id in DelayLoadedDataId.
        /// </summary>
        public string DataType { get; set; }
        //если agent кеширует данные то ставит тут их Id
        public long? DelayLoadedDataId { get; set; }
    }
}
