using System.Xml;

namespace GalmeRo.Common.Helpers;

public static class XmlReadHelper
{
	/// <summary>
	/// Проверяет наличие тэга среди оставшихся узлов читателя.
	/// </summary>
	public static bool ContainsElement(XmlReader reader, string elementName)
	{
		// This consumes the reader. On true it stops on the matching element. On false it has read
		// to the end.
		while (reader.Read())
		{
			if (reader.NodeType == XmlNodeType.Element &&
				reader.Name == elementName)
			{
				return true;
			}
		}
		return false;
	}
}
