/*
 * Checks model registration from a file, from a buffer, and from a module file through an isolated
 * storage file. Default-selected data are printed. A model that breaks the schema is refused with
 * a message and adds nothing. The module path must leave the assembly's isolated store holding the
 * same files as before.
 */
using System;
using System.IO.IsolatedStorage;

using Xunit;

namespace SYSATIX.PrintManager.Tests
{
	public class ModelRegistrationTests
	{
		[Fact]
		public void ModelsFromAFileAndFromABufferPrintTheirDefaultSelectedData()
		{
			BrickHost host = new BrickHost();

			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Default");
			// B.1 is not selected and B.2 is, so the sorted sources are A.1 then B.2.
			host.Port.RegisterPrintableDataModelFromBuffer("B", host.Provider(), BrickHost.Model("B", BrickHost.Datum("B.1") + BrickHost.Datum("B.2", true)), "Default");

			Assert.True(host.HasPrintableData());
			Assert.Equal(new[] { "A.1", "B.2" }, host.Printed());
		}

		[Fact]
		public void ModelsThatBreakTheSchemaAreNotRegistered()
		{
			BrickHost host = new BrickHost();

			// The buffer lacks the version attribute that BrickHost.Model always writes, and it
			// must be refused as a model loading error.
			Exception missingVersion = Assert.ThrowsAny<Exception>(() => host.Port.RegisterPrintableDataModelFromBuffer("A", host.Provider(),
				"<PrintableDatasModel><PrintableDatasGroup id=\"A\">" + BrickHost.Datum("A.1", true) + "</PrintableDatasGroup></PrintableDatasModel>", "Default"));
			Exception unknownElement = Assert.ThrowsAny<Exception>(() => host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("module-invalid.xml"), "Default"));

			Assert.Contains("an error appears while loading this model file", missingVersion.Message);
			Assert.Contains("an error appears while loading this model file", unknownElement.Message);
			// Neither refused model counts, so the service still reports no printable data.
			Assert.False(host.HasPrintableData());
		}

		[Fact]
		public void ModuleIdOfTheModelFileIsReplacedThroughAnIsolatedStorageFileThatIsDeletedAfterwards()
		{
			BrickHost host = new BrickHost();
			// Snapshot of the store's file names, compared at the end to show that neither
			// registration left a file behind.
			string[] storedFiles = IsolatedStorageFile.GetUserStoreForAssembly().GetFileNames("*");

			// This overload takes a second id and a file path. The single provider call expected
			// later shows that datum Sales.1 reached the function registered under Sales.Provider.
			host.Port.RegisterPrintableDataModelFromBuffer("Sales", "SalesModel", host.Provider("Sales.Provider"), BrickHost.DataPath("module.xml"), "Default");
			// Through this path module-invalid.xml must fail with a schema message, unlike the
			// model loading message from the plain file registration.
			Exception notConform = Assert.ThrowsAny<Exception>(() =>
				host.Port.RegisterPrintableDataModelFromBuffer("Sales", "Other", host.Provider(), BrickHost.DataPath("module-invalid.xml"), "Default"));

			Assert.Equal(new[] { "Sales.1" }, host.Printed());
			Assert.Equal("Sales.Provider:Sales.1", Assert.Single(host.ProviderCalls));
			Assert.Contains("is not valid against the schema", notConform.Message);
			// The refused model id Other must not be registered in the active context.
			Assert.False(host.Screen.ActivatedContext.HasPrintableDataModel("Other"));
			// The same file names must be present after both the successful and the failed
			// registration.
			Assert.Equal(storedFiles, IsolatedStorageFile.GetUserStoreForAssembly().GetFileNames("*"));
		}
	}
}
