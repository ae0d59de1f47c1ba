using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using ArchitectureLayer.Architecture;
using DD.FM.Architecture;
using GUIManager.Architecture;
using SYSATIX.PrintManager.Architecture;
using SYSATIX.PrintManager.Services;
using SYSATIX.PrintManager.Tools;

namespace SYSATIX.PrintManager.Tests
{
	/// <summary>
	/// Does the host's part, as the program joins the brick: kernel, functions manager, context, GUI manager.
	/// </summary>
	internal sealed class BrickHost
	{
		public readonly Kernel Kernel = new Kernel("TestDomain");

		public readonly FunctionsManagerBrick FunctionsManager = new FunctionsManagerBrick();

		public readonly GUIManagerStandIn GuiManager = new GUIManagerStandIn();

		public readonly PrintManagerBrick Brick = new PrintManagerBrick();

		/// <summary>
		/// What the provider functions received: "providerId:dataSourceId" and each filter as "attribute=value".
		/// </summary>
		public readonly List<string> ProviderCalls = new List<string>();

		public BrickHost(string contextXml = null)
		{
			// Registered under the kernel's domain id before the brick loads, so the functions
			// manager already exists when the brick is loaded.
			Kernel.ElementsProvider.Register(Kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions", FunctionsManager);
			Brick.Load(Kernel, "PrintManager", new XmlDocument());
			XmlDocument context = new XmlDocument();
			// Without a context string, the default Data/context.xml is loaded. A given string is
			// parsed as is, so an invalid one fails here or in LoadContext.
			context.LoadXml(contextXml ?? File.ReadAllText(DataPath("context.xml")));
			Brick.LoadContext(context.DocumentElement);
			Brick.guiManagerPort = GuiManager;
			Brick.Initialize();
		}

		public IPrintManagerPort Port
		{
			get
			{
				return Brick.printManagerPort;
			}
		}

		/// <summary>
		/// The context manager that PrintManagerScreen selects data through.
		/// </summary>
		public PrintableDataSetContextManager Screen
		{
			get
			{
				return (PrintableDataSetContextManager)GuiManager.FunctionalProperties["PrintManagerScreen"]["PrintableDataSetContextManager"];
			}
		}

		public object[] Run(string serviceId)
		{
			return Brick.GetService(serviceId).Execute();
		}

		public bool HasPrintableData()
		{
			// Only this exact reply counts as true. Any other text, even one formatted
			// differently, reads as false.
			return (string)Run("HasPrintableDataAsynchronousService")[0] == "<HasPrintableDatasRet hasPrintableDatas=\"True\"/>";
		}

		public string Documentation()
		{
			return (string)Run("GetDocumentation")[0];
		}

		/// <summary>
		/// The sources of the data that GetDocumentation returns, in order.
		/// </summary>
		public string[] Printed()
		{
			XmlDocument documentation = new XmlDocument();
			documentation.LoadXml(Documentation());
			// Sorted by source, so tests compare against fixed arrays whatever order the data come
			// out in. If nothing is selected, the array is empty.
			return documentation.SelectNodes("/GetDatasToPrintRet/DataToPrint/Data/@source").Cast<XmlNode>().Select(source => source.Value).OrderBy(source => source).ToArray();
		}

		/// <summary>
		/// A client's provider whose function for providerId returns &lt;Data source="dataSourceId"/&gt;.
		/// </summary>
		public DataToPrintProvider Provider(string providerId = "P")
		{
			DataToPrintProvider provider = new DataToPrintProvider();
			// Each call is recorded before the datum is returned. For example, provider "P",
			// source "A.1" and the filter year/2026 record "P:A.1" then "year=2026", and return
			// <Data source="A.1"/>.
			provider.RegisterProvider(providerId, (title, dataSourceId, representationId, filterSettings) =>
			{
				ProviderCalls.Add(providerId + ":" + dataSourceId);
				foreach (KeyValuePair<string, string> filter in filterSettings)
				{
					ProviderCalls.Add(filter.Key + "=" + filter.Value);
				}
				return "<Data source=\"" + dataSourceId + "\"/>";
			});
			return provider;
		}

		/// <summary>
		/// The element of this id under the activated context's root data sets, as the screen sees it.
		/// </summary>
		public PrintableDataElement Element(string elementId)
		{
			// Returns the first match in list order, searching each tree depth first, or null if
			// no element has this id.
			foreach (PrintableDataSet printableDataSet in Screen.ActivatedContext.RootPrintableDataSetList)
			{
				PrintableDataElement found = Find(printableDataSet.RootPrintableDataElement, elementId);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private static PrintableDataElement Find(PrintableDataElement element, string elementId)
		{
			// A null element ends the branch. An element with the id is returned before its
			// children are searched.
			if (element == null || element.Id == elementId)
			{
				return element;
			}
			foreach (PrintableDataElement child in element.Childs)
			{
				PrintableDataElement found = Find(child, elementId);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static string DataPath(string fileName)
		{
			return Path.Combine(AppContext.BaseDirectory, "Data", fileName);
		}

		/// <summary>
		/// A model buffer: one group of this id holding the given PrintableData elements.
		/// </summary>
		public static string Model(string groupId, string printableDatas)
		{
			// Ids and content are joined in without escaping, so they must hold no quotes or
			// markup that would break the XML.
			return "<PrintableDatasModel version=\"1.0.0.0\"><PrintableDatasGroup id=\"" + groupId + "\">" + printableDatas + "</PrintableDatasGroup></PrintableDatasModel>";
		}

		/// <summary>
		/// A PrintableData of provider P whose data source is its id.
		/// </summary>
		public static string Datum(string id, bool defaultSelected = false, string content = "")
		{
			// The provider is always P and the data source is always the id, so Printed() reports
			// these ids.
			return "<PrintableData id=\"" + id + "\" providerId=\"P\" dataSourceId=\"" + id + "\" defaultSelected=\"" + (defaultSelected ? "true" : "false") + "\">" + content + "</PrintableData>";
		}
	}
}
