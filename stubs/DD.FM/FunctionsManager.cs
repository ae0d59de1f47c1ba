// Stand-in for the DD functions manager brick: its functions provider opens no dialog box;
// it records and prints which screen it was asked to display.
using System;
using System.Collections.Generic;

namespace DD.FM.Architecture
{
	public interface IFunctionsProvider
	{
		void DisplayComplexDialogBox(string screenId, object[] arguments);
	}

	public class FunctionsManagerBrick
	{
		public IFunctionsProvider functionsProvider = new FunctionsProvider();
	}

	public class FunctionsProvider : IFunctionsProvider
	{
		public List<string> DisplayedScreens { get; } = new List<string>();

		public void DisplayComplexDialogBox(string screenId, object[] arguments)
		{
			DisplayedScreens.Add(screenId);
			Console.WriteLine("Functions manager: displays " + screenId);
		}
	}
}
