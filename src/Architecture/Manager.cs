/*
 * Exposes the print manager port by passing every call straight to a single
 * PrintableDataSetContextManager, with no checks or logic of its own. That context manager is
 * built in the constructor and from then on holds all the state: the contexts, their models, the
 * hierarchy file and the stack of active contexts. The same instance is reachable inside the
 * assembly through MyPrintableDataSetContextManager, so services built on it see the state changed
 * through this port.
 */
using ArchitectureLayer.Services;
using SYSATIX.PrintManager.Services;
using ArchitectureLayer.Architecture;

namespace SYSATIX.PrintManager.Architecture
{
    public class Manager : FunctionalPort, IPrintManagerPort
    {
        protected const string _FunctionNameManager = "Manager";

        protected const string _ParameterNameMyKernel = "myKernel";

        protected const string _ParameterNameMyOwner = "myOwner";

        protected const string _ErrorMsgNullParameter = "{0}-{1} : null is not allowed for parameter : \"{2}\".";

        private readonly PrintableDataSetContextManager printableDataSetContextManager;


        public Manager(IArchitectureElement myOwner, IKernel myKernel)
            : base(myOwner)
        {
            // The context manager gets myOwner as its owner, not this Manager. Building it also
            // creates and activates the Default context, so a context is active from the moment
            // the port exists.
            printableDataSetContextManager = new PrintableDataSetContextManager(myOwner, myKernel);
        }

        internal PrintableDataSetContextManager MyPrintableDataSetContextManager
        {
            get
            {
                return printableDataSetContextManager;
            }
        }

        protected override void DoRelease()
        {
        }

        /// <summary>
        /// An unknown contextId creates that context on the fly but does not activate it, so call
        /// ActivateContext afterwards to print from it.
        /// </summary>
        public void RegisterPrintableDataModelFromFile(string theModelId, IDataToPrintProvider theProvider, string theDescriptionFile, string contextId)
        {
            MyPrintableDataSetContextManager.RegisterPrintableDataModelFromFile(theModelId, theProvider, theDescriptionFile, contextId);
        }

        public void RegisterPrintableDataModelFromBuffer(string theModelId, IDataToPrintProvider theProvider, string theDescriptionBuffer, string contextId)
        {
            MyPrintableDataSetContextManager.RegisterPrintableDataModelFromBuffer(theModelId, theProvider, theDescriptionBuffer, contextId);
        }

        public void RegisterPrintableDataModelFromBuffer(string moduleId, string theModelId, IDataToPrintProvider theProvider, string theDescriptionBufferFilePath, string contextId)
        {
            MyPrintableDataSetContextManager.RegisterPrintableDataModelFromBuffer(moduleId, theModelId, theProvider, theDescriptionBufferFilePath, contextId);
        }

        /// <summary>
        /// Removes the model from every context that holds it, and does nothing if none does.
        /// </summary>
        public void UnregisterPrintableDataModel(string theModelId)
        {
            MyPrintableDataSetContextManager.UnregisterPrintableDataModel(theModelId);
        }

        /// <summary>
        /// Throws KeyNotFoundException if contextId was never created, because the context manager
        /// indexes its dictionary directly.
        /// </summary>
        public void UnregisterPrintableDataModel(string theModelId, string contextId)
        {
            MyPrintableDataSetContextManager.UnregisterPrintableDataModel(theModelId, contextId);
        }

        /// <summary>
        /// Applied to all existing contexts and also kept, so contexts created later receive the
        /// same hierarchy.
        /// </summary>
        public void SetPrintableDataHierarchy(string thePrintableDataHierarchyDescriptionFile)
        {
            MyPrintableDataSetContextManager.SetPrintableDataModelHierarchy(thePrintableDataHierarchyDescriptionFile);
        }

        public void AddPrintableDataPropertiesFromFile(string thePrintableDataPropertiesDescriptionFile)
        {
            // Properties reach only the contexts that exist at this moment. A context created
            // later by a register call does not receive them.
            MyPrintableDataSetContextManager.AddPrintableDataModelPropertiesFromFile(thePrintableDataPropertiesDescriptionFile);
        }

        public void AddPrintableDataPropertiesFromBuffer(string thePrintableDataPropertiesDescriptionBuffer)
        {
            MyPrintableDataSetContextManager.AddPrintableDataModelPropertiesFromBuffer(thePrintableDataPropertiesDescriptionBuffer);
        }

        /// <summary>
        /// An unknown contextId is ignored, and the active context stays as it was.
        /// </summary>
        public void ActivateContext(string contextId)
        {
            MyPrintableDataSetContextManager.ActivateContext(contextId);
        }

        /// <summary>
        /// The first activated context, Default, is never popped, so repeated calls stop there.
        /// </summary>
        public void RestorePreviousContext()
        {
            MyPrintableDataSetContextManager.RestorePreviousContext();
        }
    }
}
