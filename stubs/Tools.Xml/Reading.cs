// Stand-in for the Tools.Xml library: XML readers, validating against XSD schemas when schema files are given.
using System.IO;
using System.Xml;
using System.Xml.Schema;

using ArchitectureLayer.Architecture;

namespace Tools.Xml
{
	public static class Reading
	{
		public static XmlReader CreateXmlReader(string xmlBuffer, bool ignoreComments, bool ignoreWhitespace, ValidationEventHandler validationEventHandler, string[] schemaFiles)
		{
			return XmlReader.Create(new StringReader(xmlBuffer), AddSchemas(NewSettings(ignoreComments, ignoreWhitespace), validationEventHandler, schemaFiles));
		}

		public static XmlReader CreateXmlReaderFromFile(FilesManager filesManager, string filePath, bool ignoreComments, bool ignoreWhitespace, string[] schemaFiles)
		{
			return filesManager.BuildXmlReader(filePath, AddSchemas(NewSettings(ignoreComments, ignoreWhitespace), null, schemaFiles));
		}

		internal static XmlReaderSettings AddSchemas(XmlReaderSettings settings, ValidationEventHandler validationEventHandler, string[] schemaFiles)
		{
			if (schemaFiles.Length > 0)
			{
				settings.ValidationType = ValidationType.Schema;
				foreach (string schemaFile in schemaFiles)
				{
					settings.Schemas.Add(null, schemaFile);
				}
				if (validationEventHandler != null)
				{
					settings.ValidationEventHandler += validationEventHandler;
				}
			}
			return settings;
		}

		private static XmlReaderSettings NewSettings(bool ignoreComments, bool ignoreWhitespace)
		{
			return new XmlReaderSettings { IgnoreComments = ignoreComments, IgnoreWhitespace = ignoreWhitespace };
		}
	}

	public class ValidationEventHandlerState
	{
		public string UserMessage { get; set; }

		public bool IsValid { get; private set; } = true;

		public void ValidationEventHandler(object sender, ValidationEventArgs e)
		{
			if (e.Severity == XmlSeverityType.Error)
			{
				IsValid = false;
				throw new XmlSchemaValidationException(UserMessage + " " + e.Message, e.Exception);
			}
		}
	}
}
