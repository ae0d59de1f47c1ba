namespace SYSATIX.PrintManager.Services {
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using System.Globalization;
	using System.IO;
	using System.Xml;
	using System.Text;

	using SYSATIX.PrintManager.Architecture;

	using global::Tools.Xml;
	using ArchitectureLayer.Architecture;

   /// <summary>
   /// The printable data set context.
   /// This context is the service, which manages the printable datas sets by storing and managing them.
   /// Printable datas sets can be put into hierarchy.
   /// </summary>
   public class PrintableDataSetContext {

		/// <summary>
		/// The capacity of the datasToPrint string...
		/// </summary>
		private const int _DatasToPrintStringDefaultLength = 4096;

		#region Primary element members.

		/// <summary>
		/// The kernel.
		/// </summary>
		private readonly IKernel kernel;

		/// <summary>
		/// The owner.
		/// </summary>
		private readonly IArchitectureElement owner;

		/// <summary>
		/// A list containing the root printable data sets.
		/// </summary>
		public IList<PrintableDataSet> RootPrintableDataSetList {
			get {
				// Returns a new list on each call, so callers can change it without touching the
				// registry. Items come in the dictionary's enumeration order.
				return new List<PrintableDataSet>(rootPrintableDataSets.Values);
			}
		}
		/// <summary>
		/// A dictionary containing the root printable data sets.
		/// </summary>
		private readonly IDictionary<string, PrintableDataSet> rootPrintableDataSets =
			new Dictionary<string, PrintableDataSet>();

		/// <summary>
		/// A dictionary containing all the registered printable data sets.
		/// </summary>
		private readonly IDictionary<string, PrintableDataSet> printableDataSets =
			new Dictionary<string, PrintableDataSet>();

		/// <summary>
		/// The printable data sets current properties (as loaded from xml file.
		/// </summary>
		private readonly PrintableDataSetsProperties printableDataSetsProperties = new PrintableDataSetsProperties();

		/// <summary>
		/// The id.
		/// </summary>
		private readonly string contextId;

		/// <summary>
		/// Return the id of this instance.
		/// This id can be useful for session management, for example.
		/// </summary>
		/// <value>My id.</value>
		public string ContextId {
			get {
				return contextId;
			}
		}

		#region Validation construction schemas.

		/// <summary>
		/// The model definition xml validation schema name.
		/// </summary>
		private const string _ModelDefinitionXmlValidationSchemaName =
			".\\data\\Schemas\\CommonFmk\\CommonDomain\\PrintManager\\CD.PrintManager.ModelSchema.xsd";

		/// <summary>
		/// The models hierarchy xml validation schema name.
		/// </summary>
		private const string _ModelsHierarchyXmlValidationSchemaName =
			".\\data\\Schemas\\CommonFmk\\CommonDomain\\PrintManager\\CD.PrintManager.ModelsHierarchySchema.xsd";

		/// <summary>
		/// The models properties xml validation schema name.
		/// </summary>
		private const string _ModelsPropertiesXmlValidationSchemaName =
			".\\data\\Schemas\\CommonFmk\\CommonDomain\\PrintManager\\CD.PrintManager.ModelsRestrictionSchema.xsd";

		#endregion

		#region GetDatasToPrint return xml.

		/// <summary>
		/// The name of the element in which dataToPrint is stored. 
		/// </summary>
		public const string _GetDataToPrintReturnXmlDataToPrintElementName = "DataToPrint";

		/// <summary>
		/// The get datas to print ret format.
		/// </summary>
		private const string _GetDataToPrintReturnXmlFormat =
			"<GetDatasToPrintRet>{0}</GetDatasToPrintRet>";

		#endregion

		#region XSL stylesheets for XML to HTML transformation

		/// <summary>
		/// The _ get data to print validation schema name.
		/// </summary>
		private const string _GetDataToPrintReturnXmlValidationSchemaName =
			".\\data\\Schemas\\DtmFmk\\Interface_DD_TL\\DDTechnoInt\\Services\\Internal\\App\\GetDataToPrintRet.xsd";

		/// <summary>
		/// The _ data to print dtm style for complete document.
		/// </summary>
		private const string _GetDataToPrintDtmStyleForCompleteDocument =
			".\\data\\Xsl\\DTMStyleForCompleteDocument.xsl";

		#endregion

		#region Function names management.

		/// <summary>
		/// The function name.
		/// </summary>
		protected const string _FunctionNamePrintableDataSetContext = "PrintableDataSetContext";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameRegisterPrintableDataModelFromFile = "RegisterPrintableDataModelFromFile";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameRegisterPrintableDataModelFromBuffer = "RegisterPrintableDataModelFromBuffer";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameRegisterPrintableDataModel = "RegisterPrintableDataModel";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameUnregisterPrintableDataModel = "UnregisterPrintableDataModel";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameHasPrintableDataModel = "HasPrintableDataModel";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameSetPrintableDataModelHierarchy = "SetPrintableDataModelHierarchy";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameAddPrintableDataModelPropertiesFromFile = "AddPrintableDataModelPropertiesFromFile";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameAddPrintableDataModelPropertiesFromBuffer = "AddPrintableDataModelPropertiesFromBuffer";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameAddPrintableDataModelProperties = "AddPrintableDataModelProperties";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameSetPrintableDataSetParent = "SetPrintableDataSetParent";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameInitializePrintableDataSet = "InitializePrintableDataSet";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameAddPrintableDataSet = "AddPrintableDataSet";

		/// <summary>
		/// The _ function name.
		/// </summary>
		protected const string _FunctionNameRemovePrintableDataSet = "RemovePrintableDataSet";

		#endregion

		#region parameter names management.

		/// <summary>
		/// The _ parameter name.
		/// </summary>
		protected const string _ParameterNameMyOwner = "myOwner";

		/// <summary>
		/// The _ parameter name.
		/// </summary>
		protected const string _ParameterNameMyKernel = "myKernel";

		/// <summary>
		/// The _ parameter name.
		/// </summary>
		protected const string _ParameterNameModelId = "modelId";

		/// <summary>
		/// The _ parameter name.
		/// </summary>
		protected const string _ParameterNameOwner = "owner";

		/// <summary>
		/// The _ parameter name.
		/// </summary>
		protected const string _ParameterNameDescriptionFilePath = "descriptionFilePath";

		/// <summary>
		/// The _ parameter name.
		/// </summary>
		protected const string _ParameterNameChild = "child";

		/// <summary>
		/// The _ parameter name.
		/// </summary>
		protected const string _ParameterNamePrintableDataSet = "printableDataSet";

		#endregion

		#region Errors messages management.

		/// <summary>
		/// The error message for a null parameter.
		/// </summary>
		protected const string _ErrorMsgNullParameter = "{0}-{1} : null is not allowed for parameter : \"{2}\".";

		/// <summary>
		/// The error message for a null or empty parameter.
		/// </summary>
		protected const string _ErrorMsgNullOrEmptyParameter = "{0}-{1} : null or empty value is not allowed for parameter : \"{2}\".";

		/// <summary>
		/// The _ error msg can not register printable data model xml description.
		/// </summary>
		protected const string _ErrorMsgCanNotRegisterPrintableDataModelXmlDescription =
			"{0}-{1} : can't register the printable data model xml description : \"{2}\".";

		/// <summary>
		/// The _ error msg printable data set id already registered.
		/// </summary>
		protected const string _ErrorMsgPrintableDataSetIdAlreadyRegistered =
			"{0}-{1} : a printable data set with this id is already registered : \"{2}\".";

		/// <summary>
		/// The _ error msg unregister not registered printable data model.
		/// </summary>
		protected const string _ErrorMsgCanNotUnregisterUnregisteredPrintableDataSet =
			"{0}-{1} : can't unregister this not registered printable data set : \"{2}\".";

		/// <summary>
		/// The _ error msg unknown printable data model.
		/// </summary>
		protected const string _ErrorMsgUnknownPrintableDataSet =
			"{0}-{1} : this printable data set is unknown: \"{2}\".";

		/// <summary>
		/// The _ error msg printable data set not registered.
		/// </summary>
		protected const string _ErrorMsgPrintableDataSetNotRegistered =
			"{0}-{1} : this printable data set is not registered : \"{2}\".";

		/// <summary>
		/// The _ error msg error while loading model file.
		/// </summary>
		protected const string _ErrorMsgErrorWhileLoadingModelFile =
			"{0}-{1} : an error appears while loading this model file : \"{2}\".";

		/// <summary>
		/// The _ error msg error while loading hierarchy.
		/// </summary>
		protected const string _ErrorMsgErrorWhileLoadingHierarchy =
			"{0}-{1} : an error appears while loading hierarchy.";

		/// <summary>
		/// The _ error msg error while loading hierarchy file.
		/// </summary>
		protected const string _ErrorMsgErrorWhileLoadingHierarchyFile =
			"{0}-{1} : an error appears while loading this hierarchy file : \"{2}\".";

		/// <summary>
		/// The _ error msg error while loading properties file.
		/// </summary>
		protected const string _ErrorMsgErrorWhileLoadingPropertiesFile =
			"{0}-{1} : an error appears while loading this properties file : \"{2}\".";

		/// <summary>
		/// The _ error msg error while loading properties.
		/// </summary>
		protected const string _ErrorMsgErrorWhileLoadingProperties =
			"{0}-{1} : an error appears while loading properties.";

		#endregion

		#endregion

      /// <summary>
      /// Constructor.
      /// </summary>
		public PrintableDataSetContext(string myContextId, IArchitectureElement myOwner, IKernel myKernel) {
			contextId = myContextId;
			owner = myOwner;
			kernel = myKernel;
      }

		/// <summary>
		/// Initialize the given printable data set.
		/// </summary>
		private void InitializePrintableDataSet(PrintableDataSet printableDataSet) {
			// New sets start enabled. Restriction files can disable them later.
			printableDataSet.IsEnabled = true;
		}

		/// <summary>
		/// Adds the printable data set.
		/// </summary>
		private void AddPrintableDataSet(PrintableDataSet printableDataSet) {
			// Dictionary.Add throws ArgumentException on an id that is already registered. Callers
			// check ContainsKey first, or create the set only when the lookup failed.
			printableDataSets.Add(printableDataSet.Id, printableDataSet);
			// Only a set without a parent is listed as a root. A set added with a parent stays out
			// of the roots.
			if (printableDataSet.Parent == null) {
				rootPrintableDataSets.Add(printableDataSet.Id, printableDataSet);
			}
		}

		/// <summary>
		/// Removes the printable data set.
		/// </summary>
		private void RemovePrintableDataSet(PrintableDataSet printableDataSet) {
			if (rootPrintableDataSets.ContainsKey(printableDataSet.Id)) {
				rootPrintableDataSets.Remove(printableDataSet.Id);
			}
			printableDataSets.Remove(printableDataSet.Id);
		}


      /// <summary>
      /// Register the given printable data model (xml file).
      /// </summary>
		public void RegisterPrintableDataModelFromFile(string modelId, IDataToPrintProvider myOwner, string descriptionFilePath) {
			XmlReader xmlReader = null;
			try {
				ValidationEventHandlerState xmlValidationState = new ValidationEventHandlerState();
				xmlValidationState.UserMessage = string.Format(
					CultureInfo.InvariantCulture,
					_ErrorMsgErrorWhileLoadingModelFile,
					this.GetType().FullName,
					_FunctionNameRegisterPrintableDataModelFromFile,
					descriptionFilePath
					);
            string[] xmlValidationSchemas =
					new string[] { 
						kernel.GetFullAbsoluteDataPath(null, _ModelDefinitionXmlValidationSchemaName)
					};
				XmlReaderSettings xmlValidationSettings = new XmlReaderSettings();
				xmlValidationSettings.IgnoreComments = true;
				xmlValidationSettings.IgnoreWhitespace = true;
				// Comments and whitespace are set to be ignored before the settings go to the
				// files manager. The settings it returns replace the local ones.
				xmlValidationSettings = kernel.FilesManager.BuildXmlReaderSettings(xmlValidationSettings, xmlValidationState.ValidationEventHandler, xmlValidationSchemas);
				xmlReader = kernel.FilesManager.BuildXmlReader(descriptionFilePath, xmlValidationSettings);
				this.RegisterPrintableDataModel(modelId, myOwner, xmlReader, xmlValidationState);
			}
			finally {
				if (xmlReader != null) {
					xmlReader.Close();
				}
			}
		}

      /// <summary>
      /// Register the given printable data model (xml string buffer).
      /// </summary>
		public void RegisterPrintableDataModelFromBuffer(string modelId, IDataToPrintProvider myOwner, string descriptionFileBuffer) {
			ValidationEventHandlerState xmlValidationState = new ValidationEventHandlerState();
			// In this overload the message embeds the whole XML buffer text where the other
			// overloads put a file path.
			xmlValidationState.UserMessage = string.Format(
				CultureInfo.InvariantCulture,
				_ErrorMsgErrorWhileLoadingModelFile,
				this.GetType().FullName,
				_FunctionNameRegisterPrintableDataModelFromBuffer,
				descriptionFileBuffer
				);
         string[] xmlValidationSchemas =
				new string[] {
					kernel.GetFullAbsoluteDataPath(null, _ModelDefinitionXmlValidationSchemaName)
				};
			using XmlReader xmlReader = Reading.CreateXmlReader(descriptionFileBuffer, true, true, xmlValidationState.ValidationEventHandler, xmlValidationSchemas);
			this.RegisterPrintableDataModel(modelId, myOwner, xmlReader, xmlValidationState);
		}

      /// <summary>
      /// Register the given printable data model (xml string buffer).
      /// </summary>
		public void RegisterPrintableDataModelFromBuffer(string moduleId, string modelId, IDataToPrintProvider myOwner, string descriptionFileBufferFilePath) {
			string xmlSchemaFilePath = kernel.GetFullAbsoluteDataPath(null, _ModelDefinitionXmlValidationSchemaName);
			string msgNotSchemaConform = "Model file " + descriptionFileBufferFilePath + " is not valid against the schema " + xmlSchemaFilePath;
			string createdFilePath = null;
			XmlReader xmlReader = null;
			// When the owner is not a PrintManagerBrick, this overload reads nothing and registers
			// nothing, and no error is raised.
			if (owner is PrintManagerBrick) {
				PrintManagerBrick brick = (PrintManagerBrick)owner;
				try {
					xmlReader = brick.CheckAndUpdateModuleId(moduleId, descriptionFileBufferFilePath, xmlSchemaFilePath, msgNotSchemaConform, out createdFilePath);
					// No validation state is passed, so this registration never checks IsValid.
					this.RegisterPrintableDataModel(modelId, myOwner, xmlReader);
				}
				finally {
					// The reader is closed before the created file is deleted, since it may still
					// hold that file open.
					if (xmlReader != null) {
						xmlReader.Close();
					}					
					// The created file is deleted even when reading or registering throws.
					if (createdFilePath != null) {
						brick.DeleteIsolatedStorageFile(createdFilePath);
					}
				}
			}
		}

      /// <summary>
      /// Register the given printable data model (xml).
      /// </summary>
		protected void RegisterPrintableDataModel(string modelId, IDataToPrintProvider theOwner, XmlReader xmlReader) {
			// Without a validation state, the model is always treated as valid.
			RegisterPrintableDataModel(modelId, theOwner, xmlReader, null);
		}

      /// <summary>
      /// Register the given printable data model (xml).
      /// </summary>
		protected void RegisterPrintableDataModel(string modelId, IDataToPrintProvider theOwner, XmlReader xmlReader, ValidationEventHandlerState xmlValidationState) {
			// If the file has no PrintableDatasModel element, this returns false and nothing is
			// registered, without any error.
			if (xmlReader.ReadToFollowing(ModelXmlLoader._NodeName)) {
				ModelXmlLoader printableDataSetLoader = new ModelXmlLoader(modelId, this, theOwner);
				// When a set with this id already exists, for example one created by the hierarchy
				// loader, the loader reuses that instance. Its data manager and registered root
				// group are then replaced here, even when the Add below is skipped.
				PrintableDataSet printableDataSet = (PrintableDataSet)printableDataSetLoader.Read(xmlReader);
				// Restrictions stored by earlier AddPrintableDataModelProperties calls are applied
				// here, so a model registered after its restriction file still starts with the
				// stored enabled states.
				this.printableDataSetsProperties.ApplyTo(printableDataSet);
				// IsValid is read only after Read, because schema errors are raised while the
				// reader advances. Reading it earlier would miss every error in the body of the
				// file.
				bool isModelValid = true;
				if (xmlValidationState != null) {
					isModelValid = xmlValidationState.IsValid;
				}
				// The ContainsKey guard keeps Dictionary.Add from throwing for a set the hierarchy
				// loader has already added. Such a set stays registered and gets its content
				// through the reuse in StartRead.
				if (isModelValid && (!this.printableDataSets.ContainsKey(printableDataSet.Id))) {
					this.AddPrintableDataSet(printableDataSet);
				}
			}
		}

      /// <summary>
      /// Unregisters the printable data model from the given parameter identifier.
      /// </summary>
      public void UnregisterPrintableDataModel(string modelId) {
			PrintableDataSet printableDataSet = this.GetPrintableDataSet(modelId);
			if (printableDataSet != null) {
				// A set named by the hierarchy stays registered, because the hierarchy still links
				// to it. Only its model content is dropped: the registered root group is
				// deselected and cleared, and restrictions no longer reach it.
				if (printableDataSet.InHierarchy) {
					if (printableDataSet.RegisteredRootPrintableDataGroup != null) {
						printableDataSet.RegisteredRootPrintableDataGroup.IsSelected = false;
					}
					printableDataSet.RegisteredRootPrintableDataGroup = null;
				}
				else {
					// Detaching first puts the set among the roots, so the RemovePrintableDataSet
					// call below finds it there and takes it out of both dictionaries. For a set
					// that is already a root, this call does nothing.
					this.ResetPrintableDataSetParent(printableDataSet);
					IList<PrintableDataSet> childs = printableDataSet.Childs;
               int size = childs.Count;
               // Each child is detached from this set and becomes a root, so no registered set is
               // left pointing at a removed parent.
               for (int cpt = 0; cpt < size; cpt++) {
                  ResetPrintableDataSetParent(childs[cpt]);
               }
					this.RemovePrintableDataSet(printableDataSet);
				}
			}
      }

		/// <summary>
		/// Determines whether this instance has printable data model the specified modelId.
		/// </summary>
		public bool HasPrintableDataModel(string modelId) {
			bool hasPrintableDataModel = false;
			if (this.GetPrintableDataSet(modelId) != null) {
				hasPrintableDataModel = true;
			}
			return hasPrintableDataModel;
		}

      /// <summary>
      /// Sets the printable data model hierarchy.
      /// </summary>
		public void SetPrintableDataModelHierarchy(string descriptionFilePath) {
			XmlReader xmlReader = null;
			try {
				ValidationEventHandlerState xmlValidationState = new ValidationEventHandlerState();
				xmlValidationState.UserMessage = string.Format(
					CultureInfo.InvariantCulture,
					_ErrorMsgErrorWhileLoadingHierarchyFile,
					this.GetType().FullName,
					_FunctionNameSetPrintableDataModelHierarchy,
					descriptionFilePath
					);
				string[] xmlValidationSchemas =
					new string[] { 
						kernel.GetFullAbsoluteDataPath(null, _ModelsHierarchyXmlValidationSchemaName)
					};
				XmlReaderSettings xmlValidationSettings = null;
				if (this.kernel != null) {
					// The same settings and validation handler are used for the check pass and for
					// the real read. Any error found in either pass therefore lands in the same
					// xmlValidationState.
					xmlValidationSettings = kernel.FilesManager.BuildXmlReaderSettings(xmlValidationSchemas[0], xmlValidationState.ValidationEventHandler);
					// validates the whole file before the hierarchy is reset
					using (XmlReader checkReader = kernel.FilesManager.BuildXmlReader(descriptionFilePath, xmlValidationSettings)) {
						while (checkReader.Read());
					}
					// This is a second reader over the same file, because the check reader has
					// been read to the end and cannot be rewound.
					xmlReader = kernel.FilesManager.BuildXmlReader(descriptionFilePath, xmlValidationSettings);
				}
				// If the check pass found a schema error, xmlValidationState is already invalid at
				// this point, so the current hierarchy is left untouched.
				SetPrintableDataModelHierarchy(xmlReader, xmlValidationState);
			}
			finally {
				if (xmlReader != null) {
					xmlReader.Close();
				}
			}
		}

		/// <summary>
		/// Sets the printable data model hierarchy.
		/// </summary>
		protected void SetPrintableDataModelHierarchy(XmlReader xmlReader) {
			SetPrintableDataModelHierarchy(xmlReader, null);
		}

		/// <summary>
		/// Sets the printable data model hierarchy.
		/// </summary>
		protected void SetPrintableDataModelHierarchy(XmlReader xmlReader, ValidationEventHandlerState xmlValidationState) {
			bool isHierarchyValid = true;
			if (xmlValidationState != null) {
				isHierarchyValid = xmlValidationState.IsValid;
			}
			if (isHierarchyValid) {
				// The reset comes before the file is read, so a set not named in the new file goes
				// back to the roots with InHierarchy false. It does not keep a parent from an
				// earlier hierarchy.
				ResetPrintableDataModelHierarchy();
				// If the hierarchy element is missing, the reset above still happens, and every
				// set ends up a root outside the hierarchy.
				if (xmlReader.ReadToFollowing(HierarchyXmlLoader._NodeName)) {
					HierarchyXmlLoader printableDataSetHierarchyLoader = new HierarchyXmlLoader(this);
					printableDataSetHierarchyLoader.Read(xmlReader);
				}
			}
		}

      /// <summary>
      /// Resets the printable data model hierarchy.
      /// </summary>
		protected void ResetPrintableDataModelHierarchy() {
			// ResetPrintableDataSetParent changes rootPrintableDataSets, not printableDataSets, so
			// enumerating this dictionary while resetting does not invalidate the enumeration.
			foreach (PrintableDataSet printableDataSet in this.printableDataSets.Values) {
				this.ResetPrintableDataSetParent(printableDataSet);
				printableDataSet.InHierarchy = false;
			}
		}

		/// <summary>
		/// Adds the printable data model properties.
		/// </summary>
		public void AddPrintableDataModelPropertiesFromFile(string descriptionFilePath) {
         XmlReader xmlReader = null;
			try {
				ValidationEventHandlerState xmlValidationState = new ValidationEventHandlerState();
				xmlValidationState.UserMessage = string.Format(
					CultureInfo.InvariantCulture,
					_ErrorMsgErrorWhileLoadingPropertiesFile,
					this.GetType().FullName,
					_FunctionNameAddPrintableDataModelPropertiesFromFile,
					descriptionFilePath
					);
				string[] xmlValidationSchemas =
					new string[] { 
						kernel.GetFullAbsoluteDataPath(null, _ModelsPropertiesXmlValidationSchemaName)
					};
				XmlReaderSettings xmlValidationSettings = new XmlReaderSettings();
				xmlValidationSettings.IgnoreComments = true;
				xmlValidationSettings.IgnoreWhitespace = true;
				xmlValidationSettings = kernel.FilesManager.BuildXmlReaderSettings(xmlValidationSettings, xmlValidationState.ValidationEventHandler, xmlValidationSchemas);
				xmlReader = kernel.FilesManager.BuildXmlReader(descriptionFilePath, xmlValidationSettings);
				this.AddPrintableDataModelProperties(xmlReader, xmlValidationState);
			}
			finally {
				if (xmlReader != null) {
					xmlReader.Close();
				}
			}
		}

      /// <summary>
      /// Adds the printable data model properties.
      /// </summary>
		public void AddPrintableDataModelPropertiesFromBuffer(string descriptionBuffer) {
			ValidationEventHandlerState xmlValidationState = new ValidationEventHandlerState();
			xmlValidationState.UserMessage = string.Format(
				CultureInfo.InvariantCulture,
				_ErrorMsgErrorWhileLoadingPropertiesFile,
				this.GetType().FullName,
				_FunctionNameAddPrintableDataModelPropertiesFromBuffer,
				descriptionBuffer
				);
			string[] xmlValidationSchemas =
				new string[] { 
					kernel.GetFullAbsoluteDataPath(null, _ModelsPropertiesXmlValidationSchemaName)
				};
			using XmlReader xmlReader = Reading.CreateXmlReader(descriptionBuffer, true, true, xmlValidationState.ValidationEventHandler, xmlValidationSchemas);
			this.AddPrintableDataModelProperties(xmlReader, xmlValidationState);
		}

		/// <summary>
		/// Adds the printable data model properties.
		/// </summary>
		protected void AddPrintableDataModelProperties(XmlReader xmlReader, ValidationEventHandlerState xmlValidationState) {
			// If the properties element is missing, nothing is applied and nothing is stored.
			if (xmlReader.ReadToFollowing(PropertiesXmlLoader._NodeName)) {
				PropertiesXmlLoader printableDataSetPropertiesLoader = new PropertiesXmlLoader();
				PrintableDataSetsProperties printableDataSetsProperties = (PrintableDataSetsProperties)printableDataSetPropertiesLoader.Read(xmlReader);
				printableDataSetsProperties.ApplyTo(this.printableDataSets);
				// On a merge, an existing set entry takes the new file's enabled flag. Its element
				// entries are added to, or overwritten by id. Entries from older files are never
				// removed.
				this.printableDataSetsProperties.UpdateFrom(printableDataSetsProperties);
			}
		}

		#region printable data set parent management.

		/// <summary>
		/// Sets a printable data sets parent.
		/// </summary>
		protected void SetPrintableDataSetParent(PrintableDataSet child, PrintableDataSet parent) {
			// When the parent is unchanged, nothing is done. Re-adding the child would otherwise
			// duplicate it in the parent's children.
			if (child.Parent != parent) {
				// Resetting puts the child among the roots. When a new parent follows, the Remove
				// below takes it back out, so a set with a parent is never a root.
				this.ResetPrintableDataSetParent(child);
				// A null parent leaves the child as a root.
				if (parent != null) {
					parent.AddChild(child);
					this.rootPrintableDataSets.Remove(child.Id);
				}
			}
		}

      /// <summary>
      /// Resets the printable data set parent.
      /// </summary>
		protected void ResetPrintableDataSetParent(PrintableDataSet child) {
			// The Add below throws if the id is already a root key. It relies on the rule that a
			// set with a parent is never kept in rootPrintableDataSets.
			PrintableDataSet oldParent = child.Parent;
			if (oldParent != null) {
				oldParent.RemoveChild(child);
				// A detached set always becomes a root, even when the caller removes it from the
				// registry right after.
				this.rootPrintableDataSets.Add(child.Id, child);
			}
		}

		#endregion

		#region printable data set query.

      /// <summary>
      /// Return the corresponding printable data set from the given identifier. 
      /// Returns null if the given identifier doesn't correspond to a registered printable data set.
      /// </summary>
		protected PrintableDataSet GetPrintableDataSet(string id) {
         PrintableDataSet val;
			// When the id is missing, TryGetValue leaves val null, which is the documented "not
			// registered" result. A null id throws ArgumentNullException from the dictionary.
			this.printableDataSets.TryGetValue(id, out val);
         return val;
		}

		#endregion

		#region Primary methods.

      /// <summary>
      /// Returns the datas to print.
      /// </summary>
		public string GetDataToPrint() {
			string result;
			XmlReader xmlReader = null;
			try {
				// 4096 characters is only the starting capacity; the builder grows past it as
				// needed.
				StringBuilder dataToPrint = new StringBuilder(_DatasToPrintStringDefaultLength);
				// Only root sets are visited, and only those enabled.
				foreach (PrintableDataSet printableDataSet in this.rootPrintableDataSets.Values) {
					if (printableDataSet.IsEnabled){
						string dataToPrintSnippet = printableDataSet.GetDataToPrint();
						// Null or empty snippets are skipped, so a set with nothing to print adds
						// no text.
						if (!string.IsNullOrEmpty(dataToPrintSnippet)) {
							dataToPrint.Append(dataToPrintSnippet);
						}
					}
				}
				StringBuilder xmlStringToTransformByXsl = new StringBuilder();
				using (StringWriter stringWriter = new StringWriter(xmlStringToTransformByXsl)) {
					using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter)) {
						xmlReader = Reading.CreateXmlReaderFromFile(kernel.FilesManager, kernel.GetFullAbsoluteDataPath(null, _GetDataToPrintDtmStyleForCompleteDocument), true, false, new string[0]);
						// ReadToFollowing compares the qualified name, so the stylesheet root must
						// use the "xsl" prefix exactly. If it does not, no style element is
						// appended and the data is returned without it.
						if (xmlReader.ReadToFollowing("xsl:stylesheet")) {
							xmlTextWriter.WriteStartElement(_GetDataToPrintReturnXmlDataToPrintElementName);
							// The whole stylesheet element, with its subtree, is copied inside a
							// DataToPrint element. False means default attributes from a schema
							// are not written.
							xmlTextWriter.WriteNode(xmlReader, false);
							xmlTextWriter.WriteEndElement();
							// The style element is appended after all data snippets, so it is
							// always the last child of the result.
							dataToPrint.Append(xmlStringToTransformByXsl.ToString());
						}				
					}
				}
				// The data is passed as an argument, not as the format string, so braces inside
				// the snippets cannot break the formatting.
				result = string.Format(
					CultureInfo.InvariantCulture,
					_GetDataToPrintReturnXmlFormat,
					dataToPrint
					);
			}
			finally {
				if (xmlReader != null) {
					xmlReader.Close();
				}
			}
			return result;
		}

		#endregion

		#region Printable datasets properties management.

		/// <summary>
		/// This class defines the printable datasets properties as defined inside xml restriction files.
		/// </summary>
		private class PrintableDataSetsProperties : Dictionary<string, PrintableDataSetProperties> {

			/// <summary>
			/// Updates the properties from.
			/// </summary>
			public void UpdateFrom(PrintableDataSetsProperties newSetsProperties) {
				// A set id not seen before is added as the same object the loader produced. An
				// existing id is merged in place, so later files override earlier ones for the
				// same set.
				foreach (KeyValuePair<string, PrintableDataSetProperties> pair in newSetsProperties) {
					if (!this.ContainsKey(pair.Key)) {
						this.Add(pair.Key, pair.Value);
					}
					else {
						this[pair.Key].UpdateFrom(pair.Value);
					}
				}
			}

			/// <summary>
			/// Apply this instance to the thats given as parameter.
			/// </summary>
			public void ApplyTo(IDictionary<string, PrintableDataSet> printableDataSets) {
				// Properties for ids with no registered set are skipped here. They stay stored and
				// are applied when that set is registered.
				PrintableDataSet printableDataSet;
				foreach (KeyValuePair<string, PrintableDataSetProperties> pair in this) {
					if (printableDataSets.TryGetValue(pair.Key, out printableDataSet)) {
						pair.Value.ApplyTo(printableDataSet);
					}
				}
			}

			/// <summary>
			/// Apply this instance to the thats given as parameter.
			/// </summary>
			public void ApplyTo(PrintableDataSet printableDataSet) {
				PrintableDataSetProperties printableDataSetProperties;
				if (this.TryGetValue(printableDataSet.Id, out printableDataSetProperties)) {
					printableDataSetProperties.ApplyTo(printableDataSet);
				}
			}
		}

		/// <summary>
		/// This class models the properties of a printable data set as defined in xml restriction files.
		/// </summary>
		private class PrintableDataSetProperties : Dictionary<string, PrintableDataElementProperties> {
			private readonly string printableDataSetId;
			private bool isEnabled;

			/// <summary>
			/// Constructor.
			/// </summary>
			public PrintableDataSetProperties(string myPrintableDataSetId) {
				this.printableDataSetId = myPrintableDataSetId;
			}

			/// <summary>
			/// Get the printable data set identifier.
			/// </summary>
			public string PrintableDataSetId {
				get {
					return printableDataSetId;
				}
			}

			/// <summary>
			/// Sets the is enabled.
			/// </summary>
			public bool IsEnabled {
				get {
					return isEnabled;
				}
				set {
					isEnabled = value;
				}
			}

			/// <summary>
			/// Updates the properties from.
			/// </summary>
			public void UpdateFrom(PrintableDataSetProperties newSetProperties) {
				// The enabled flag is replaced, not combined. Consider a model disabled by one
				// file and later listed under DisabledModelElements in another: it ends up enabled
				// again.
				this.IsEnabled = newSetProperties.IsEnabled;
				foreach (KeyValuePair<string, PrintableDataElementProperties> pair in newSetProperties) {
					if (!this.ContainsKey(pair.Key)) {
						this.Add(pair.Key, pair.Value);
					}
					else {
						this[pair.Key].UpdateFrom(pair.Value);
					}
				}
			}

			/// <summary>
			/// Apply this instance to the thats given as parameter.
			/// </summary>
			public void ApplyTo(PrintableDataSet printableDataSet) {
				// A set named in no restriction is never reached here, because callers come in
				// only through TryGetValue. Such a set keeps its current state.
				if (printableDataSet.IsEnabled != this.isEnabled) {
					printableDataSet.IsEnabled = this.isEnabled;
				}
				// Only the model's registered root group tree is walked. The default group built
				// by the hierarchy loader gets no element restrictions.
				PrintableDataElement printableDataElement = printableDataSet.RegisteredRootPrintableDataGroup;
				if (printableDataElement != null) {
					this.ApplyTo(printableDataElement);
				}
			}

			/// <summary>
			/// Apply this instance to the thats given as parameter.
			/// </summary>
			private void ApplyTo(PrintableDataElement printableDataElement) {
				PrintableDataElementProperties printableDataElementProperties;
				// Elements are matched by id alone, at any depth. Two elements with the same id in
				// one tree both get the same setting.
				if (this.TryGetValue(printableDataElement.Id, out printableDataElementProperties)) {
					printableDataElementProperties.ApplyTo(printableDataElement);
				}
				IList<PrintableDataElement> childs = printableDataElement.Childs;
				int size = childs.Count;
				for (int cpt = 0; cpt < size; cpt++) {
					ApplyTo(childs[cpt]);
				}
			}
		}

		/// <summary>
		/// This class models the properties of a printable data element as defined in xml restriction files.
		/// </summary>
		private class PrintableDataElementProperties {

			/// <summary>
			/// The function name.
			/// </summary>
			protected const string _FunctionNameUpdateFrom = "UpdateFrom";

			/// <summary>
			/// The error message when updating from a printable data element with another id.
			/// </summary>
			protected const string _ErrorMsgBadPrintableDataElementIdForUpdate =
				"{0}-{1} : can not update this printable data element properties (id = \"{2}\") from another printable data element (id = \"{3}\").";
			#region Primary elements member.

			private readonly string printableDataElementId;
			private bool isEnabled;

			#endregion

			#region Construction.

			/// <summary>
			/// Constructor.
			/// </summary>
			public PrintableDataElementProperties(string myPrintableDataId) {
				this.printableDataElementId = myPrintableDataId;
			}

			#endregion

			#region properties.

			/// <summary>
			/// Get the printable data element identifier.
			/// </summary>
			public string PrintableDataElementId {
				get {
					return printableDataElementId;
				}
			}

			/// <summary>
			/// Sets the is enabled.
			/// </summary>
			public bool IsEnabled {
				get {
					return isEnabled;
				}
				set {
					isEnabled = value;
				}
			}

			#endregion

			#region Primary methods
			
			/// <summary>
			/// Updates the properties from.
			/// </summary>
			public void UpdateFrom(PrintableDataElementProperties newPrintableDataElementProperties) {
				// Only the enabled flag is copied. The ids of the two instances are not compared
				// here.
				this.isEnabled = newPrintableDataElementProperties.isEnabled;
			}

			/// <summary>
			/// Apply this instance to the thats given as parameter.
			/// </summary>
			public void ApplyTo(PrintableDataElement printableDataElement) {
				if (printableDataElement.IsEnabled != this.isEnabled) {
					printableDataElement.IsEnabled = this.isEnabled;
				}
			}

			#endregion
		}

		#endregion

		#region Model xml loader.

		/// <summary>
		///  Model Xml loader how must contain datas about a printable datas model.
		/// This class stored datas loaded.
		/// </summary>
		private class ModelXmlLoaderContext {

			/// <summary>
			/// The version.
			/// </summary>
			private Version version;

			/// <summary>
			/// The data to print manager...
			/// </summary>
			private DataToPrintManager dataToPrintManager;

			/// <summary>
			/// The printable data set context...
			/// </summary>
			private PrintableDataSetContext printableDataSetContext;

			/// <summary>
			/// The sets the model version.
			/// </summary>
			public Version ModelVersion {
				get {
					return version;
				}
				set {
					version = value;
				}
			}

			/// <summary>
			/// The data to print manager.
			/// </summary>
			public DataToPrintManager MyDataToPrintManager {
				get {
					return this.dataToPrintManager;
				}
				set {
					dataToPrintManager = value;
				}
			} 
			
			/// <summary>
			/// The printable data set context.
			/// </summary>
			public PrintableDataSetContext MyPrintableDataSetContext {
				get {
					return this.printableDataSetContext;
				}
				set {
					printableDataSetContext = value;
				}
			}

			/// <summary>
			/// The printable data set.
			/// </summary>
			private PrintableDataSet printableDataSet;

			/// <summary>
			/// Gets or sets the printable data set.
			/// </summary>
			/// <value>The printable data set.</value>
			public PrintableDataSet MyPrintableDataSet {
				get {
					return printableDataSet;
				}
				set {
					printableDataSet = value;
				}
			}
		}

		/// <summary>
		/// This class models a printable data model xml loader.
		/// </summary>
		private class ModelXmlLoader : CustomNodeReader {
			
			/// <summary>
			/// The _ node name.
			/// </summary>
			public const string _NodeName = "PrintableDatasModel";

			/// <summary>
			/// The version attribute name.
			/// </summary>
			private const string _NodeVersionAttributeName = "version";

			/// <summary>
			/// The version number which is valid for the schema version.
			/// </summary>
			private const string _ValidVersionNumber = "1.0.0.0";

			#region Validation error messages management.

			/// <summary>
			/// The function name.
			/// </summary>
			private const string _FunctionNameModelXmlLoader = "ModelXmlLoader";

			/// <summary>
			/// The constructor parameter name.
			/// </summary>
			private const string _ParameterNameMyPrintableDataSetContext = "myPrintableDataSetContext";

			/// <summary>
			/// The constructor parameter name.
			/// </summary>
			private const string _ParameterNameMyDataToPrintProvider = "myDataToPrintProvider";

			/// <summary>
			/// The error message when the version is not a valid one.
			/// </summary>
			private const string _ErrorMsgVersionValidityError =
				"{0}-{1} : This printable datas model version is not managed : \"{2}\".";

			/// <summary>
			/// The error message when the root group is already set.
			/// </summary>
			private const string _ErrorMsgRootGroupAlreadySet =
				"{0}-{1} : This printable datas set has already a root printable data group.";

			#endregion

			/// <summary>
			/// This one context is shared by every nested loader of this model. MyPrintableDataSet
			/// is set in StartRead, before any group or data loader reads.
			/// </summary>
			private readonly ModelXmlLoaderContext context = new ModelXmlLoaderContext();

			private readonly string modelId;
			private PrintableDataSet printableDataSet;
			private PrintableDataGroup rootPrintableDataGroup;

         /// <summary>
         /// Build a new printable data model xml loader.
         /// </summary>
			public ModelXmlLoader(string myId, PrintableDataSetContext myPrintableDataSetContext, IDataToPrintProvider myDataToPrintProvider)
            : base(ModelXmlLoader._NodeName) {
				modelId = myId;
            context.MyPrintableDataSetContext = myPrintableDataSetContext;
            context.MyDataToPrintManager = new DataToPrintManager(myDataToPrintProvider);
				this.HasChilds = true;
            StaticReaderProvider printableDataGroupXmlLoaderProvider =
               new StaticReaderProvider(new PrintableDataGroupXmlLoader(this.context)) {
                  NodeName = PrintableDataGroupXmlLoader._NodeName,
                  MustCheckNodeName = true,
               };
				this.RegisterChildReader(printableDataGroupXmlLoaderProvider);
			}

			/// <summary>
			/// Process to start read tasks.
			/// </summary>
			protected override void StartRead() {
				// An existing set is reused so that parent and child links made by the hierarchy
				// loader survive. A new set is initialized (enabled) but not added here. Adding
				// waits for the validity check in RegisterPrintableDataModel.
				this.printableDataSet = context.MyPrintableDataSetContext.GetPrintableDataSet(modelId);
				if (printableDataSet == null) {
					this.printableDataSet = new PrintableDataSet(modelId);
					context.MyPrintableDataSetContext.InitializePrintableDataSet(this.printableDataSet);
				}
            printableDataSet.MyDataToPrintManager = context.MyDataToPrintManager;
				context.MyPrintableDataSet = this.printableDataSet;
			}

			/// <summary>
			/// Reads the root.
			/// </summary>
			protected override void ReadRoot() {
            // The Version constructor throws if the attribute is missing or not a dotted version
            // string. The value is stored, not compared with _ValidVersionNumber.
            context.ModelVersion = new Version(GetAttributeValue(_NodeVersionAttributeName));
			}

			/// <summary>
			/// Process to end read tasks.
			/// </summary>
			protected override object EndRead() {
				// The registered root group is null when the model has no PrintableDatasGroup
				// child.
				this.printableDataSet.RegisteredRootPrintableDataGroup = this.rootPrintableDataGroup;
				return this.printableDataSet;
			}

			/// <summary>
			/// Child the end read.
			/// </summary>
			protected override void ChildEndRead(IReaderProvider readerProvider, object childEndReadData) {
				// If the model has several top-level groups, each one overwrites the last, and
				// only the final group is kept.
				this.rootPrintableDataGroup = (PrintableDataGroup)childEndReadData;
			}
		}

		/// <summary>
		/// Printable data group xml loader.
		/// </summary>
		private class PrintableDataGroupXmlLoader : CustomNodeContextualReader<ModelXmlLoaderContext> {

			/// <summary>
			/// The _ node name.
			/// </summary>
			public const string _NodeName = "PrintableDatasGroup";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeTitleIdAttributeName = "titleId";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeIdAttributeName = "id";

			#region primary element members...

			private PrintableDataGroup printableDataGroup;

			#endregion

			private readonly PrintableDataGroupXmlLoaderProvider printableDataGroupXmlLoaderProvider;
			private readonly StaticReaderProvider printableDataXmlReaderProvider;

			/// <summary>
			/// Constructor.
			/// </summary>
			public PrintableDataGroupXmlLoader(ModelXmlLoaderContext myContext) :
				base(_NodeName, myContext) {
				this.HasChilds = true;
				// Groups can nest, so this provider builds a new loader for each nested group. A
				// shared instance would have its printableDataGroup field overwritten by the inner
				// group before the outer group finishes.
				this.printableDataGroupXmlLoaderProvider = new PrintableDataGroupXmlLoaderProvider(myContext);
				printableDataGroupXmlLoaderProvider.NodeName = _NodeName;
				printableDataGroupXmlLoaderProvider.MustCheckNodeName = true;
				this.RegisterChildReader(printableDataGroupXmlLoaderProvider);
				// A PrintableData element never contains another one, so a single loader instance
				// is reused for each sibling in turn.
				this.printableDataXmlReaderProvider = new StaticReaderProvider(new PrintableDataXmlLoader(myContext));
				printableDataXmlReaderProvider.NodeName = PrintableDataXmlLoader._NodeName;
				printableDataXmlReaderProvider.MustCheckNodeName = true;
				this.RegisterChildReader(printableDataXmlReaderProvider);
			}

			/// <summary>
			/// Process to read root tasks.
			/// </summary>
			protected override void ReadRoot() {
				string titleId = GetAttributeValue(_NodeTitleIdAttributeName);
				string printableDataGroupId = GetAttributeValue(_NodeIdAttributeName);
				// The group is bound to the set placed in the shared context by
				// ModelXmlLoader.StartRead, so it must be read inside that model.
				printableDataGroup = new PrintableDataGroup(printableDataGroupId, titleId, base.Context.MyPrintableDataSet);
				printableDataGroup.IsEnabled = true;
			}

			/// <summary>
			/// Process to end read tasks.
			/// </summary>
			protected override object EndRead() {
				return printableDataGroup;
			}

			/// <summary>
			/// Process to child end read tasks.
			/// </summary>
			protected override void ChildEndRead(IReaderProvider loaderProvider, object childEndReadData) {
				// Child groups and printable data are added in document order.
				printableDataGroup.AddChild((PrintableDataElement)childEndReadData);
			}

			#region Loader providers.

			/// <summary>
			/// The printable data group xml loader provider.
			/// </summary>
			private class PrintableDataGroupXmlLoaderProvider : ContextualReaderProviderBase<ModelXmlLoaderContext> {
				private PrintableDataGroupXmlLoader loader;

				/// <summary>
				/// Constructor.
				/// </summary>
				public PrintableDataGroupXmlLoaderProvider(ModelXmlLoaderContext loadingContext) : 
					base(loadingContext) {
				}

				/// <summary>
				/// Get the reader.
				/// </summary>
				public override CustomNodeReader GetReader() {
					loader = new PrintableDataGroupXmlLoader(this.ReaderContext);
					return loader;
				}

				/// <summary>
				/// Release the reader.
				/// </summary>
				public override void ReleaseReader() {
					loader = null;
				}
			}
			#endregion
		}

      /// <summary>
      /// Printable data xml loader.
      /// </summary>
		private class PrintableDataXmlLoader : CustomNodeContextualReader<ModelXmlLoaderContext> {
			
			/// <summary>
			/// The _ node name.
			/// </summary>
			public const string _NodeName = "PrintableData";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeTitleIdAttributeName = "titleId";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeIdAttributeName = "id";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeProviderIdAttributeName = "providerId";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeDataSourceIdAttributeName = "dataSourceId";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeRepresentationIdAttributeName = "representationId";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeDefaultSelectedAttributeName = "defaultSelected";

			#region primary element members

			private PrintableData printableData;

			#endregion

			/// <summary>
			/// Constructor.
			/// </summary>
			public PrintableDataXmlLoader(ModelXmlLoaderContext myContext) :
				base(_NodeName, myContext) {
				this.HasChilds = true;
				StaticReaderProvider printableDataFilterDataXmlLoaderProvider =
					new StaticReaderProvider(new PrintableDataFilterDataXmlLoader(myContext));
				printableDataFilterDataXmlLoaderProvider.NodeName = PrintableDataFilterDataXmlLoader._NodeName;
				printableDataFilterDataXmlLoaderProvider.MustCheckNodeName = true;
				this.RegisterChildReader(printableDataFilterDataXmlLoaderProvider);
			}			

			/// <summary>
			/// Process to read root tasks.
			/// </summary>
			protected override void ReadRoot() {
				string titleId = GetAttributeValue(_NodeTitleIdAttributeName);
				string printableDataId = GetAttributeValue(_NodeIdAttributeName);
				string providerId = GetAttributeValue(_NodeProviderIdAttributeName);
				string dataSourceId = GetAttributeValue(_NodeDataSourceIdAttributeName);
				string representationId = GetAttributeValue(_NodeRepresentationIdAttributeName);
				string defaultSelected = GetAttributeValue(_NodeDefaultSelectedAttributeName);
				printableData = new PrintableData(printableDataId, providerId, titleId, dataSourceId, representationId, base.Context.MyPrintableDataSet, base.Context.MyDataToPrintManager);
				// Every printable data starts enabled. Restriction files can disable it later by
				// id.
				printableData.IsEnabled = true;
				if (defaultSelected != null) {
					// Boolean.Parse accepts only "True" or "False", in any case and with
					// surrounding spaces. "1" or "0" throws FormatException. A missing attribute
					// leaves the selection at its default.
					printableData.IsSelected = Boolean.Parse(defaultSelected);
				}
			}

			/// <summary>
			/// Process to child end read tasks.
			/// </summary>
			protected override void ChildEndRead(IReaderProvider readerProvider, object childEndReadData) {
				printableData.AddFilterDataset((FilterDataSet)childEndReadData);
			}

			/// <summary>
			/// Process to end read tasks.
			/// </summary>
			protected override object EndRead() {
				return printableData;
			}
		}

      /// <summary>
      /// Printable data filter data xml loader.
      /// </summary>
		private class PrintableDataFilterDataXmlLoader : CustomNodeContextualReader<ModelXmlLoaderContext> {
			
			/// <summary>
			/// The _ node name.
			/// </summary>
			public const string _NodeName = "PrintFilterData";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeFilterAttribute = "filterAttribute";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeFilterValue = "filterValue";

			#region primary element members

			private FilterDataSet filterData;

			#endregion
			/// <summary>
			/// Constructor.
			/// </summary>
			public PrintableDataFilterDataXmlLoader(ModelXmlLoaderContext myContext) :
				base(_NodeName, myContext) {
			}

			/// <summary>
			/// Process to read root tasks.
			/// </summary>
			protected override void ReadRoot() { 
				string filterAttribute = GetAttributeValue(_NodeFilterAttribute);
				string filterValue = GetAttributeValue(_NodeFilterValue);
				// Missing attributes are passed on as whatever GetAttributeValue returns for them.
				// No check is made here.
				filterData = new FilterDataSet(filterAttribute, filterValue);
			}

			/// <summary>
			/// Process to end read tasks.
			/// </summary>
			protected override object EndRead() {
				return filterData;
			}
		}

		#endregion

		#region Hierarchy xml loader.

		/// <summary>
		///  Hierarchy Xml loader how must contain datas about a printable datas model hierarchy.
		/// This class stored datas loaded.
		/// </summary>
		private class HierarchyXmlLoaderContext {

			/// <summary>
			/// The version.
			/// </summary>
			private Version version;

			/// <summary>
			/// The printable data set context...
			/// </summary>
			private readonly PrintableDataSetContext printableDataSetContext;


			/// <summary>
			/// Constructor.
			/// </summary>
			public HierarchyXmlLoaderContext(PrintableDataSetContext myPrintableDataSetContext) {
				this.printableDataSetContext = myPrintableDataSetContext;
			}

			/// <summary>
			/// The sets the model version.
			/// </summary>
			public Version ModelVersion {
				get {
					return version;
				}
				set {
					version = value;
				}
			}

			/// <summary>
			/// The printable data set context.
			/// </summary>
			public PrintableDataSetContext MyPrintableDataSetContext {
				get {
					return this.printableDataSetContext;
				}
			}
		}

		/// <summary>
		/// This class models a printable data model hierarchy xml loader.
		/// </summary>
		private class HierarchyXmlLoader : CustomNodeReader {
			
			/// <summary>
			/// The node name.
			/// </summary>
			public const string _NodeName = "PrintableDatasModelsHierarchy";

			/// <summary>
			/// The version attribute name.
			/// </summary>
			private const string _NodeVersionAttributeName = "version";

			/// <summary>
			/// The version number which is valid for the schema version.
			/// </summary>
			private const string _ValidVersionNumber = "1.0.0.0";

			#region Validation error messages management.

			/// <summary>
			/// The function name.
			/// </summary>
			private const string _FunctionNameHierarchyXmlLoader = "HierarchyXmlLoader";

			/// <summary>
			/// The constructor parameter name.
			/// </summary>
			private const string _ParameterNameMyPrintableDataSetContext = "myPrintableDataSetContext";

			/// <summary>
			/// The error message when the version is not a valid one.
			/// </summary>
			private const string _ErrorMsgVersionValidityError =
				"{0}-{1} : This printable datas model hierarchy version is not managed : \"{2}\".";

			#endregion

			private readonly HierarchyXmlLoaderContext context;

			private readonly HierarchyModelXmlLoader modelXmlLoader;

         /// <summary>
         /// Build a new hierarchy printable data model xml loader.
         /// </summary>
			public HierarchyXmlLoader(PrintableDataSetContext myPrintableDataSetContext)
            : base(HierarchyXmlLoader._NodeName) {
				this.HasChilds = true;
				this.context = new HierarchyXmlLoaderContext(myPrintableDataSetContext);
            // A single loader handles the top-level Model elements one after another. Nested Model
            // elements get fresh loaders from ModelXmlLoaderProvider, so an outer model is not
            // overwritten while its children are read.
            this.modelXmlLoader = new HierarchyModelXmlLoader(this.context);
            StaticReaderProvider modelXmlLoaderProvider = new StaticReaderProvider(this.modelXmlLoader) {
               NodeName = HierarchyModelXmlLoader._NodeName,
               MustCheckNodeName = true,
            };
				this.RegisterChildReader(modelXmlLoaderProvider);
			}

			/// <summary>
			/// Reads the root.
			/// </summary>
			protected override void ReadRoot() {
            // The Version constructor throws on a missing or malformed version attribute. The
            // value is only stored.
            this.context.ModelVersion = new Version(base.GetAttributeValue(_NodeVersionAttributeName));
			}
		}

		/// <summary>
		/// Hierarchy model xml loader.
		/// </summary>
		private class HierarchyModelXmlLoader : CustomNodeContextualReader<HierarchyXmlLoaderContext> {

			/// <summary>
			/// The _ node name.
			/// </summary>
			public const string _NodeName = "Model";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeIdAttributeName = "id";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeTitleIdAttributeName = "titleId";

			#region providers.

			/// <summary>
			/// The model reader provider.
			/// </summary>
			private readonly ModelXmlLoaderProvider modelXmlLoaderProvider;

			#endregion
			#region Primary panel members.

			private PrintableDataSet model;

			#endregion

         /// <summary>
         /// Build a new hierarchy model xml loader.
         /// </summary>
			public HierarchyModelXmlLoader(HierarchyXmlLoaderContext myContext)
            : base(HierarchyModelXmlLoader._NodeName, myContext) {
				this.HasChilds = true;
				this.modelXmlLoaderProvider = new ModelXmlLoaderProvider(myContext);
				modelXmlLoaderProvider.NodeName = HierarchyModelXmlLoader._NodeName;
				modelXmlLoaderProvider.MustCheckNodeName = true;
				this.RegisterChildReader(modelXmlLoaderProvider);
			}

			/// <summary>
			/// Process to read root tasks.
			/// </summary>
			protected override void ReadRoot() {
				string id = base.GetAttributeValue(_NodeIdAttributeName);
				string titleId = base.GetAttributeValue(_NodeTitleIdAttributeName);
				// A missing titleId becomes an empty string, so the default group always gets a
				// non-null title.
				if (titleId == null) {
					titleId = string.Empty;
				}
				this.model = base.Context.MyPrintableDataSetContext.GetPrintableDataSet(id);

				// If the model is unknown, it must be created...
				if (this.model == null) {
					// The printable data set is created...
					this.model = new PrintableDataSet(id);
					// A model named by the hierarchy but not registered yet is created and added
					// at once. A later RegisterPrintableDataModel then reuses it through
					// StartRead, and the ContainsKey check skips the second Add.
					base.Context.MyPrintableDataSetContext.InitializePrintableDataSet(this.model); // Data model initialization...
					base.Context.MyPrintableDataSetContext.AddPrintableDataSet(this.model); // Data model registration...					
				}
				// The default root printable data group is defined...
				PrintableDataGroup defaultPrintableDataGroup = new PrintableDataGroup(id, titleId, this.model);
				defaultPrintableDataGroup.IsEnabled = true;
				this.model.DefaultRootPrintableDataGroup = defaultPrintableDataGroup;
				// This flag makes UnregisterPrintableDataModel keep the set registered.
				// ResetPrintableDataModelHierarchy clears it before each new hierarchy is read.
				this.model.InHierarchy = true;
			}

			/// <summary>
			/// Process to end read tasks.
			/// </summary>
			protected override object EndRead() {
				return model;
			}

			/// <summary>
			/// Child the end read.
			/// </summary>
			protected override void ChildEndRead(IReaderProvider readerProvider, object childEndReadData) {
				// A Model element nested in this one becomes its child. That moves the child set
				// out of the roots, and an inner model is parented before its outer model finishes
				// reading.
				base.Context.MyPrintableDataSetContext.SetPrintableDataSetParent((PrintableDataSet)childEndReadData, this.model);
			}

			#region Loader providers.

			/// <summary>
			/// The model loader provider.
			/// </summary>
			private class ModelXmlLoaderProvider : ContextualReaderProviderBase<HierarchyXmlLoaderContext> {
				private HierarchyModelXmlLoader loader;

				/// <summary>
				/// Constructor.
				/// </summary>
				public ModelXmlLoaderProvider(HierarchyXmlLoaderContext loadingContext) : base(loadingContext) {
				}

				/// <summary>
				/// Get the reader.
				/// </summary>
				public override CustomNodeReader GetReader() {
					// A new loader is built per nested Model, because each needs its own model
					// field during recursion.
					loader = new HierarchyModelXmlLoader(ReaderContext);
					return loader;
				}

				/// <summary>
				/// Release the reader.
				/// </summary>
				public override void ReleaseReader() {
					loader = null;
				}
			}
			#endregion
		}

		#endregion

		#region Properties xml loader.

		/// <summary>
		///  Properties Xml loader how must contain datas about a printable datas model properties.
		/// This class stored datas loaded.
		/// </summary>
		private class PropertiesXmlLoaderContext {
			/// <summary>
			/// The version.
			/// </summary>
			private Version version;

			/// <summary>
			/// The sets the model version.
			/// </summary>
			public Version ModelVersion {
				get {
					return version;
				}
				set {
					version = value;
				}
			}
		}

		/// <summary>
		/// This class models a printable data model properties xml loader.
		/// </summary>
		private class PropertiesXmlLoader : CustomNodeReader {
			
			/// <summary>
			/// The _ node name.
			/// </summary>
			public const string _NodeName = "PrintableDatasModelsRestriction";

			/// <summary>
			/// The version attribute name.
			/// </summary>
			private const string _NodeVersionAttributeName = "version";

			/// <summary>
			/// The version number which is valid for the schema version.
			/// </summary>
			private const string _ValidVersionNumber = "1.0.0.0";

			#region Validation error messages management.

			/// <summary>
			/// The error message when the version is not a valid one.
			/// </summary>
			private const string _ErrorMsgVersionValidityError =
				"{0}-{1} : This printable datas model properties version is not managed : \"{2}\".";

			#endregion

			private readonly PropertiesXmlLoaderContext context = new PropertiesXmlLoaderContext();

			private PrintableDataSetsProperties printableDataSetsProperties;

         /// <summary>
         /// Build a new properties printable data model xml loader.
         /// </summary>
			public PropertiesXmlLoader()
            : base(PropertiesXmlLoader._NodeName) {
            this.HasChilds = true;
            StaticReaderProvider modelXmlLoaderProvider = new StaticReaderProvider(new PropertiesModelXmlLoader(context)) {
               NodeName = PropertiesModelXmlLoader._NodeName,
               MustCheckNodeName = true,
            };
            this.RegisterChildReader(modelXmlLoaderProvider);

            StaticReaderProvider modelElementsXmlLoaderProvider = new StaticReaderProvider(new PropertiesModelElementsXmlLoader(context)) {
               NodeName = PropertiesModelElementsXmlLoader._NodeName,
               MustCheckNodeName = true,
            };
            this.RegisterChildReader(modelElementsXmlLoaderProvider);
			}

			/// <summary>
			/// Process to start read tasks.
			/// </summary>
			protected override void StartRead() {
				// Each read starts a new dictionary, so entries from one file never reach the
				// result of another.
				printableDataSetsProperties = new PrintableDataSetsProperties();
			}

			/// <summary>
			/// Reads the root.
			/// </summary>
			protected override void ReadRoot() {
            this.context.ModelVersion = new Version(GetAttributeValue(_NodeVersionAttributeName));
			}

			/// <summary>
			/// Process to end read tasks.
			/// </summary>
			protected override object EndRead() {
				return printableDataSetsProperties;
			}

			/// <summary>
			/// Child the end read.
			/// </summary>
			protected override void ChildEndRead(IReaderProvider readerProvider, object childEndReadData) {
				PrintableDataSetProperties printableDataSetProperties = (PrintableDataSetProperties)childEndReadData;
				// Dictionary.Add throws on a model id seen twice in one file. That includes a
				// model listed under both DisabledModel and DisabledModelElements.
				this.printableDataSetsProperties.Add(printableDataSetProperties.PrintableDataSetId, printableDataSetProperties);
			}
		}

		/// <summary>
		/// Printable data model xml loader.
		/// </summary>
		private class PropertiesModelXmlLoader : CustomNodeContextualReader<PropertiesXmlLoaderContext> {
			
			/// <summary>
			/// The _ node name.
			/// </summary>
			public const string _NodeName = "DisabledModel";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeModelIdAttributeName = "modelId";

			#region primary element members

			private PrintableDataSetProperties printableDataSetProperties;

			#endregion

			/// <summary>
			/// Constructor.
			/// </summary>
			public PropertiesModelXmlLoader(PropertiesXmlLoaderContext myContext) :
				base(_NodeName, myContext) {
			}

			/// <summary>
			/// Process to read root tasks.
			/// </summary>
			protected override void ReadRoot() {
				string modelId = GetAttributeValue(_NodeModelIdAttributeName);
				printableDataSetProperties = new PrintableDataSetProperties(modelId);
				// A DisabledModel entry disables the whole set and carries no element entries.
				printableDataSetProperties.IsEnabled = false;
			}

			/// <summary>
			/// Process to end read tasks.
			/// </summary>
			protected override object EndRead() {
				return printableDataSetProperties;
			}
		}

		/// <summary>
		/// Printable data model elements xml loader.
		/// </summary>
		private class PropertiesModelElementsXmlLoader : CustomNodeContextualReader<PropertiesXmlLoaderContext> {
			
			/// <summary>
			/// The _ node name.
			/// </summary>
			public const string _NodeName = "DisabledModelElements";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeModelIdAttributeName = "modelId";

			#region primary element members

			private PrintableDataSetProperties printableDataSetProperties;

			#endregion

			/// <summary>
			/// Constructor.
			/// </summary>
			public PropertiesModelElementsXmlLoader(PropertiesXmlLoaderContext myContext) :
				base(_NodeName, myContext) {
				this.HasChilds = true;
				StaticReaderProvider modelElementXmlLoaderProvider =
					new StaticReaderProvider(new PropertiesModelElementXmlLoader(myContext));
				modelElementXmlLoaderProvider.NodeName = PropertiesModelElementXmlLoader._NodeName;
				modelElementXmlLoaderProvider.MustCheckNodeName = true;
				this.RegisterChildReader(modelElementXmlLoaderProvider);
			}

			/// <summary>
			/// Process to read root tasks.
			/// </summary>
			protected override void ReadRoot() {
				string modelId = GetAttributeValue(_NodeModelIdAttributeName);
				printableDataSetProperties = new PrintableDataSetProperties(modelId);
				// The set itself stays enabled here. Only the elements listed below it are
				// disabled.
				printableDataSetProperties.IsEnabled = true;
			}

			/// <summary>
			/// Process to child end read tasks.
			/// </summary>
			protected override void ChildEndRead(IReaderProvider readerProvider, object childEndReadData) {
				// The child loader returns the bare element id string, not a properties object.
				string printableDataElementId = (string)childEndReadData;
				PrintableDataElementProperties printableDataElementProperties =
					new PrintableDataElementProperties(printableDataElementId);
				printableDataElementProperties.IsEnabled = false;
				// A duplicate elementId under the same model throws ArgumentException.
				printableDataSetProperties.Add(printableDataElementId, printableDataElementProperties);
			}

			/// <summary>
			/// Process to end read tasks.
			/// </summary>
			protected override object EndRead() {
				return printableDataSetProperties;
			}
		}

		/// <summary>
		/// Printable data model element xml loader.
		/// </summary>
		private class PropertiesModelElementXmlLoader : CustomNodeContextualReader<PropertiesXmlLoaderContext> {
			
			/// <summary>
			/// The _ node name.
			/// </summary>
			public const string _NodeName = "DisabledElement";

			/// <summary>
			/// The attribute name.
			/// </summary>
			private const string _NodeElementIdAttributeName = "elementId";

			#region primary element members

			private string printableDataElementId;

			#endregion

			/// <summary>
			/// Constructor.
			/// </summary>
			public PropertiesModelElementXmlLoader(PropertiesXmlLoaderContext myContext) :
				base(_NodeName, myContext) {
			}

			/// <summary>
			/// Process to read root tasks.
			/// </summary>
			protected override void ReadRoot() {
				// A missing elementId attribute passes its value from GetAttributeValue to the
				// parent unchecked, and the parent uses it as a dictionary key.
				printableDataElementId = GetAttributeValue(_NodeElementIdAttributeName);
			}

			/// <summary>
			/// Process to end read tasks.
			/// </summary>
			protected override object EndRead() {
				return printableDataElementId;
			}
		}

		#endregion
	}
}
