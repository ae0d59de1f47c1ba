using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;

using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;

using FunctionConfiguration = ArchitectureLayer.Architecture.FunctionalModuleConfiguration;

using SYSATIX.PrintManager.Services;
using System.Globalization;

using GUIManager.Architecture;

#region External Component Generic Code//{{{

using System.Xml;
using System.Collections;

/**
 * This class is dedicated to general domain behavior about PrintManager
 */

using DD.FM.Architecture;

using Tools;

using System.Xml.Serialization ;


#endregion//}}}


namespace SYSATIX.PrintManager.Architecture
{
	/// <summary>
	/// Brick that creates the Manager in Loading and exposes it as the "PrintManager" port. It also
	/// provides the printable-data services and registers its view files with the GUI manager
	/// during Initializing.
	/// </summary>
	public class PrintManagerBrick : Brick
	{
		#region External Component Generic Code//{{{

		// XML context validation definitions

		private const string _ContextXmlValidationBaseSchemaName =
			@".\data\Schemas\CommonFmk\ArchitectureLayer\modules.context.xsd";

		private const string _ContextXmlValidationSchemaName =
			@".\data\Schemas\CommonFmk\CommonDomain\PrintManager\SYSATIX.PrintManager.context.xsd";

		#endregion//}}}


		private Manager printManager;

		private const string _PrintManagerPortName = "PrintManager";

		[ProvidedPort( _PrintManagerPortName )]
		public IPrintManagerPort printManagerPort;

		private const string _GuiManagerPortId = "GUIManagerPort";

		[ConsumedPort( _GuiManagerPortId )]
		public IGUIManagerPort guiManagerPort;

		[ProvidedService]
		private HasPrintableDataService hasPrintableDataService;

		[ProvidedService]
		private GetDataToPrintService getDataToPrintService;

        [ProvidedService]
        private SelectPrintableData selectPrintableData ;

		[ProvidedService]
		private const string _ContextXmlFileUserInterfacesFilesNodeName = "UserInterfacesFiles";

		private const string _ContextXmlFileUserInterfacesGUIModuleNode = "GUIModuleFiles";

		private const string _ContextXmlFileUserInterfacesFileViewsAttributeName = "xmlOfViews";

		protected const string _FunctionNameOnLoadContext = "OnLoadContext";

		protected const string _ErrorMsgNotAValidBrickContext = "{0}-{1} : the context for this brick is not valid.";

		private const string _ModelFileModuleIdTag = "{ModuleId}";
		
		/// <summary>
		/// Filled by OnLoadContext and read by Initializing, which looks up the "xmlOfViews" key.
		/// Dictionary.Add throws on a key that is already present, so loading a context twice with
		/// the same keys fails.
		/// </summary>
		private readonly Dictionary<string, string> userInterfacesFiles = new Dictionary<string, string>();

        private DD.FM.Architecture.FunctionsManagerBrick functionManager ;


		/// <summary>
		/// The Manager must exist before the services, because both services are built on its
		/// context manager. Every registration made through the port is therefore visible to them.
		/// </summary>
		protected override void Loading( XmlDocument architectureElementConfiguration )
		{
			// domain-specific Architecture element loading
			printManager = new Manager( this, Kernel );
			printManagerPort = printManager;

			hasPrintableDataService = new HasPrintableDataService( printManager.MyPrintableDataSetContextManager, this );
			getDataToPrintService = new GetDataToPrintService( printManager.MyPrintableDataSetContextManager, this );

            // Created here but only usable after Initializing has given it a functions provider.
            selectPrintableData = new SelectPrintableData(this);
		}

		/// <summary>
		/// GUI views are loaded only when OnLoadContext collected at least one view file. The
		/// indexer below throws KeyNotFoundException if none of them was stored under "xmlOfViews".
		/// </summary>
		protected override void Initializing()
		{
			// base Architecture element initializing
			if ( userInterfacesFiles.Count > 0 )
			{
				string userInterfacesFilesForGuiManager = null;

				// Without a kernel, LoadGraphicalViews receives a null views string.
				if (Kernel != null)
				{
					userInterfacesFilesForGuiManager = Kernel.FilesManager.BuildStringReader(userInterfacesFiles[_ContextXmlFileUserInterfacesFileViewsAttributeName]);
				}

				// we can just use the base "id" of an architecture element instance object, instead of using the full path given by the "Path" property
				var ownerUiId = new OwnerUI(this, id);

				guiManagerPort.LoadGraphicalViews(ownerUiId, userInterfacesFilesForGuiManager);

				// Exposes the shared context manager to the "PrintManagerScreen" view under the
				// property name "PrintableDataSetContextManager".
				guiManagerPort.SetFunctionalProperty(ownerUiId, "PrintManagerScreen", "PrintableDataSetContextManager",
					printManager.MyPrintableDataSetContextManager);
			}

            // Looked up once and cached, so a later Initializing reuses the same element. The id
            // is the kernel domain id followed by a fixed suffix.
            if( functionManager == null )
            {
                functionManager = Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>( kernel.DomainId + @"#FunctionModule#FunctionModule.DD.UserFunctions" ) ;
            }

            // This depends on Loading having created selectPrintableData and on the lookup above
            // returning an element.
            selectPrintableData.SetFunctionsManager( functionManager.functionsProvider ) ;
        }

		protected override void LoadingData(XmlElement dataElement)
		{
		}

		/// <summary>
		/// Drops the port and the services created in Loading so they can be collected.
		/// </summary>
		protected override void Releasing()
		{
			getDataToPrintService = null;
			hasPrintableDataService = null;
			printManagerPort = null;
			printManager = null;
		}

		protected override void Saving(XmlElement savedDataElement )
		{
		}

		protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
		{
		}

		protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
		{
		}

		#region IDomainInformationsHandler Members

		protected override void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations)
		{
		}

		#endregion

		#region IRemoteDomainsHandler Members

		protected override void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList)
		{
		}

		protected override void RemoteDomainRemoved(string removedRemoteDomainId)
		{
		}

		#endregion

		#region Brick Members

		public override void BeforeRelease()
		{
		}

		public override void Start()
		{
		}

		public override void Stop()
		{
		}





		/// <summary>
		/// This method provides the dynamic information about an architcture element involved in a context load operation :
		///		instance name of an architecture element involved in a context
		///		configuration file name of an architecture element involved in a context
		/// </summary>
		/// <param name="elementContext">Xml element brick context related configuration file name</param>
		protected override void OnLoadContext(XmlElement elementContext)
		{
			// The context is checked against two schemas: the common module context schema and the
			// PrintManager-specific one. Both are resolved to absolute paths by the kernel.
			string[] schemaNameArray = new string[]
			{
					Kernel.GetFullAbsoluteDataPath(null, _ContextXmlValidationBaseSchemaName),
					Kernel.GetFullAbsoluteDataPath(null, _ContextXmlValidationSchemaName)
			};

			// The message names this type and the function, e.g.
			// "SYSATIX.PrintManager.Architecture.PrintManagerBrick-OnLoadContext : the context for
			// this brick is not valid.".
			global::Tools.Xml.ValidationEventHandlerState eventHandler = new global::Tools.Xml.ValidationEventHandlerState
			{
				UserMessage = string.Format(
					CultureInfo.InvariantCulture,
					_ErrorMsgNotAValidBrickContext,
					GetType().FullName,
					_FunctionNameOnLoadContext )
			};

			using XmlReader xmlReader = global::Tools.Xml.Reading
				.CreateXmlReader(
					elementContext.OuterXml, 
					true, 
					true,
					eventHandler.ValidationEventHandler, 
					schemaNameArray );

			// just to force validation
			while (xmlReader.Read());

			// retrieve the user interfaces files node of the context
			XmlNode userInterfacesFilesNode = elementContext.SelectSingleNode(_ContextXmlFileUserInterfacesFilesNodeName);

			// SelectSingleNode returns null when the context has no UserInterfacesFiles node, so
			// that node must be present. An empty node adds no view files.
			if (userInterfacesFilesNode.HasChildNodes)
			{
				// retrieve all modules attrib names and values in context file description
				IDictionary<string, IList<string>> userInterfacesFileAttributes =
					Utilities._GetXmlNodeAttributesValues(
						userInterfacesFilesNode, 
						_ContextXmlFileUserInterfacesGUIModuleNode,
						new string[] { _ContextXmlFileUserInterfacesFileViewsAttributeName });

				// Only the first value listed for each key is used. It is resolved to an absolute
				// path relative to this brick.
				foreach (var userInterfacesFileAttribute in userInterfacesFileAttributes)
				{
					// load view files and store infos for GUIManager 
					string architectureElementBrickConfigurationFile =
						Kernel.GetFullAbsoluteDataPath(this, userInterfacesFileAttribute.Value[0]);

					userInterfacesFiles.Add(userInterfacesFileAttribute.Key, architectureElementBrickConfigurationFile);
				}
			}
		}

		#endregion

		#region Module models files

		/// <summary>
		/// Writes the model file, with each {ModuleId} replaced by the module id, to a file of the user's isolated storage,
		/// checks that file against the model schema and returns a reader on it.
		/// </summary>
		/// <param name="createdFilePath">The name of the created file in the isolated storage, to give to DeleteIsolatedStorageFile.</param>
		public XmlReader CheckAndUpdateModuleId(string moduleId, string filePath, string xmlSchemaFilePath, string msgNotSchemaConform, out string createdFilePath)
		{
			// Every "{ModuleId}" occurrence is replaced, case-sensitively. For example, moduleId
			// "M1" turns "{ModuleId}.Table" into "M1.Table".
			string updatedModel = Kernel.FilesManager.BuildStringReader(filePath).Replace(_ModelFileModuleIdTag, moduleId);

			using IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForAssembly();
			// A GUID in "N" format (32 hex digits, no hyphens) is prefixed to the source file
			// name. Repeated calls for the same file therefore create distinct entries in the
			// store.
			createdFilePath = System.Guid.NewGuid().ToString("N") + Path.GetFileName(filePath);
			// The writer is disposed before the file is reopened, so the whole model is flushed
			// before validation reads it.
			using (StreamWriter writer = new StreamWriter(isolatedStorage.CreateFile(createdFilePath)))
			{
				writer.Write(updatedModel);
			}

			global::Tools.Xml.ValidationEventHandlerState validationState = new global::Tools.Xml.ValidationEventHandlerState { UserMessage = msgNotSchemaConform };
			XmlReaderSettings settings = Kernel.FilesManager.BuildXmlReaderSettings(xmlSchemaFilePath, validationState.ValidationEventHandler);
			// CloseInput makes disposing a reader also close the isolated-storage stream it was
			// created on.
			settings.CloseInput = true;

			// just to force validation
			using (XmlReader checkReader = XmlReader.Create(isolatedStorage.OpenFile(createdFilePath, FileMode.Open), settings))
			{
				while (checkReader.Read());
			}

			// The validation pass consumed the first reader, so a fresh one is returned. The
			// caller owns and must dispose it. The file stays in storage until
			// DeleteIsolatedStorageFile is called with createdFilePath.
			return XmlReader.Create(isolatedStorage.OpenFile(createdFilePath, FileMode.Open), settings);
		}

		/// <summary>
		/// Expects the createdFilePath returned by CheckAndUpdateModuleId.
		/// </summary>
		public void DeleteIsolatedStorageFile(string filePath)
		{
			using IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForAssembly();
			isolatedStorage.DeleteFile(filePath);
		}

		#endregion

	}
}
