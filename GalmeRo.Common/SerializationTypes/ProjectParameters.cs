/*
 * Maps an XML Params root in a fixed data-contract namespace to an array of records, each with a
 * name, default-value expression, description and type string.
 */
using System.Xml.Serialization;

namespace GalmeRo.Common.SerializationTypes
{
	[XmlRoot("Params", Namespace= "http://schemas.datacontract.org/2004/07/BR.Logic")]
	public class ProjectParameters
	{
		/// <summary>
		/// XmlElement on the array makes each repeated Parameter element one array item, with no
		/// wrapping element around them.
		/// </summary>
		[XmlElement("Parameter")]
		public ProjectParameter[] Parameters { get; set; }
	}

	public class ProjectParameter
	{
		public string Name { get; set; }
		public string DefaultValueExpression { get; set; }
		public string Description { get; set; }
		public string TypeString { get; set; }
	}
}
