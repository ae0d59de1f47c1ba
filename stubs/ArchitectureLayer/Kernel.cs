// Stand-in for the SYSATIX ArchitectureLayer kernel, its files manager and its elements provider:
// the data root is the program's folder, so ".\data\..." paths resolve there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;

using Tools.Xml;

namespace ArchitectureLayer.Architecture
{
	public interface IKernel
	{
		string DomainId { get; }

		FilesManager FilesManager { get; }

		ElementsProvider ElementsProvider { get; }

		string GetFullAbsoluteDataPath(IArchitectureElement owner, string relativePath);
	}

	public class Kernel : IKernel
	{
		public Kernel(string myDomainId)
		{
			DomainId = myDomainId;
		}

		public string DomainId { get; }

		public FilesManager FilesManager { get; } = new FilesManager();

		public ElementsProvider ElementsProvider { get; } = new ElementsProvider();

		public string GetFullAbsoluteDataPath(IArchitectureElement owner, string relativePath)
		{
			return Path.GetFullPath(relativePath.Replace('\\', Path.DirectorySeparatorChar), AppContext.BaseDirectory);
		}
	}

	public class FilesManager
	{
		public string BuildStringReader(string filePath)
		{
			return File.ReadAllText(filePath);
		}

		public XmlReaderSettings BuildXmlReaderSettings(string schemaFilePath, ValidationEventHandler validationEventHandler)
		{
			return BuildXmlReaderSettings(new XmlReaderSettings(), validationEventHandler, new string[] { schemaFilePath });
		}

		public XmlReaderSettings BuildXmlReaderSettings(XmlReaderSettings settings, ValidationEventHandler validationEventHandler, string[] schemaFilePaths)
		{
			return Reading.AddSchemas(settings, validationEventHandler, schemaFilePaths);
		}

		public XmlReader BuildXmlReader(string filePath, XmlReaderSettings settings)
		{
			return XmlReader.Create(filePath, settings);
		}
	}

	public class ElementsProvider
	{
		private readonly Dictionary<string, object> elements = new Dictionary<string, object>();

		public void Register(string myId, object myElement)
		{
			elements[myId] = myElement;
		}

		public T GetElement<T>(string myId)
		{
			return (T)elements[myId];
		}
	}
}
