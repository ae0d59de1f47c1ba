/*
 * Checks that selection of a data element and of its group follow each other, and that printing
 * and documentation follow the selection.
 */
using System.Xml;

using Xunit;

namespace SYSATIX.PrintManager.Tests
{
	public class SelectionTests
	{
		[Fact]
		public void GroupAndDataSelectionsFollowEachOther()
		{
			BrickHost host = new BrickHost();
			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Default");

			host.Element("A.2").IsSelected = true;
			Assert.Equal(new[] { "A.1", "A.2" }, host.Printed());

			// Deselecting the group clears every datum in it, including A.2.
			host.Element("A").IsSelected = false;
			Assert.Empty(host.Printed());
			XmlDocument documentation = new XmlDocument();
			documentation.LoadXml(host.Documentation());
			Assert.Equal("xsl:stylesheet", ((XmlNode)Assert.Single(documentation.DocumentElement.ChildNodes)).FirstChild.Name);

			// Reselecting one datum reselects its group, but A.1 stays out of the printed list.
			host.Element("A.2").IsSelected = true;
			Assert.True(host.Element("A").IsSelected);
			Assert.Equal(new[] { "A.2" }, host.Printed());
		}
	}
}
