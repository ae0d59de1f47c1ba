/*
 * Declares the port through which other elements register printable data models under a context
 * id, remove them, load the shared hierarchy and property descriptions, and switch the active
 * context. Manager implements it by passing each call to a PrintableDataSetContextManager.
 */
using ArchitectureLayer.Architecture;
using SYSATIX.PrintManager ;
using SYSATIX.PrintManager.Services;

namespace SYSATIX.PrintManager.Architecture
{
    public interface IPrintManagerPort : IFunctionalPort
    {
        void RegisterPrintableDataModelFromFile(string theModelId, IDataToPrintProvider theProvider, string theDescriptionFile, string contextId);
        void RegisterPrintableDataModelFromBuffer(string theModelId, IDataToPrintProvider theProvider, string theDescriptionBuffer, string contextId);
        void RegisterPrintableDataModelFromBuffer(string moduleId, string theModelId, IDataToPrintProvider theProvider, string theDescriptionBufferFilePath, string contextId);
        void UnregisterPrintableDataModel(string theModelId);
        void UnregisterPrintableDataModel(string theModelId, string contextId);
        void SetPrintableDataHierarchy(string thePrintableDataHierarchyDescriptionFile);
        void AddPrintableDataPropertiesFromFile(string thePrintableDataPropertiesDescriptionFile);
        void AddPrintableDataPropertiesFromBuffer(string thePrintableDataPropertiesDescriptionBuffer);
        /// <summary>
        /// Contexts form a stack: activating one pushes it, and restoring returns to the context
        /// activated before it.
        /// </summary>
        void ActivateContext(string contextId);
        void RestorePreviousContext();
    }
}
