/*
 * Synchronous service, registered under the name "GetDocumentation", that returns the context
 * manager's print output each time it executes.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace SYSATIX.PrintManager.Services
{
    [DefaultServiceAttribute(true)]
    internal class GetDataToPrintService : SynchronousService
    {
        protected readonly PrintableDataSetContextManager printableDataSetContextManager;
        
        protected const string
            _FunctionNameGetDataToPrintService="GetDataToPrintService",
            
            _ParameterNameMyPrintableDataSetManager="myPrintableDataSetManager",
            _ParameterNameMyServiceOwner="myServiceOwner",
            _ErrorMsgNullParameter="{0}-{1} : null is not allowed for parameter : \"{2}\".";

        /// <summary>
        /// The context manager is stored as given; a null one only fails once DoExecute runs.
        /// </summary>
        public GetDataToPrintService(PrintableDataSetContextManager myPrintableDataSetContextManager, IServiceOwner myServiceOwner):base("GetDocumentation", myServiceOwner)
        {
            printableDataSetContextManager=myPrintableDataSetContextManager;
        }

        /// <summary>
        /// Arguments are ignored; the result is a one-element array holding the string built by the
        /// context manager.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] {printableDataSetContextManager.GetDataToPrint()};
        }
    }
}
