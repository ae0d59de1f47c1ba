/*
 * Keeps printable data set contexts by id, together with a stack that records the order in which
 * they were activated; the context on top is the one that prints. Construction creates and
 * activates the Default context. Register calls create a missing context on demand without
 * activating it, while unregister, hierarchy and property calls reach one or all of the stored
 * contexts. The hierarchy file path is remembered so that contexts created later also get it, but
 * property descriptions reach only the contexts that exist at the time. GetDataToPrint asks the
 * top context for its output.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ArchitectureLayer.Architecture;


namespace SYSATIX.PrintManager.Services
{
	public class PrintableDataSetContextManager
	{
		// this value is just based on a guess about the our organization needs
		// we can then consider that the stack won't need to be resized often, so that is should be effcient enough
		private const int _ActivatedContextsDefaultSize = 5;

		/// <summary>
		/// Contexts by id; the ids on the activation stack are looked up here.
		/// </summary>
		private readonly Dictionary<string, PrintableDataSetContext> printableDataSetContexts = new Dictionary<string, PrintableDataSetContext>();

		// this stack correspond to a trace of contexts that were active in the way that they have been activated
		// we consider this stack as a stack of "previous activate contexts", so it will be easy to go back to previous contexts
		private readonly Stack<string> activatedContexts = new Stack<string>(_ActivatedContextsDefaultSize);

		/// <summary>
		/// Passed unchanged to each context this manager creates, as is owner below.
		/// </summary>
		private readonly IKernel kernel;

		private readonly IArchitectureElement owner;

		// this value is used to stored the hierarchy of printable datas
		// this value is stored in these manager to ensure that this hierarchy will be loaded even for contexts added after the loading of the hierarchy
		private string printableDataModelsHierarchyFile;

		public const string _GetDataToPrintReturnXmlDataToPrintElementName = "DataToPrint";

		private const string _GetDataToPrintEmptyReturnXmlFormat =
			@"<GetDatasToPrintRet/>";


		/// <summary>
		/// Id of the context created and activated at construction. It stays at the bottom of the
		/// activation stack, because RestorePreviousContext never pops the last entry.
		/// </summary>
		public const string _DefaultContextId = "Default";


		protected const string _FunctionNamePrintableDataSetContextManager = "PrintableDataSetContextManager";
		protected const string _FunctionNameRegisterPrintableDataModelFromFile = "RegisterPrintableDataModelFromFile";
		protected const string _FunctionNameRegisterPrintableDataModelFromBuffer = "RegisterPrintableDataModelFromBuffer";
		protected const string _FunctionNameUnregisterPrintableDataModel = "UnregisterPrintableDataModel";
		protected const string _FunctionNameSetPrintableDataModelHierarchy = "SetPrintableDataModelHierarchy";
		protected const string _FunctionNameAddPrintableDataModelPropertiesFromFile = "AddPrintableDataModelPropertiesFromFile";
		protected const string _FunctionNameAddPrintableDataModelPropertiesFromBuffer = "AddPrintableDataModelPropertiesFromBuffer";
		protected const string _FunctionNameAddPrintableDataModelProperties = "AddPrintableDataModelProperties";
		protected const string _FunctionNameAddPrintableDataSetContext = "AddPrintableDataSetContext";
		protected const string _FunctionNameRemovePrintableDataSetContext = "RemovePrintableDataSetContext";
		protected const string _FunctionNameActivatedContext = "ActivatedContext";
		protected const string _FunctionNameActivateContext = "ActivateContext";
		protected const string _FunctionNameRestorePreviousContext = "RestorePreviousContext";
		protected const string _FunctionNameGetDataToPrint = "GetDataToPrint";

		protected const string _ParameterNameMyOwner = "myOwner";
		protected const string _ParameterNameMyKernel = "myKernel";
		protected const string _ParameterNameModelId = "modelId";
		protected const string _ParameterNameContextId = "contextId";
		protected const string _ParameterNameOwner = "owner";
		protected const string _ParameterNameDescriptionFilePath = "descriptionFilePath";
		protected const string _ParameterNamePrintableDataSetContext = "printableDataSetContext";

		protected const string _ErrorMsgNullParameter = "{0}-{1} : null is not allowed for parameter : \"{2}\".";
		protected const string _ErrorMsgNullOrEmptyParameter = "{0}-{1} : null or empty value is not allowed for parameter : \"{2}\".";

		protected const string _ErrorMsgPrintableDataSetIdAlreadyRegistered =
			"{0}-{1} : a printable data set with this id is already registered : \"{2}\".";

		protected const string _ErrorMsgUnknownPrintableDataSetContext = "{0}-{1} : this printable data set context is unknown: \"{2}\".";

		protected const string _ErrorMsgPrintableDataSetContextAlreadyActive = "{0}-{1} : this printable data set context is already active : \"{2}\".";

		protected const string _ErrorMsgNoMoreActivatedPrintableDataSetContext =
			"{0}-{1} : there is no more printable data set context to restore.";

		public PrintableDataSetContextManager( IArchitectureElement myOwner, IKernel myKernel )
		{
			owner = myOwner;
			kernel = myKernel;

			// Default is added before it is activated because ActivateContext ignores ids that are
			// not yet in the dictionary.
			var defaultPrintableDataSetContext = new PrintableDataSetContext( _DefaultContextId, owner, kernel );
			AddPrintableDataSetContext( defaultPrintableDataSetContext );
			ActivateContext( _DefaultContextId );
		}

		/// <summary>
		/// Adds the printable data set context.
		/// </summary>
		/// <param name="printableDataSetContext">The printable data set context.</param>
		private void AddPrintableDataSetContext( PrintableDataSetContext printableDataSetContext )
		{
			// Dictionary.Add throws ArgumentException on a duplicate ContextId. The register
			// methods avoid that by checking with TryGetValue first.
			printableDataSetContexts.Add( printableDataSetContext.ContextId, printableDataSetContext );

			// A hierarchy set before this context existed is applied now, so late contexts match
			// the earlier ones.
			if ( printableDataModelsHierarchyFile != null )
			{
				printableDataSetContext.SetPrintableDataModelHierarchy( printableDataModelsHierarchyFile );
			}
		}

		private void RemovePrintableDataSetContext( string contextId )
		{
			printableDataSetContexts.Remove( contextId );
		}

		public void RegisterPrintableDataModelFromFile( string modelId, IDataToPrintProvider myOwner, string descriptionFilePath, string contextId )
		{
			PrintableDataSetContext printableDataSetContext;
			// A missing context is created and added here, and gets the stored hierarchy, but it
			// is not pushed on the activation stack.
			if ( !printableDataSetContexts.TryGetValue( contextId, out printableDataSetContext ) )
			{
				printableDataSetContext = new PrintableDataSetContext( contextId, owner, kernel );
				AddPrintableDataSetContext( printableDataSetContext );
			}
			printableDataSetContext.RegisterPrintableDataModelFromFile( modelId, myOwner, descriptionFilePath );
		}

		public void RegisterPrintableDataModelFromBuffer( string modelId, IDataToPrintProvider myOwner, string descriptionFileBuffer, string contextId )
		{
			PrintableDataSetContext printableDataSetContext;
			if ( !printableDataSetContexts.TryGetValue( contextId, out printableDataSetContext ) )
			{
				printableDataSetContext = new PrintableDataSetContext( contextId, owner, kernel );
				AddPrintableDataSetContext( printableDataSetContext );
			}
			printableDataSetContext.RegisterPrintableDataModelFromBuffer( modelId, myOwner, descriptionFileBuffer );
		}

		/// <summary>
		/// Same find-or-create step, with moduleId passed on to the context along with a file path
		/// rather than a buffer.
		/// </summary>
		public void RegisterPrintableDataModelFromBuffer( string moduleId, string modelId, IDataToPrintProvider myOwner, string descriptionFileBufferFilePath, string contextId )
		{
			PrintableDataSetContext printableDataSetContext;
			if ( !printableDataSetContexts.TryGetValue( contextId, out printableDataSetContext ) )
			{
				printableDataSetContext = new PrintableDataSetContext( contextId, owner, kernel );
				AddPrintableDataSetContext( printableDataSetContext );
			}
			printableDataSetContext.RegisterPrintableDataModelFromBuffer( moduleId, modelId, myOwner, descriptionFileBufferFilePath );
		}

		public void UnregisterPrintableDataModel( string modelId )
		{
			// Only contexts reporting the model are touched, so a model id held nowhere leaves
			// everything unchanged.
			foreach ( PrintableDataSetContext printableDataSetContext in printableDataSetContexts.Values )
			{
				if ( printableDataSetContext.HasPrintableDataModel( modelId ) )
				{
					UnregisterPrintableDataModel( modelId, printableDataSetContext.ContextId );
				}
			}
		}

		public void UnregisterPrintableDataModel( string modelId, string contextId )
		{
			// The indexer throws KeyNotFoundException for an unknown contextId. The register
			// methods, by contrast, create the context.
			printableDataSetContexts[contextId].UnregisterPrintableDataModel( modelId );
		}

		public void SetPrintableDataModelHierarchy( string descriptionFilePath )
		{
			// Existing contexts get the hierarchy first, and the path is then stored for
			// AddPrintableDataSetContext to apply to contexts added later. A second call replaces
			// the stored path.
			foreach ( PrintableDataSetContext printableDataSetContext in printableDataSetContexts.Values )
			{
				printableDataSetContext.SetPrintableDataModelHierarchy( descriptionFilePath );
			}

			printableDataModelsHierarchyFile = descriptionFilePath;
		}

		public void AddPrintableDataModelPropertiesFromFile( string descriptionFilePath )
		{
			// Not stored, so a context created later by a register call lacks these properties;
			// the buffer variant below behaves the same way.
			foreach ( PrintableDataSetContext printableDataSetContext in printableDataSetContexts.Values )
			{
				printableDataSetContext.AddPrintableDataModelPropertiesFromFile( descriptionFilePath );
			}
		}

		public void AddPrintableDataModelPropertiesFromBuffer( string descriptionBuffer )
		{
			foreach ( PrintableDataSetContext printableDataSetContext in printableDataSetContexts.Values )
			{
				printableDataSetContext.AddPrintableDataModelPropertiesFromBuffer( descriptionBuffer );
			}
		}

		public PrintableDataSetContext ActivatedContext
		{
			get
			{
				PrintableDataSetContext activatedPrintableDataSetContext = null;
				// The stack is empty only before the constructor's ActivateContext call.
				// Afterwards it always holds at least one id.
				if ( activatedContexts.Count > 0 )
				{
					activatedPrintableDataSetContext = printableDataSetContexts[activatedContexts.Peek()];
				}
				return activatedPrintableDataSetContext;
			}
		}

		public void ActivateContext( string contextId )
		{
			// An unknown id is ignored silently. A known id is pushed even if it is already on
			// top, so activating A twice needs two restores to leave A: Default, A, A becomes
			// Default, A after one restore.
			if ( printableDataSetContexts.ContainsKey( contextId ) )
			{
				activatedContexts.Push( contextId );
			}
		}

		public void RestorePreviousContext()
		{
			// Keeps the bottom entry, so restoring past it leaves that first context, Default,
			// active.
			if (activatedContexts.Count > 1)
			{
				activatedContexts.Pop();
			}
		}

		public string GetDataToPrint()
		{
			// Fallback returned when no context is active.
			string datasToPrint = _GetDataToPrintEmptyReturnXmlFormat;

			if ( ActivatedContext != null )
			{
				// Repeats the lookup ActivatedContext performs, then asks the top context for its
				// output.
				datasToPrint = printableDataSetContexts[activatedContexts.Peek()].GetDataToPrint();
			}

			return datasToPrint;
		}
	}
}
