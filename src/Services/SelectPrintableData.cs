/*
 * Asynchronous service that, when run, opens the PrintManagerScreen dialog through a functions
 * provider. It ignores its arguments and returns an empty result.
 */
using DD.FM.Architecture;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using Tools;
using SYSATIX.PrintManager.Architecture;


namespace SYSATIX.PrintManager.Services
{
    public class SelectPrintableData : AsynchronousService
    {
        public const string _FunctionModelId = "SelectPrintableData";

        public const string _ServiceId = "SelectPrintableData" ;

        private IFunctionsProvider functionsManager ;

        public SelectPrintableData(IArchitectureElement serviceOwner)
            : base(_ServiceId, (IServiceOwner)serviceOwner)
        {

        }

        /// <summary>
        /// OnRun dereferences this provider, so it must be set before the service runs.
        /// PrintManagerBrick sets it in Initializing.
        /// </summary>
        public void SetFunctionsManager(IFunctionsProvider functionsManager)
        {
            this.functionsManager = functionsManager;
        }

        public override bool BeforeRun(params object[] arguments)
        {
            return true;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] { };
        }

        protected override void OnRun(params object[] arguments)
        {
            // Passes an empty argument array to the dialog.
            functionsManager.DisplayComplexDialogBox("PrintManagerScreen", new object[0]);
        }
    }
}
