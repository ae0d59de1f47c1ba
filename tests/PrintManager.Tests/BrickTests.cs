using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;

using DD.FM.Architecture;
using Xunit;

namespace SYSATIX.PrintManager.Tests
{
	public class BrickTests
	{
		[Fact]
		public void LoadedBrickGivesItsViewsAndScreenToTheGuiManagerAndRunsItsThreeServices()
		{
			BrickHost host = new BrickHost();

			// Assert.Single fails on zero or several views, so the GUI manager must have received
			// the text of Data/views.xml exactly once.
			Assert.Equal(File.ReadAllText(BrickHost.DataPath("views.xml")), Assert.Single(host.GuiManager.Views));
			// With no model registered, the asynchronous service must not answer
			// hasPrintableDatas="True". HasPrintableData compares the whole returned string
			// literally, so any other wording also counts as false.
			Assert.False(host.HasPrintableData());

			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Default");

			Assert.True(host.Screen.ActivatedContext.HasPrintableDataModel("A"));
			Assert.True(host.HasPrintableData());
			Assert.Empty(host.Run("SelectPrintableData"));
			Assert.Equal(new[] { "PrintManagerScreen" }, ((FunctionsProvider)host.FunctionsManager.functionsProvider).DisplayedScreens);

			// the returned document carries its stylesheet, which turns it into an HTML page of the data
			XmlDocument documentation = new XmlDocument();
			documentation.LoadXml(host.Documentation());
			XmlNamespaceManager namespaces = new XmlNamespaceManager(documentation.NameTable);
			namespaces.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
			XslCompiledTransform stylesheet = new XslCompiledTransform();
			// The stylesheet element is found anywhere in the returned document through the XSLT
			// namespace, and it is then applied to that same whole document.
			stylesheet.Load(new XmlNodeReader(documentation.SelectSingleNode("//xsl:stylesheet", namespaces)));
			StringWriter html = new StringWriter();
			stylesheet.Transform(documentation, null, html);
			// Whitespace between tags is removed before comparing, so only the structure counts,
			// with the single datum A.1 wrapped in div, body and html.
			Assert.Equal("<html><body><div><Data source=\"A.1\"></Data></div></body></html>", Regex.Replace(html.ToString(), @">\s+<", "><").Trim());
		}

		[Fact]
		public void ContextWithoutUserInterfacesFilesIsNotValid()
		{
			// The context root has no children. ThrowsAny accepts any exception type, so only the
			// message text ties the failure to the context check.
			Exception error = Assert.ThrowsAny<Exception>(() => new BrickHost("<PrintManagerContext/>"));

			Assert.Contains("the context for this brick is not valid", error.Message);
		}
	}
}
