/*
 * Asynchronous service that reports, as a small XML element, whether the activated printable data
 * context has anything printable. BeforeRun resets the flag, OnRun scans the context's root sets
 * and sets it, and AfterRun formats it. The three must run in that order for each execution.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using System.Collections.Generic;
using System.Globalization;

namespace SYSATIX.PrintManager.Services
{
    [DefaultServiceAttribute(true)]
    internal class HasPrintableDataService : AsynchronousService
    {
        public const string
            _ServiceId="HasPrintableDataAsynchronousService";
        
        private const string
            _ReturnedXmlStringFormat="<HasPrintableDatasRet hasPrintableDatas=\"{0}\"/>";

        private readonly PrintableDataSetContextManager printableDataSetContextManager;
        
        private const string
            _FunctionNameHasPrintableDataService="HasPrintableDataService",
            
            _ParameterNameMyPrintableDataSetManager="myPrintableDataSetManager",
            _ParameterNameMyServiceOwner="myServiceOwner",
            _ErrorMsgNullParameter="{0}-{1} : null is not allowed for parameter : \"{2}\".";

        private bool hasPrintableDatas;

        public HasPrintableDataService(PrintableDataSetContextManager myPrintableDataSetContextManager, IServiceOwner myServiceOwner):base(_ServiceId, myServiceOwner)
        {
            printableDataSetContextManager=myPrintableDataSetContextManager;
        }
        
        public override bool BeforeRun(params object[] arguments)
        {
            // Reset on each run so that a true result from an earlier run cannot carry into this
            // one.
            hasPrintableDatas=false;
            return true;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // A bool formats as "True" or "False", giving for example <HasPrintableDatasRet
            // hasPrintableDatas="True"/>; the interrupted flag is not consulted.
            return new object[] {string.Format(CultureInfo.InvariantCulture, _ReturnedXmlStringFormat, hasPrintableDatas)};
        }

        protected override void OnRun(params object[] arguments)
        {
            PrintableDataSetContext context=printableDataSetContextManager.ActivatedContext;

            // Without an activated context the flag stays false.
            if(context!=null)
            {
                IList<PrintableDataSet> printableDataSetList=context.RootPrintableDataSetList;

                int nbSets=printableDataSetList.Count;

                for(int set=0; set<nbSets;++set)
                {
                    // HasPrintableDatas recurses into child sets, so one hit anywhere below a root
                    // set is enough and the scan stops there.
                    if(printableDataSetList[set].HasPrintableDatas)
                    {
                        hasPrintableDatas=true;
                        break;
                    }
                }
            }
        }
    }
}
