/*
 * Collects, for a set of attribute names, the values those attributes take on each child node of a
 * given XML node that matches a path, in node order.
 */
using System.Collections.Generic;
using System.Xml;

namespace SYSATIX.PrintManager.Architecture
{
	public static class Utilities
	{
		public static IDictionary<string, IList<string>> _GetXmlNodeAttributesValues(
			XmlNode parentNode,
			string nodeName,
			string[] attributeNames)
		{
			// Keys are the attribute names, each with its own list. A name repeated in
			// attributeNames makes Add throw ArgumentException.
			var result = new Dictionary<string, IList<string>>();
			int attributeNamesCount = attributeNames.Length;

			for ( int i = 0; i < attributeNamesCount; ++i )
			{
				result.Add( attributeNames[i], new List<string>() );
			}

			string currentAttributeName;
			XmlNodeList currentNodesList = parentNode.SelectNodes(nodeName);
			int nodeCount = currentNodesList.Count;
			XmlAttributeCollection currentAttributesList;
			XmlAttribute currentAttribute;

			// With no matching nodes, each key still exists and maps to an empty list.
			for( int i = 0; i < nodeCount; ++i )
			{
				currentAttributesList = currentNodesList[i].Attributes;
				attributeNamesCount = attributeNames.Length;

				for(int j = 0; j < attributeNamesCount; ++j )
				{
					currentAttributeName = attributeNames[j];

					currentAttribute = currentAttributesList[currentAttributeName];
					
					if( currentAttribute != null)
					{
						result[currentAttributeName].Add(currentAttribute.Value);
					}
					else
					{
						// A missing attribute adds null so that all lists stay index-aligned: two
						// nodes where only the first has the attribute give a list of the first
						// value followed by null.
						result[currentAttributeName].Add(null);
					}
				}
			}

			return result;
		}
	}
}
