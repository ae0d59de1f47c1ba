// The host's part: a kernel with the functions manager, the PrintManager brick loaded with its context and
// connected to a GUI manager; then a client module registers a model and runs the brick's three services.
using System;
using System.IO;
using System.Xml;

using ArchitectureLayer.Architecture;
using DD.FM.Architecture;
using GUIManager.Architecture;
using SYSATIX.PrintManager.Architecture;
using SYSATIX.PrintManager.Services;
using SYSATIX.PrintManager.Tools;

Kernel kernel = new Kernel("ExampleDomain");
kernel.ElementsProvider.Register(kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions", new FunctionsManagerBrick());

PrintManagerBrick brick = new PrintManagerBrick();
brick.Load(kernel, "PrintManager", new XmlDocument());
XmlDocument context = new XmlDocument();
context.Load(Path.Combine(AppContext.BaseDirectory, "context.xml"));
brick.LoadContext(context.DocumentElement);
brick.guiManagerPort = new GUIManagerStandIn();
brick.Initialize();

DataToPrintProvider provider = new DataToPrintProvider();
provider.RegisterProvider("Invoices", (title, dataSourceId, representationId, filterSettings) =>
	"<Table source=\"" + dataSourceId + "\" representation=\"" + representationId + "\"/>");
brick.printManagerPort.RegisterPrintableDataModelFromFile("Invoices", provider, Path.Combine(AppContext.BaseDirectory, "model.xml"), PrintableDataSetContextManager._DefaultContextId);

foreach (string serviceId in new string[] { "HasPrintableDataAsynchronousService", "SelectPrintableData", "GetDocumentation" })
{
	Console.WriteLine(serviceId + " returns: " + string.Join(" ", brick.GetService(serviceId).Execute()));
}
